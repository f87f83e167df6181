/*
 * Closes the tutorial message dialog by calling Destroy on its TutorialDialog component. If no
 * message object has been created yet, nothing happens.
 */
using UnityEngine;

internal class TutorialActionHideDialog : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "hideDialog";

	//------------------------------------------------------------------
	public TutorialActionHideDialog()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		if(TutorialFactory.IsMessageObjectCreated)
		{
			TutorialFactory.MessageObject.GetComponent<TutorialDialog>().Destroy();
		}
	}
}
