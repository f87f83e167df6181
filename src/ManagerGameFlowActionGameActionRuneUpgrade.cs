/*
 * Attempts a rune power-up decided on the client. __applyAction rolls with RandomMD5 against the
 * success chance for the rune's level and rarity, and on some successful levels picks a random
 * secondary stat. getData reports the outcome, any new stat and the recorded rolls. __check
 * requires the reply's sc to equal the soft-balance snapshot, and the callback receives the
 * success flag, stat value and stat name.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionRuneUpgrade : ManagerGameFlowActionGameAction
{
    private string mRuneID;
    private Action<bool, float, string> mCallbackWhenDone;
    private bool mSuccess = false;
    private float mStatValue = 0f;
    private int mSoft = 0;
    /// <summary>
    /// This flag is set only when a secondary stat is rolled, and it decides whether statName and
    /// statValue go into the payload.
    /// </summary>
    private bool mNewSecStat = false;
    private string mStatName = string.Empty;

    private ManagerGameFlowActionGameActionRuneUpgrade() { }
    public ManagerGameFlowActionGameActionRuneUpgrade(string _runeID, Action<bool, float, string> _callbackWhenDone)
    {
        // The roll log is cleared first, so the debug list sent by getData does not carry rolls
        // from earlier actions.
        RandomMD5.Instance.cleanDebugRolls();
        mCallbackWhenDone = _callbackWhenDone;

        mRuneID = _runeID;
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (power up)";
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
            return eActionType.E_RUNE_POWER_UP;
        }
    }

    public override string ActionName
    {
        get
        {
            return "rune/upgrade";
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
            // On failure, or on a success without a new stat, the callback gets 0 and an empty
            // name.
            mCallbackWhenDone(mSuccess, this.mStatValue, mStatName);
        }
    }

    protected override void __applyAction()
    {
        RuneManager.TRune _rune = RuneManager.Instance.getRune(mRuneID);
        if (_rune != null)
        {
            // A missing rune or a null level-up entry leaves mSuccess false, so the upgrade is
            // reported as failed.
            RuneManager.TRuneLevelUpSuccess _upgradeData = RuneManager.Instance.getRuneLevelUpSuccessAtLevel(_rune.Level, _rune.RaritySku);
            if (_upgradeData != null)
            {
                // A roll of 0 to 99 succeeds if it is below Probability, a percent. For example,
                // with Probability 30, rolls 0 to 29 succeed.
                int _randProb = RandomMD5.Instance.nextInt(100);
                mSuccess = _randProb < _upgradeData.Probability;
                // Only levels divisible by 3, such as 3, 6 and 9, grant a stat on success. A
                // success at level 4 only sets mSuccess.
                if (this.mSuccess && _rune.Level > 1 && (_rune.Level % 3) == 0)
                {
                    if (mSuccess)
                    {
                        mNewSecStat = true;
                        _rune.getRandomPowerUpStatForRune(ref mStatValue, ref mStatName);
                    }
                }
            }
        }
        // The soft balance is read whether or not the roll succeeded; it is the value __check
        // compares.
        mSoft = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT);
    }

    protected override bool __check(string _response)
    {
        JSONNode _data = JSON.Parse(_response);
        // Unlike rune sell, a reply without sc fails the check here.
        if (_data["sc"] != null)
        {
            if (this.mSoft != _data["sc"].AsInt)
            {
                LogManager.Instance.logOoS(ActionName, "sc", this.mSoft, _data["sc"].AsInt);
                return false;
            }
        }
        else
        {
            return false;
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
        JSONClass _data = new JSONClass();
        _data["id"] = new JSONData(int.Parse(mRuneID.Replace("\"", string.Empty)));
        // For example, the payload can be {"id": 7, "success": true, "statName": ..., "statValue":
        // ..., "debug": [...]}.
        _data["success"] = new JSONData(this.mSuccess);
        if (mNewSecStat)
        {
            _data["statName"] = new JSONData(this.mStatName);
            _data["statValue"] = new JSONData(this.mStatValue);
        }

        JSONArray _dbgLog = new JSONArray();
        // Every entry in DebugRolls at this point is sent, which gives the server the values
        // behind the result.
        foreach (int item in RandomMD5.Instance.DebugRolls)
        {
            _dbgLog.Add(new JSONData(item));
        }

        _data["debug"] = _dbgLog;

        return _data;
    }
}
