/*
 * Met when the current wave is a boss wave and the scene's animations have finished. The ScreenUI
 * is looked up again on every check.
 */
using UnityEngine;

internal class TutorialConditionIsBossWave : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isBossWave";

	//------------------------------------------------------------------
	public TutorialConditionIsBossWave()
	{}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		if (UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			ScreenUI s = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenUI>();
			if(s != null)
			{
				// Both checks must hold, so a boss wave alone is not enough while
				// __animationsFinished returns false.
				return s.GameScene.IsBossWave && s.GameScene.__animationsFinished(false);
			}
		}
		return false;
	}
}
