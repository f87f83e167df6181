/*
 * Fetches tracking values from the server on a blocking request and hands the raw reply string to
 * TrackingStatesManager. Nothing is sent, since getData returns null. There is no local apply step
 * or reply check.
 */
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionValuesGetTracking : ManagerGameFlowActionGameAction
{
    public ManagerGameFlowActionGameActionValuesGetTracking()
    {
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (values/get/tracking)";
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
            return eActionType.E_VALUES_GET_TRACKING;
        }
    }

    public override string ActionName
    {
        get
        {
            return "values/get/tracking";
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
    }

    protected override bool __check(string _response)
    {
        return true;
    }

    protected override void __process(string _response)
    {
        // The response is passed unparsed, so any parsing is left to setTrackingValues.
        TrackingStatesManager.Instance.setTrackingValues(_response);
    }

    public override void onFinish()
    {
    }

    public override JSONClass getData()
    {
        return null;
    }
}
