/*
 * Buys a shop item by sku. __applyAction tracks the purchase, applies the item's rewards locally
 * and snapshots soft currency, tickets and energy afterwards. __check compares each snapshot with
 * the matching reply key, named through Currency.nameEnumToStr, and fails if any differs. Only the
 * sku is sent.
 */
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionShopPurchase : ManagerGameFlowActionGameAction
{
    private string mShopSku;
    /// <summary>
    /// These are post-purchase balances set in __applyAction. Until that runs they stay 0, and
    /// __check compares against them.
    /// </summary>
    private int mSoft = 0;
    private int mInstantTickets = 0;
    private int mEnergy = 0;

    private ManagerGameFlowActionGameActionShopPurchase()
    { }

    public ManagerGameFlowActionGameActionShopPurchase(string _shopSku)
    {
        this.mShopSku = _shopSku;
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (shop purchase)";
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
            return eActionType.E_SHOP_PURCHASE;
        }
    }

    public override string ActionName
    {
        get
        {
            return "shop/purchase";
        }
    }

    public override bool SendNow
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
        TrackingStatesManager.TrackPurchase(mShopSku);
        ShopManager.Instance.applyRewards(this.mShopSku);
        // The balances are read after applyRewards, so they include what the purchase granted or
        // cost.
        mSoft = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT);
        mInstantTickets = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS);
        mEnergy = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY);
    }

    protected override bool __check(string _response)
    {
        // _result starts true and is only ever cleared, so all three currencies are compared and
        // each mismatch is logged, instead of stopping at the first one.
        bool _result = true;

        JSONNode _data = JSON.Parse(_response);

        // A currency missing from the reply is not checked. For example, with a reply of soft 300
        // and tickets 2 against local values of 300 and 3, only tickets is logged and the method
        // returns false.
        if (_data[Currency.nameEnumToStr(Currency.eType.E_SOFT)] != null)
        {
            if (this.mSoft != _data[Currency.nameEnumToStr(Currency.eType.E_SOFT)].AsInt)
            {
                LogManager.Instance.logOoS(ActionName, Currency.nameEnumToStr(Currency.eType.E_SOFT), this.mSoft, _data[Currency.nameEnumToStr(Currency.eType.E_SOFT)].AsInt);
                _result = false;
            }
        }

        if (_data[Currency.nameEnumToStr(Currency.eType.E_TICKETS)] != null)
        {
            if (this.mInstantTickets != _data[Currency.nameEnumToStr(Currency.eType.E_TICKETS)].AsInt)
            {
                LogManager.Instance.logOoS(ActionName, Currency.nameEnumToStr(Currency.eType.E_TICKETS), this.mInstantTickets, _data[Currency.nameEnumToStr(Currency.eType.E_TICKETS)].AsInt);
                _result = false;
            }
        }

        if (_data[Currency.nameEnumToStr(Currency.eType.E_ENERGY)] != null)
        {
            if (this.mEnergy != _data[Currency.nameEnumToStr(Currency.eType.E_ENERGY)].AsInt)
            {
                LogManager.Instance.logOoS(ActionName, Currency.nameEnumToStr(Currency.eType.E_ENERGY), this.mEnergy, _data[Currency.nameEnumToStr(Currency.eType.E_ENERGY)].AsInt);
                _result = false;
            }
        }

        return _result;
    }

    protected override void __process(string _response)
    {
    }

    public override void onFinish()
    {
    }

    public override JSONClass getData()
    {
        // The payload is {"itemSku": sku}.
        return new JSONClass()
        {
            { "itemSku", this.mShopSku }
        };
    }
}
