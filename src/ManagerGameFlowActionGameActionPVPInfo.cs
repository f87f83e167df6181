/*
 * Asks the server for PvP info about one user and passes the parsed reply to PVPManager as enemy
 * data. The constructor stores the user id and sends at once. getData supplies the id as the only
 * payload field, and __process is the only step that changes game state.
 */
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionPVPInfo : ManagerGameFlowActionGameAction
{
    private string mUserID = string.Empty;

    private ManagerGameFlowActionGameActionPVPInfo()
    { }

    public ManagerGameFlowActionGameActionPVPInfo(string _userId)
    {
        // The id is set before __sendAction, so getData returns the caller's id rather than the
        // empty default if the send builds its payload straight away.
        mUserID = _userId;
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (pvp info)";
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
            return eActionType.E_PVP_INFO;
        }
    }

    public override string ActionName
    {
        get
        {
            return "pvp/info";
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
    }

    protected override bool __check(string _response)
    {
        return true;
    }

    protected override void __process(string _response)
    {
        JSONNode _data = JSON.Parse(_response);

        // A null parse result leaves the enemy data untouched.
        if (_data != null)
        {
            PVPManager.Instance.setEnemyData(_data);
        }
    }

    public override void onFinish()
    {
    }

    public override JSONClass getData()
    {
        JSONClass _data = new JSONClass();
        // The payload is {"userId": id}, for example {"userId": "1234"}.
        _data["userId"] = new JSONData(this.mUserID);
        return _data;
    }
}
