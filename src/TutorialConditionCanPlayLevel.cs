/*
 * Checks whether the player can start a given level at a given difficulty. The player needs enough
 * energy for that difficulty's cost, at least one ticket, and the previous level already played on
 * the same difficulty.
 */
using UnityEngine;

internal class TutorialConditionCanPlayLevel : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "canPlayLevel";
	
	//------------------------------------------------------------------
	private string _levelSku;
	private int _difficulty;
	
	//------------------------------------------------------------------
	public TutorialConditionCanPlayLevel(string levelSku, string difficulty = "0")
	{
		_levelSku = levelSku;
		// The difficulty arrives as text, "0" by default, and difficultyLevelFromInt maps it to a
		// difficulty level below.
		_difficulty = int.Parse(difficulty);
	}
	
	//------------------------------------------------------------------
	public override bool IsMet()
	{
		LevelManager.TLevel l = LevelManager.Instance.getLevel(_levelSku);
		LevelManager.TDifficultyLevel d = null;

		LevelManager.TLevel.eDifficultyLevel diff = LevelManager.TLevel.difficultyLevelFromInt(_difficulty);

		// Picks the easy, medium or hard record of the level; its Energy cost is compared below.
		switch (diff)
		{
		case LevelManager.TLevel.eDifficultyLevel.E_EASY:
			d = LevelManager.Instance.getDifficultyLevel(l.EasyLevel);
			break;
		case LevelManager.TLevel.eDifficultyLevel.E_MEDIUM:
			d = LevelManager.Instance.getDifficultyLevel(l.MediumLevel);
			break;
		case LevelManager.TLevel.eDifficultyLevel.E_HARD:
			d = LevelManager.Instance.getDifficultyLevel(l.HardLevel);
			break;
		default:
			break;
		}
		// All three checks must pass. For example, with 5 energy and a cost of 6, the result is
		// false even if tickets remain.
		return PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY) >= d.Energy &&
			PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS) >= 1 &&
			LevelManager.Instance.getLevel(l.PrevLevel).difficultyPlayed(diff);
	}
}
