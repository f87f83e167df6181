/*
 * Fetches pending transactions from the server and applies them. __process clears ShopManager's
 * blocked flag, then walks the "txs" array, granting shop rewards by product id, or hard and soft
 * currency, for entries from the crm or transaction sources. The two-argument constructor also
 * records an IAP tracking event in __applyAction. No payload is sent, and Block is true.
 */
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionTransaction : ManagerGameFlowActionGameAction
{
    private string mShopSku;
    private string mTransactionID;

    /// <summary>
    /// This constructor leaves the sku and transaction id null, so __applyAction skips the tracking
    /// call.
    /// </summary>
    public ManagerGameFlowActionGameActionTransaction() : base()
    {
        __sendAction();
    }

    public ManagerGameFlowActionGameActionTransaction(string _shopSku, string _transactionID) : base()
    {
        mShopSku = _shopSku;
        mTransactionID = _transactionID;
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (get transaction)";
        }
    }

    public override string Progress
    {
        get
        {
            return string.Empty;
        }
    }

    public override IManagerGameFlowAction.eActionType Type
    {
        get
        {
            return eActionType.E_TRANSACTION;
        }
    }

    public override string ActionName
    {
        get
        {
            return "transaction";
        }
    }

    public override bool SendNow
    {
        get
        {
            return true;
        }
    }

    public override bool Block
    {
        get
        {
            return true;
        }
    }

    protected override void __replyToGameAction()
    {
    }

    protected override void __applyAction()
    {
        // Both values are needed: if either is null or empty, tracking is skipped.
        if (!string.IsNullOrEmpty(mShopSku) && !string.IsNullOrEmpty(mTransactionID))
        {            
            TrackingStatesManager.TrackIAP(mShopSku, mTransactionID);
        }
    }

    protected override bool __check(string _response)
    {
        return true;
    }

    protected override void __process(string _response)
    {
        // The flag is cleared before parsing, so it is reset even when the reply has no txs.
        ShopManager.Instance.Blocked = false;
        JSONNode _data = JSON.Parse(_response);

        if (_data != null && _data["txs"] != null)
        {
            JSONArray _txs = _data["txs"].AsArray;
            for (int i = 0; i < _txs.Count; ++i)
            {
                JSONNode _rewardOrLienItem = _txs[i];
                // Entries without a source are skipped, and the loop moves on.
                if (_rewardOrLienItem["source"] != null)
                {
                    // ToString on a JSON string keeps its quotes, which Replace removes, so
                    // "\"crm\"" becomes crm.
                    string _source = _rewardOrLienItem["source"].ToString().Replace("\"", string.Empty);

                    switch (_source)
                    {
                        // crm and transaction entries are handled the same way.
                        case "crm":
                        case "transaction":
                            if (_rewardOrLienItem["productId"] != null)
                            {
                                // The product id has its quotes stripped in the same way, and that
                                // product's rewards are then granted.
                                string _productId = _rewardOrLienItem["productId"].ToString().Replace("\"", string.Empty);
                                ShopManager.Instance.applyRewards(_productId);
                            }
                            else
                            {
                                // Without a productId, the presence of hc and sc in the entry
                                // decides which currencies are incremented.
                                if (_rewardOrLienItem["hc"] != null)
                                {
                                    PlayerProfile.Instance.incCurrency(Currency.eType.E_HARD, _data["hc"].AsInt, true);
                                }
                                if (_rewardOrLienItem["sc"] != null)
                                {
                                    PlayerProfile.Instance.incCurrency(Currency.eType.E_SOFT, _data["sc"].AsInt, true);
                                }
                            }
                            break;
                        default:
                            // Any other source ends the whole method, so later entries in txs are
                            // not applied.
                            return;
                    }
                }
            }
        }
    }

    public override void onFinish()
    {
    }

    public override JSONClass getData()
    {
        return null;
    }
}
