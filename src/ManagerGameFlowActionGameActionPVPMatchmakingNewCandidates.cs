/*
 * Asks the server to generate new PvP matchmaking candidates and then runs the caller's callback.
 * It sends no payload and ignores the response body. Unlike the info and idle actions, it
 * overrides Block to true.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionPVPMatchmakingNewCandidates : ManagerGameFlowActionGameAction
{
    /// <summary>
    /// An optional callback with no arguments; a null value means no notification.
    /// </summary>
    private Action mCallbackWhenDone;

    private ManagerGameFlowActionGameActionPVPMatchmakingNewCandidates()
    { }

    public ManagerGameFlowActionGameActionPVPMatchmakingNewCandidates(Action _callbackWhenDone)
    {
        this.mCallbackWhenDone = _callbackWhenDone;
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (pvp matchmaking new candidates)";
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
            return eActionType.E_PVP_MATCHMAKING_NEW_CANDIDATES;
        }
    }

    public override string ActionName
    {
        get
        {
            return "pvp/matchmaking/newcandidates";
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
        if (mCallbackWhenDone != null)
        {
            mCallbackWhenDone();
        }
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
    }

    public override void onFinish()
    {
    }

    public override JSONClass getData()
    {
        // A null return means the request carries no data fields.
        return null;
    }
}
