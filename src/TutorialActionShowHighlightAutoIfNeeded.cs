/*
 * Highlights the battle screen's auto button only when the screen's AutoMode differs from the mode
 * this step asks for, so nothing is shown once the mode already matches.
 */
using UnityEngine;

internal class TutorialActionShowHighlightAutoIfNeeded : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showHighlightAutoIfNeeded";

	//------------------------------------------------------------------
	private bool _auto;

	//------------------------------------------------------------------
	public TutorialActionShowHighlightAutoIfNeeded(string auto)
	{
		// The auto mode wanted: the button is highlighted only while the battle is in the other one.
		_auto = bool.Parse(auto);
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		ScreenUI s = TutorialActionShowHighlight.GetScreen<ScreenUI>();
		// With _auto true and AutoMode false the button is highlighted; with both true nothing
		// happens.
		if(s != null && s.AutoMode != _auto)
		{
			// The first active ScreenUIAuto under the screen.
			ScreenUIAuto button = s.GetComponentInChildren<ScreenUIAuto>();
			if(button != null)
			{
				TutorialActionShowHighlight.Highlight(button.gameObject);
			}
		}
	}
}
