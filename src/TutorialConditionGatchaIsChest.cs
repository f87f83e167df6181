using UnityEngine;

internal class TutorialConditionGatchaIsChest : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "gachaIsChest";

	//------------------------------------------------------------------
	private ScreenGatcha _screen;

	//------------------------------------------------------------------
	public TutorialConditionGatchaIsChest()
	{}

	//------------------------------------------------------------------
	public override void Activate()
	{
		// The gacha screen may still be loading; IsMet repeats the lookup while it is null.
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			_screen = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenGatcha>();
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

		// Passes only while the gacha screen is in chest mode.
		return _screen != null && _screen.isChestMode();
	}
}
