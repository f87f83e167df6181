/*
 * Starts the server login in its constructor, then on each update checks ManagerGameFlow's
 * IsLogged and finishes once it is true.
 */
using UnityEngine;

public class ManagerGameFlowActionLogin : IManagerGameFlowAction
{
    public override string Status { get { return "Logging to server..."; } }
    public override string Progress { get { return string.Empty; } }

    public override eActionType Type { get { return eActionType.E_LOGIN; } }

    public ManagerGameFlowActionLogin() : base()
    {
        GameSessionManager.SharedInstance.LogInToServer(string.Empty);
    }

    public override void update()
    {
        if (ManagerGameFlow.getThis().IsLogged)
            mHasFinished = true;
    }

    /// <summary>
    /// Nothing follows login here.
    /// </summary>
    public override void onFinish()
    {

    }
}
