using UnityEngine;

internal class TutorialConditionIsScreenUIVisible : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isScreenUIVisible";


	//------------------------------------------------------------------
	private ScreenUI _screen;
	
	//------------------------------------------------------------------
	public TutorialConditionIsScreenUIVisible()
	{}
	
	//------------------------------------------------------------------
	public override void Activate()
	{
		// The battle UI may not be created yet, so this leaves _screen null and IsMet tries again.
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			_screen = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenUI>();
		}
	}
	
	//------------------------------------------------------------------
	public override bool IsMet()
	{
		// if the screen is still null we have to check again cause the screen wasn't available
		// when it was tried to get it
		if (_screen == null)
		{
			Activate();
		}
		
		// Requires both that the battle UI exists and that it reports itself visible.
		return _screen != null && _screen.Visible;
	}

}
