/*
 * Sells one rune. Locally it credits the sell price in soft currency, records a tracking event,
 * removes the rune and snapshots the resulting soft balance. __check compares that snapshot with
 * the server's "sc" and logs any mismatch through logOoS. getData sends the rune id as an integer,
 * and the optional callback runs in __replyToGameAction.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionRuneSell : ManagerGameFlowActionGameAction
{
    private Action mCallbackWhenDone;
    private string mRuneID;
    /// <summary>
    /// Holds the soft balance after the sale. It is filled by __applyAction, compared in __check
    /// and stays 0 until then.
    /// </summary>
    private int mSoft = 0;

    private ManagerGameFlowActionGameActionRuneSell()
    { }

    public ManagerGameFlowActionGameActionRuneSell(string _runeID, Action _callbackWhenDone)
    {
        mRuneID = _runeID;
        mCallbackWhenDone = _callbackWhenDone;
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (sell)";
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
            return eActionType.E_RUNE_SELL;
        }
    }

    public override string ActionName
    {
        get
        {
            return "rune/sell";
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
        if (mCallbackWhenDone != null)
        {
            mCallbackWhenDone();
        }
    }

    protected override void __applyAction()
    {
        // The price is looked up before removeRune, while mRuneID still refers to the held rune.
        PlayerProfile.Instance.incCurrency(Currency.eType.E_SOFT, RuneManager.Instance.getSCPriceForSellingRune(mRuneID), true);
        RuneManager.TRune _rune = RuneManager.Instance.getRune(mRuneID);
        // The tracking event is skipped when the id has no rune, but the credit and the removal
        // still run.
        if (_rune != null)
        {
            TrackingStatesManager.TrackRuneAction(_rune.Sku, TrackingStatesManager.eRuneAction.Sell);
        }
        RuneManager.Instance.removeRune(mRuneID);
        // For example, a balance of 500 plus a sale price of 120 stores 620, which the server's sc
        // must equal.
        mSoft = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT);
    }

    protected override bool __check(string _response)
    {
        JSONNode _data = JSON.Parse(_response);
        // A reply without sc passes the check.
        if (_data["sc"] != null)
        {
            if (this.mSoft != _data["sc"].AsInt)
            {
                LogManager.Instance.logOoS(ActionName, "sc", this.mSoft, _data["sc"].AsInt);
                return false;
            }
        }

        return true;
    }

    protected override void __process(string _response)
    {
    }

    public override void onFinish()
    {
    }

    public override JSONClass getData()
    {
        // Quotes are stripped before parsing, so "\"42\"" sends 42. A non-numeric id makes
        // int.Parse throw FormatException.
        return new JSONClass()
        {
            { "id", new JSONData(int.Parse(mRuneID.Replace("\"", string.Empty))) }
        };
    }
}
