/*
 * Highlights the object the character selection screen returns from getFirstSelectableGO and
 * passes the same object to SetBlockRaycasts with true; a missing screen or a null object does
 * nothing.
 */
using UnityEngine;

internal class TutorialActionShowHighlightFirstAvailableCreatureAndUnlock : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showHighlightFirstAvailableCreatureAndUnlock";

	//------------------------------------------------------------------
	public TutorialActionShowHighlightFirstAvailableCreatureAndUnlock()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// The first creature of the selection list not yet in the team.
		ScreenCharacterSelection s = TutorialActionShowHighlight.GetScreen<ScreenCharacterSelection>();
		if(s != null)
		{
			GameObject go = s.getFirstSelectableGO();
			if(go != null)
			{
				// Highlight runs first and registers the circles as the current highlight.
				TutorialActionShowHighlight.Highlight(go);
				TutorialActionLockUIElementsAll.SetBlockRaycasts(go, true);
			}
		}
	}
}
