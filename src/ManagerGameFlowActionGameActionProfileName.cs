/*
 * Changes the player's display name. The new name goes to the server as {"name": value}, and
 * __applyAction sets it on AvatarManager and then calls UIManager.translate. __check accepts every
 * reply.
 */
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionProfileName : ManagerGameFlowActionGameAction
{
    private string mNewName = string.Empty;

    private ManagerGameFlowActionGameActionProfileName()
    { }

    public ManagerGameFlowActionGameActionProfileName(string _newName)
    {
        // The name is stored before __sendAction, so both getData and __applyAction see it.
        this.mNewName = _newName;
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (change name)";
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
            return eActionType.E_AVATAR_CHANGE_NAME;
        }
    }

    public override string ActionName
    {
        get
        {
            return "profile/name";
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
        // The name is set locally in __applyAction, not in a reply step, and translate runs right
        // after so it sees the new name.
        AvatarManager.Instance.Name = this.mNewName;
        UIManager.Instance.translate();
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
        return new JSONClass(){{"name", this.mNewName}};
    }
}
