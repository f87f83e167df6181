/*
 * Tutorial action "forceAvatarsTurn": when executed it looks up the battle screen and calls
 * forceAllyAvatarTurn on that screen's game scene.
 */
using UnityEngine;

internal class TutorialActionForceAvatarsTurn : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "forceAvatarsTurn";

	//------------------------------------------------------------------
	public TutorialActionForceAvatarsTurn()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Gives the ally avatar its turn at once.
		ScreenUI s = TutorialActionShowHighlight.GetScreen<ScreenUI>();
		// Without a ScreenUI or its game scene the step does nothing and raises no error.
		if(s != null && s.GameScene != null)
		{
			s.GameScene.forceAllyAvatarTurn();
		}
	}
}
