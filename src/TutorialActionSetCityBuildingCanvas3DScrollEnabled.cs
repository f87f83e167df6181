/*
 * Tutorial action "setCityBuildingCanvas3DScrollEnabled": it stores a flag parsed from its
 * argument and sets the city screen's ScrollEnabled to it.
 */
using UnityEngine;

internal class TutorialActionSetCityBuildingCanvas3DScrollEnabled : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "setCityBuildingCanvas3DScrollEnabled";

	//------------------------------------------------------------------
	private bool _enabled;

	//------------------------------------------------------------------
	public TutorialActionSetCityBuildingCanvas3DScrollEnabled(string enabled)
	{
		// bool.Parse takes "true" or "false" in any letter case; any other text throws while the
		// action is built.
		_enabled = bool.Parse(enabled);
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Lets or stops the player scrolling the 3D city.
		ScreenCityBuilding s = TutorialActionShowHighlight.GetScreen<ScreenCityBuilding>();
		if(s != null)
		{
			s.ScrollEnabled = _enabled;
		}
	}
}
