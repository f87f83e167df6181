/*
 * Met once every level of the given region has been played on easy difficulty, as reported by the
 * region record from LevelManager. The region is looked up again on each check.
 */
using UnityEngine;

internal class TutorialConditionIsRegionComplete : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isRegionComplete";

	//------------------------------------------------------------------
	private string _regionSku;

	//------------------------------------------------------------------
	public TutorialConditionIsRegionComplete(string regionSku)
	{
		_regionSku = regionSku;
	}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		return LevelManager.Instance.getRegion(_regionSku).hasPlayedAllLevelsOnDifficulty(LevelManager.TLevel.eDifficultyLevel.E_EASY);
	}
}
