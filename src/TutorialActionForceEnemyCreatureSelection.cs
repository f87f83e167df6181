/*
 * Tutorial action "forceEnemyCreatureSelection": the enemy index is parsed once, when the action
 * is built, so a non-integer argument throws there; each Execute passes the stored index to the
 * game scene.
 */
using UnityEngine;

internal class TutorialActionForceEnemyCreatureSelection : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "forceEnemyCreatureSelection";

	//------------------------------------------------------------------
	private int _position;

	//------------------------------------------------------------------
	public TutorialActionForceEnemyCreatureSelection(string position)
	{
		// The enemy index that stays tappable; -1 makes every enemy tappable again.
		_position = int.Parse(position);
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		ScreenUI s = TutorialActionShowHighlight.GetScreen<ScreenUI>();
		// With no ScreenUI or no game scene the index is not applied and nothing fails.
		if(s != null && s.GameScene != null)
		{
			s.GameScene.ForceEnemyCreatureSelection(_position);
		}
	}
}
