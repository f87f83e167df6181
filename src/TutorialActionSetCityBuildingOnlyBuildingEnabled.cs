/*
 * Tutorial action "setCityBuildingOnlyBuildingEnabled": the building name is converted to a
 * CityBuildingManager enum value once, when the action is built, and each Execute limits the city
 * screen to that building.
 */
using UnityEngine;

internal class TutorialActionSetCityBuildingOnlyBuildingEnabled : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "setCityBuildingOnlyBuildingEnabled";

	//------------------------------------------------------------------
	private CityBuildingManager.eBuildingType _building;

	//------------------------------------------------------------------
	public TutorialActionSetCityBuildingOnlyBuildingEnabled(string building)
	{
		_building = CityBuildingManager.BuildingStrToEnum(building);
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// The named building stays tappable and every other one is made not clickable.
		ScreenCityBuilding s = TutorialActionShowHighlight.GetScreen<ScreenCityBuilding>();
		// Off the city building screen the restriction is skipped, and every building is left as
		// it was.
		if(s != null)
		{
			s.setOnlyBuildingEnabled(_building);
		}
	}
}
