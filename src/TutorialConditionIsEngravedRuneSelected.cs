using UnityEngine;

internal class TutorialConditionIsEngravedRuneSelected : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isEngravedRuneSelected";

	//------------------------------------------------------------------
	private ScreenCharacterRunesEngravedRune _screen;
	private bool _selected;
	
	//------------------------------------------------------------------
	public TutorialConditionIsEngravedRuneSelected(string param)
	{
		// "false" makes this wait until no engraved rune is selected.
		_selected = bool.Parse(param);
	}
	
	//------------------------------------------------------------------
	public override void Activate()
	{
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			_screen = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenCharacterRunesEngravedRune>();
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
		
		// While the screen is missing this stays false for either requested state.
		return _screen != null && _selected == _screen.isRuneSelected();
	}
}
