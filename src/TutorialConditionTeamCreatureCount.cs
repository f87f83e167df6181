using UnityEngine;

internal class TutorialConditionTeamCreatureCount : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "teamCreatureCount";

	//------------------------------------------------------------------
	private float _count;
	private ScreenCharacterSelection _screen;

	//------------------------------------------------------------------
	public TutorialConditionTeamCreatureCount(string count)
	{
		// The count is parsed as an int but held as a float for the comparison below.
		_count = int.Parse(count);
	}

	//------------------------------------------------------------------
	public override void Activate()
	{
		// Activate may run before the selection screen exists; IsMet then tries again.
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			_screen = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenCharacterSelection>();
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

		// Passes once the selected team reaches the count, for example 3 selected against a count
		// of 3.
		return _screen != null && _screen.CountSelected >= _count;
	}
}
