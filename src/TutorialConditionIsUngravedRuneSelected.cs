using UnityEngine;

internal class TutorialConditionIsUngravedRuneSelected : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isUngravedRuneSelected";

	//------------------------------------------------------------------
	private ScreenCharacterRunesUngravedRune _screen;
	private bool _selected;
	
	//------------------------------------------------------------------
	public TutorialConditionIsUngravedRuneSelected(string param)
	{
		// "false" makes this wait until no unengraved rune is selected.
		_selected = bool.Parse(param);
	}
	
	//------------------------------------------------------------------
	public override void Activate()
	{
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			_screen = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenCharacterRunesUngravedRune>();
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
		
		// While the screen is missing this stays false, even when waiting for "not selected".
		return _screen != null && _selected == _screen.RuneSelected;
	}
}
