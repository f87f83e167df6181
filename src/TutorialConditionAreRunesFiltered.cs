using UnityEngine;

internal class TutorialConditionAreRunesFiltered : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "areRunesFiltered";
	
	//------------------------------------------------------------------
	private ScreenCharacterRunes _screen;
	
	//------------------------------------------------------------------
	public TutorialConditionAreRunesFiltered()
	{}
	
	//------------------------------------------------------------------
	public override void Activate()
	{
		// The rune screen may not be open yet; IsMet repeats the lookup.
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			_screen = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenCharacterRunes>();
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
		
		// Passes once the rune panel reports a filter applied.
		return _screen != null && _screen.RunePanelFiltered;
	}
}
