/*
 * Stores one named tracking value on the server as a key and value pair. Both strings are captured
 * by the constructor before the immediate send and appear only in the payload. No local state
 * changes, and every reply passes __check.
 */
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionValuesSetTracking : ManagerGameFlowActionGameAction
{
    private string mName = string.Empty;
    private string mValue = string.Empty;

    private ManagerGameFlowActionGameActionValuesSetTracking()
    { }

    public ManagerGameFlowActionGameActionValuesSetTracking(string _name, string _value)
    {
        mName = _name;
        mValue = _value;
        // The send runs after both fields are set, so getData sees the caller's name and value.
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (values/set/tracking)";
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
            return eActionType.E_VALUES_SET_TRACKING;
        }
    }

    public override string ActionName
    {
        get
        {
            return "values/set/tracking";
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
    }

    public override void onFinish()
    {
    }

    public override JSONClass getData()
    {
        // For example, the name "stage" with the value "3" sends {"key": "stage", "value": "3"}.
        return new JSONClass()
        {
            { "key", this.mName },
            { "value", this.mValue }
        };
    }
}
