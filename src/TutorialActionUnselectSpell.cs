/*
 * Calls unselect on the battle screen found under the normal layer, if there is one.
 */
using UnityEngine;

internal class TutorialActionUnselectSpell : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "unselectSpell";

	//------------------------------------------------------------------
	public TutorialActionUnselectSpell()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Clears the selected battle spell and closes its tooltip.
		ScreenUI s = TutorialActionShowHighlight.GetScreen<ScreenUI>();
		// No normal canvas, or no ScreenUI under it, leaves nothing to clear.
		if(s != null)
		{
			s.unselect();
		}
	}
}
