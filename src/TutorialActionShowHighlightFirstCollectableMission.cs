/*
 * Highlights FirstCollectButtonAchievement of the missions screen when that screen is found under
 * the normal layer.
 */
using UnityEngine;

internal class TutorialActionShowHighlightFirstCollectableMission : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showHighlightFirstCollectableMission";

	//------------------------------------------------------------------
	public TutorialActionShowHighlightFirstCollectableMission()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// The collect button of the first completed achievement.
		ScreenMissions s = TutorialActionShowHighlight.GetScreen<ScreenMissions>();
		if(s != null)
		{
			// A null FirstCollectButtonAchievement is passed straight through; Highlight then
			// shows nothing and returns null.
			TutorialActionShowHighlight.Highlight(s.FirstCollectButtonAchievement);
		}
	}
}
