/*
 * Defines the conditions a tutorial step can wait on. Each subclass answers IsMet from the current
 * popup or dialog state. Activate is a hook that does nothing unless a subclass overrides it.
 */
using UnityEngine;

public abstract class TutorialCondition
{
	public abstract bool IsMet();

    protected TutorialCondition() 
    {
    }

    public virtual void Activate()
    {

    }
}

class TutorialConditionIsPopupOpen : TutorialCondition
{
    public static readonly string NAME = "isPopupOpen";
    private string _popupPath;

    public TutorialConditionIsPopupOpen(string path)
    {
        _popupPath = path;
    }

    public override bool IsMet()
    {
        return PopupManager.Instance.isOnTop(_popupPath);
    }
}

class TutorialConditionIsPopupClosed : TutorialCondition
{
    public static readonly string NAME = "isPopupClosed";
    private string _popupPath;
    public TutorialConditionIsPopupClosed(string path)
    {
        _popupPath = path;
    }

    public override bool IsMet()
    {
        return !PopupManager.Instance.exists(_popupPath);
    }
}

class TutorialConditionIsConversationDone : TutorialCondition
{
    public static readonly string NAME = "isConversationDone";

    public TutorialConditionIsConversationDone()
    {
    }

    public override bool IsMet()
    {
        // With no message object there is no dialog to wait for, so the condition counts as met.
        // Otherwise it waits until the dialog's conversation reports done.
        if (TutorialFactory.IsMessageObjectCreated)
        {
            TutorialDialog t = TutorialFactory.MessageObject.GetComponent<TutorialDialog>();
            return t.isDone();
        }
        return true;
    }
}
