/*
 * Tutorial action that highlights the button of the highest-numbered enabled creature spell and
 * sets its Buttons and UIInteractableElements to block raycasts again, adding a CanvasGroup where
 * one is missing.
 */
using UnityEngine;

internal class TutorialActionHighlightAndUnlockHighestSpellAvalable : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "highlightAndUnlockHighestSpellAvalable";

	//------------------------------------------------------------------
	public TutorialActionHighlightAndUnlockHighestSpellAvalable()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		ScreenUI s = TutorialActionShowHighlight.GetScreen<ScreenUI>();
		if(s == null)
		{
			return;
		}

		// The last enabled of the three creature spells; their buttons sit under the anchors
		// "CreatureSpell1" to "CreatureSpell3".
		for(int i = 2; i >= 0; i--)
		{
			// Checks indices 2, 1, 0 in turn; with spells 0 and 1 enabled it stops at 1 and looks
			// for "CreatureSpell2".
			if(s.isCreatureSpellEnabled(i))
			{
				Transform[] transforms = s.GetComponentsInChildren<Transform>(true);
				for(int t = 0; t < transforms.Length; t++)
				{
					if(transforms[t].name == "CreatureSpell" + (i + 1))
					{
						TutorialActionShowHighlight.Highlight(transforms[t].gameObject);
						TutorialActionLockUIElementsAll.SetBlockRaycasts(transforms[t].gameObject, true);
						return;
					}
				}
				// If no child carries that name, nothing is highlighted and the lower spells are
				// not tried.
				return;
			}
		}
	}
}
