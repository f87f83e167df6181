/*
 * Adds one line of text from a speaker to the tutorial dialog's conversation and refreshes the
 * dialog. The speaker is placed on the left side by default.
 */
using UnityEngine;

internal class TutorialActionMessage : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "message";

	//------------------------------------------------------------------
	private string _speaker;
	private string _message;
	private bool _left;

	//------------------------------------------------------------------
	public TutorialActionMessage(string speaker, string message)
	{
		_speaker = speaker;
		_message = message;
		_left = true;
	}

	//------------------------------------------------------------------
	public TutorialActionMessage(string speaker, string message, string left)
	{
		_speaker = speaker;
		_message = message;

		if(left == "right")
		{
			_left = false;
		}
		else
		{
			// "left" yields true without being parsed, "False" parses to false, and any other
			// text, such as "center", makes bool.Parse throw a FormatException.
			_left = left == "left" || bool.Parse(left);
		}
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		TutorialDialog dialog = TutorialFactory.MessageObject.GetComponent<TutorialDialog>();
		// The sentence is added before forceUpdate runs. The message object is used without first
		// checking whether it has been created.
		dialog.getConversation().AddSentence(_speaker, _message, _left ? Sentence.ePosition.LEFT : Sentence.ePosition.RIGHT, null);
		dialog.forceUpdate();
	}
}
