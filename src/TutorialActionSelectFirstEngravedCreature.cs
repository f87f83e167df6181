/*
 * Tutorial action "selectFirstEngravedCreature": it takes no arguments and acts on the team
 * management screen.
 */
using UnityEngine;

internal class TutorialActionSelectFirstEngravedCreature : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "selectFirstEngravedCreature";

	//------------------------------------------------------------------
	public TutorialActionSelectFirstEngravedCreature()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Shows, in team management, the first creature that carries a rune, as if tapped.
		ScreenCharacterManagement s = TutorialActionShowHighlight.GetScreen<ScreenCharacterManagement>();
		// Asked for even when the screen is missing; with a null or empty sku, or with no screen,
		// the tap is skipped.
		string sku = CreatureManager.Instance.getCreatureWithRune();
		if(s != null && !string.IsNullOrEmpty(sku))
		{
			s.OnSimulatedTapElement(sku);
		}
	}
}
