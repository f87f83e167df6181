using UnityEngine;

/// <summary>
/// Highlights an enemy creature in the battle scene, by its index in the scene's enemy list (the
/// index "forceEnemyCreatureSelection" takes).
/// </summary>
internal class TutorialActionShowHighlightInScene : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showHighlightInScene";

	//------------------------------------------------------------------
	private int _position;

	//------------------------------------------------------------------
	public TutorialActionShowHighlightInScene(string position)
	{
		_position = int.Parse(position);
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		ScreenUI s = TutorialActionShowHighlight.GetScreen<ScreenUI>();
		if(s != null && s.GameScene != null && _position >= 0 && _position < s.GameScene.Enemies.Count)
		{
			TutorialActionShowHighlight.HighlightInScene(s.GameScene.Enemies[_position].transform.position);
		}
	}
}
