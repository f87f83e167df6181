using UnityEngine;

internal class TutorialActionSelectLevelMapDetail : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "selectLevelMapDetail";

	//------------------------------------------------------------------
	private string _levelSku;
	private LevelManager.TLevel.eDifficultyLevel _difficulty;

	//------------------------------------------------------------------
	public TutorialActionSelectLevelMapDetail(string levelSku, string difficulty)
	{
		// "levelSku,difficulty" with the difficulty as an integer, as "canPlayLevel" reads them.
		_levelSku = levelSku;
		_difficulty = LevelManager.TLevel.difficultyLevelFromInt(int.Parse(difficulty));
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Selects the difficulty in the map loot and centres the map on the level's button.
		ScreenMapDetail s = TutorialActionShowHighlight.GetScreen<ScreenMapDetail>();
		if(s != null)
		{
			s.selectLevel(_difficulty, _levelSku);
		}
	}
}
