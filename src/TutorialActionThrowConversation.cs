using UnityEngine;

internal class TutorialActionThrowConversation : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "throwConversation";

	//------------------------------------------------------------------
	private string _group;

	//------------------------------------------------------------------
	public TutorialActionThrowConversation(string group)
	{
		_group = group;
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Plays a conversation group from the conversations definitions in the tutorial dialog;
		// an unknown group does nothing.
		ConversationManager.Instance.Play(_group);
	}
}
