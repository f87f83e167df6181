/*
 * Met in battle when the current wave number equals the given one. The ScreenUI is looked up again
 * on each check, so no Activate step is needed.
 */
using UnityEngine;

internal class TutorialConditionIsWaveNumber : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isWave";

	//------------------------------------------------------------------
	private int _number;

	//------------------------------------------------------------------
	public TutorialConditionIsWaveNumber(string number)
	{
		_number = int.Parse(number);
	}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		if (UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			ScreenUI s = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenUI>();
			if(s != null)
			{
				// The test is exact equality: with "3", wave 3 passes but wave 4 does not.
				return s.GameScene.CurrentSceneConfig.Wave == _number;
			}
		}
		return false;
	}
}
