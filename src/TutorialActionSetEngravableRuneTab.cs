/*
 * A tutorial step that takes no arguments and acts on the character runes screen only if one is
 * open under the normal UI layer.
 */
using UnityEngine;

internal class TutorialActionSetEngravableRuneTab : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "setEngravableRuneTab";

	//------------------------------------------------------------------
	public TutorialActionSetEngravableRuneTab()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Opens the first rune shape tab the shown creature can still engrave.
		ScreenCharacterRunes s = TutorialActionShowHighlight.GetScreen<ScreenCharacterRunes>();
		// GetScreen returns null when the normal layer has no canvas or no runes screen under it,
		// and the step then does nothing.
		if(s != null)
		{
			s.changeToEngravableTab();
		}
	}
}
