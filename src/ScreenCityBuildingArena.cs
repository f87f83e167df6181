/*
 * Arena city building: it reports its type and, on a click, hands its game object to the configure
 * callback; start and update do nothing.
 */
using UnityEngine;
using System;

public class ScreenCityBuildingArena : IScreenCityBuilding
{	
	#region public methods	
	public override CityBuildingManager.eBuildingType Type
	{
		get
		{
			return CityBuildingManager.eBuildingType.arena;
		}
	}
	
	protected override void __execute()
	{
		if (mCallbackOnClick != null)
		{
			mCallbackOnClick(gameObject);
		}
	}
	
	protected override void __start()
	{
	}

	protected override void __update()
	{
	}
	#endregion
}
