/*
 * Compares whether the rune powerup popup is leveling up with an expected flag. For example,
 * "false" waits until the level-up is no longer running.
 */
using UnityEngine;

internal class TutorialConditionIsRuneLevelingUp : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isRuneLevelUpAnimationPlaying";

	//------------------------------------------------------------------
	private PopupRunePowerupPowerupComponent _popup;
	private bool _active;

	//------------------------------------------------------------------
	public TutorialConditionIsRuneLevelingUp(string param)
	{
		// bool.Parse accepts only "true" or "false", in any case, and throws on any other text.
		_active = bool.Parse(param);
	}

	//------------------------------------------------------------------
	public override void Activate()
	{
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			_popup = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<PopupRunePowerupPowerupComponent>();
		}
	}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		// The popup may not exist when the condition is activated, so each check tries the lookup
		// again. Until the popup is found, the result is false.
		if(_popup == null)
		{
			Activate();
		}

		return _popup != null && _active == _popup.isLevelingUp();
	}
}
