using UnityEngine;

/// <summary>
/// Highlights the life bar of an enemy creature, by its index in the scene's enemy list.
/// </summary>
internal class TutorialActionShowHighlightLifeBar : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showHighlightLifeBar";

	//------------------------------------------------------------------
	private int _position;

	//------------------------------------------------------------------
	public TutorialActionShowHighlightLifeBar(string position)
	{
		_position = int.Parse(position);
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		ScreenUI s = TutorialActionShowHighlight.GetScreen<ScreenUI>();
		if(s != null && s.GameScene != null && _position >= 0 && _position < s.GameScene.Enemies.Count)
		{
			// The bar already lives in the UI camera's space, on the 2D canvas over the scene.
			Creature creature = s.GameScene.Enemies[_position].GetComponent<Creature>();
			if(creature != null)
			{
				TutorialActionShowHighlight.Highlight(creature.LifebarPrefab);
			}
		}
	}
}
