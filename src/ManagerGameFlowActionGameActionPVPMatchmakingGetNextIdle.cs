/*
 * Asks the server for the next idle matchmaking opponent, sending only the versusMe flag, and
 * reports completion through an optional callback. Nothing in the reply is checked or stored
 * locally. The constructor stores both arguments and then sends at once, so __replyToGameAction is
 * the only point where the caller hears back.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionPVPMatchmakingGetNextIdle : ManagerGameFlowActionGameAction
{
    private bool mVersusMe = false;
    /// <summary>
    /// The callback is optional: a null value is skipped at reply time. When it is set, it is
    /// always passed true.
    /// </summary>
    private Action<bool> mCallbackWhenDone;

    private ManagerGameFlowActionGameActionPVPMatchmakingGetNextIdle()
    { }

    public ManagerGameFlowActionGameActionPVPMatchmakingGetNextIdle(bool _versusMe, System.Action<bool> _callbackWhenDone)
    {
        this.mVersusMe = _versusMe;
        // Both fields are assigned before __sendAction, so the send sees the caller's flag and
        // callback.
        this.mCallbackWhenDone = _callbackWhenDone;
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (pvp matchmaking get next idle)";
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
            return eActionType.E_PVP_MATCHMAKING_GET_NEXT_IDLE;
        }
    }

    public override string ActionName
    {
        get
        {
            return "pvp/matchmaking/getnextidle";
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
        // The idle lookup is done: after the reply, or once sent where actions do not block.
        if (mCallbackWhenDone != null)
        {
            mCallbackWhenDone(true);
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
        JSONClass _data = new JSONClass();
        // The flag is sent as a JSON boolean, for example {"versusMe": true}.
        _data["versusMe"] = new JSONData(this.mVersusMe);
        return _data;
    }
}
