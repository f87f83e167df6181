/*
 * Adds the tutorial message object to the tutorial UI layer and then resets its TutorialDialog.
 */
using UnityEngine;

internal class TutorialActionShowDialog : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showDialog";

	//------------------------------------------------------------------
	public TutorialActionShowDialog()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		UIManager.Instance.addElementToLayer(TutorialFactory.MessageObject, UIManager.eUILayer.E_TUTORIAL_UI, false);

		// The second argument is true only when ScreenManager reports that no "UI" screen exists.
		TutorialFactory.MessageObject.GetComponent<TutorialDialog>().reset(null, !ScreenManager.Instance.exists("UI"));
	}
}
