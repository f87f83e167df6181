/*
 * Met when the normal canvas exists and holds neither a ScreenUI nor a ScreenSplash. A missing
 * canvas counts as not met.
 */
using UnityEngine;

internal class TutorialConditionNotInBattle : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "notInBattle";

	//------------------------------------------------------------------
	public TutorialConditionNotInBattle()
	{}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			// Both components must be absent, so a ScreenSplash on the canvas also keeps the
			// condition false.
			return UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenUI>() == null &&
				UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenSplash>() == null;
		}
		return false;
	}
}
