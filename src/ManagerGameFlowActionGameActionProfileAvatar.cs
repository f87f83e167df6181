/*
 * Sends the player's current avatar appearance to the server. The constructor takes no arguments
 * and sends at once, so the payload is whatever AvatarManager holds when getData runs. Colors are
 * converted to hex strings, and everything is nested under an "avatar" key. No local state is
 * changed, and every reply passes __check.
 */
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionProfileAvatar : ManagerGameFlowActionGameAction
{
    public ManagerGameFlowActionGameActionProfileAvatar()
    {
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (set avatar)";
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
            return eActionType.E_AVATAR_SET;
        }
    }

    public override string ActionName
    {
        get
        {
            return "profile/avatar";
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
        // Values are read from AvatarManager here rather than captured in the constructor, so the
        // payload reflects the manager's state at the time getData is called.
        JSONClass _avatar = new JSONClass();
        _avatar["hairColor"] = new JSONData(UIUtils.colortoHexStr(AvatarManager.Instance.HairColor));
        _avatar["eyesColor"] = new JSONData(UIUtils.colortoHexStr(AvatarManager.Instance.EyesColor));
        _avatar["skinColor"] = new JSONData(UIUtils.colortoHexStr(AvatarManager.Instance.SkinColor));
        _avatar["secondaryColor"] = new JSONData(UIUtils.colortoHexStr(AvatarManager.Instance.SecondaryColor));
        _avatar["genre"] = new JSONData(AvatarManager.Instance.GenreStr);
        _avatar["head"] = new JSONData(AvatarManager.Instance.Head);
        _avatar["overHead"] = new JSONData(AvatarManager.Instance.Overhead);

        JSONClass _data = new JSONClass();
        // The final shape is {"avatar": {hairColor, eyesColor, skinColor, secondaryColor, genre,
        // head, overHead}}.
        _data["avatar"] = _avatar;
        return _data;
    }
}
