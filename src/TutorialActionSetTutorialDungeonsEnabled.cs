/*
 * Tutorial action "setTutorialDungeonsEnabled": it only sets a flag on TutorialManager and touches
 * no screen, so it needs no open view.
 */
using UnityEngine;

internal class TutorialActionSetTutorialDungeonsEnabled : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "setTutorialDungeonsEnabled";

	//------------------------------------------------------------------
	private bool _enabled;

	//------------------------------------------------------------------
	public TutorialActionSetTutorialDungeonsEnabled(string enabled)
	{
		// Accepts "true" or "false" in any letter case; any other text throws a FormatException
		// when the action is built.
		_enabled = bool.Parse(enabled);
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// While on, LevelManager serves the tutorial difficulty levels and dungeon starts say so.
		TutorialManager.Instance.AreTutorialDungeonsEnabled = _enabled;
	}
}
