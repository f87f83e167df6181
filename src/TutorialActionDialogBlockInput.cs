/*
 * Sets whether the tutorial message dialog blocks input, using the flag given to the constructor,
 * but only if that dialog object already exists.
 */
using UnityEngine;

internal class TutorialActionDialogBlockInput : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "dialogBlockInput";

	//------------------------------------------------------------------
	private bool _block;

	//------------------------------------------------------------------
	public TutorialActionDialogBlockInput(bool block)
	{
		_block = block;
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// If no message object has been created yet, the action does nothing.
		if(TutorialFactory.IsMessageObjectCreated)
		{
			TutorialFactory.MessageObject.GetComponent<TutorialDialog>().blockInput = _block;
		}
	}
}
