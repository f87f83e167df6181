using UnityEngine;

internal class TutorialActionShowHighlightAndUnlockRunes : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showHighlightAndUnlockRunes";

	//------------------------------------------------------------------
	private bool _filter;

	//------------------------------------------------------------------
	public TutorialActionShowHighlightAndUnlockRunes(string filter)
	{
		// "true" points at the rune type list (the filter), "false" at the rune list.
		_filter = bool.Parse(filter);
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Highlights the first type or rune the shown creature can engrave and lets it be tapped.
		ScreenCharacterRunes s = TutorialActionShowHighlight.GetScreen<ScreenCharacterRunes>();
		if(s != null)
		{
			GameObject go = _filter ? s.EngravableRuneType : s.EngravableRune;
			if(go != null)
			{
				TutorialActionShowHighlight.Highlight(go);
				TutorialActionLockUIElementsAll.SetBlockRaycasts(go, true);
			}
		}
	}
}
