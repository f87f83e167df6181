using UnityEngine;

internal class TutorialActionRemoveHighlight : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "removeHighlight";

	//------------------------------------------------------------------
	public TutorialActionRemoveHighlight()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Removes every highlight, arrows and diagram shown, and lifts the veil.
		TutorialManager.Instance.RemoveHighlights();
		TutorialManager.Instance.HideVeil();
	}
}
