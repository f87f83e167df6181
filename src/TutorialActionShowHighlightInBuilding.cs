/*
 * Highlights a city building by projecting it through the building screen's getProjected and
 * placing the circles at that point in the UI camera's world space.
 */
using UnityEngine;

internal class TutorialActionShowHighlightInBuilding : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showHighlightInBuilding";

	//------------------------------------------------------------------
	private CityBuildingManager.eBuildingType _building;

	//------------------------------------------------------------------
	public TutorialActionShowHighlightInBuilding(string building)
	{
		// Building names as in the definitions: "gatcha", "arena", "training"...
		_building = CityBuildingManager.BuildingStrToEnum(building);
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		ScreenCityBuilding s = TutorialActionShowHighlight.GetScreen<ScreenCityBuilding>();
		// ScreenToWorldPoint reads v.z as the distance from the UI camera; HighlightAt then sets
		// the local z to 0.
		Vector3 v;
		// No building screen, or getProjected returning false, shows nothing.
		if(s != null && s.getProjected(_building, out v))
		{
			// getProjected gives screen pixels.
			TutorialActionShowHighlight.HighlightAt(CameraManager.SharedInstance.SceneCamUI.ScreenToWorldPoint(v));
		}
	}
}
