/*
 * Met when CreatureManager's getCreatureWithRune returns a sku that is not empty. A null or empty
 * result counts as not met.
 */
using UnityEngine;

internal class TutorialConditionHasEngravedCreatures : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "hasEngravedCreatures";
	
	//------------------------------------------------------------------
	public TutorialConditionHasEngravedCreatures()
	{}
	
	//------------------------------------------------------------------
	public override bool IsMet()
	{
		string sku = CreatureManager.Instance.getCreatureWithRune();
		return !string.IsNullOrEmpty(sku);
	}
}
