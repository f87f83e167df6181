using UnityEngine;

internal class TutorialConditionIsBuildingNavOpen : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isBuildingNavOpen";

	//------------------------------------------------------------------
	public ScreenCityBuilding _screen;
	
	//------------------------------------------------------------------
	public TutorialConditionIsBuildingNavOpen()
	{}
	
	//------------------------------------------------------------------
	public override void Activate()
	{
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			_screen = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenCityBuilding>();
		}
	}
	
	//------------------------------------------------------------------
	public override bool IsMet()
	{
		// if the screen is still null we have to check again cause
		// the screen wasn't available when it was tried to get it
		if (_screen == null)
		{
			Activate();
		}
		
		// Passes while the building navigation of the city screen is open.
		return _screen != null && _screen.isBuildingNavOpen();
	}
}
