/*
 * Met during the allied side's turn, using a Scene that Activate stores from the normal canvas's
 * ScreenUI.
 */
using UnityEngine;

internal class TutorialConditionIsAllysTurn : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isAllysTurn";
	
	//------------------------------------------------------------------
	private Scene _scene;
	
	//------------------------------------------------------------------
	public TutorialConditionIsAllysTurn()
	{}
	
	//------------------------------------------------------------------
	public override void Activate()
	{
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			ScreenUI s = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenUI>();
			// The scene stays null when no ScreenUI exists. Because IsMet never calls Activate
			// again, the condition then returns false.
			if(s != null)
				_scene = s.GameScene;
		}
	}
	
	//------------------------------------------------------------------
	public override bool IsMet()
	{
		// The avatar's turn also counts, so the result is true if either IsAvatarsTurn or
		// IsAllysTurn is set.
		return _scene != null && (_scene.IsAvatarsTurn || _scene.IsAllysTurn);
	}
}
