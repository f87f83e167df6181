/*
 * Reports whether the city building screen on the normal UI canvas has finished loading its
 * buildings.
 */
using UnityEngine;

internal class TutorialConditionAreBuildingsLoaded : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "areBuildingsLoaded";

	//------------------------------------------------------------------
	public TutorialConditionAreBuildingsLoaded()
	{}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		// Returns false when the canvas is missing or holds no ScreenCityBuilding, so the
		// condition keeps waiting until that screen exists and has loaded.
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null)
		{
			ScreenCityBuilding s = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenCityBuilding>();

			if(s == null)
			{
				return false;
			}

			return s.AreBuildingsLoaded;
		}
		return false;
	}
}
