/*
 * Highlights the EngravedRune object of the rune screen and passes it to SetBlockRaycasts with
 * true, the same pair of calls the other "AndUnlock" highlight actions make.
 */
using UnityEngine;

internal class TutorialActionShowHighlightFirstEngravedRunesAndUnlock : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showHighlightFirstEngravedRunesAndUnlock";

	//------------------------------------------------------------------
	public TutorialActionShowHighlightFirstEngravedRunesAndUnlock()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// The first filled rune slot of the creature, in the right panel.
		ScreenCharacterRunes s = TutorialActionShowHighlight.GetScreen<ScreenCharacterRunes>();
		if(s != null)
		{
			GameObject go = s.EngravedRune;
			// With no engraved rune object, neither call runs.
			if(go != null)
			{
				TutorialActionShowHighlight.Highlight(go);
				TutorialActionLockUIElementsAll.SetBlockRaycasts(go, true);
			}
		}
	}
}
