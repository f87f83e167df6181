/*
 * Tells the server the player's new language, sent as {"language": value}. The value is stored
 * before the immediate send. No local setting is changed by this action, and every reply passes
 * __check.
 */
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionProfileLanguage : ManagerGameFlowActionGameAction
{
    private string mNewLanguage = string.Empty;

    private ManagerGameFlowActionGameActionProfileLanguage()
    { }

    public ManagerGameFlowActionGameActionProfileLanguage(string _newLanguage)
    {
        // The field is assigned before __sendAction, so getData returns this value and not the
        // empty default.
        mNewLanguage = _newLanguage;
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (set language)";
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
            return eActionType.E_CHANGE_LANGUAGE;
        }
    }

    public override string ActionName
    {
        get
        {
            return "profile/language";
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
        // The collection initializer calls Add with the key and the string, which SimpleJSON turns
        // into a node.
        return new JSONClass()
        {
            {"language", this.mNewLanguage}
        };
    }
}
