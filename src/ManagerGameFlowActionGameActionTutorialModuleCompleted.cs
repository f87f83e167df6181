/*
 * Tells the server that a tutorial module was completed, optionally flagging that the main
 * tutorial is done. Both values are stored by the constructor before the immediate send and are
 * used only in the payload. No local state changes, and every reply passes __check.
 */
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionTutorialModuleCompleted : ManagerGameFlowActionGameAction
{
    private string mModuleSku;
    /// <summary>
    /// This flag defaults to false through the constructor's optional parameter.
    /// </summary>
    private bool mMainTutorialCompleted;

    private ManagerGameFlowActionGameActionTutorialModuleCompleted()
    { }

    public ManagerGameFlowActionGameActionTutorialModuleCompleted(string _moduleSku, bool _mainTutorialCompleted = false)
    {
        mModuleSku = _moduleSku;
        mMainTutorialCompleted = _mainTutorialCompleted;
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (tutorial)";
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
            return eActionType.E_TUTORIAL_MODULE;
        }
    }

    public override string ActionName
    {
        get
        {
            return "tutorial/module/completed";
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
        JSONClass _data = new JSONClass();
        _data["module"] = new JSONData(this.mModuleSku);
        // The flag is added only when true, so a false value omits the key: {"module": sku} versus
        // {"module": sku, "mainTutorialCompleted": true}.
        if (this.mMainTutorialCompleted)
        {
            _data["mainTutorialCompleted"] = new JSONData(this.mMainTutorialCompleted);
        }
        return _data;
    }
}
