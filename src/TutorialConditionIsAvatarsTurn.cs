/*
 * Met during the avatar's turn, using a Scene that Activate stores from the normal canvas's
 * ScreenUI.
 */
using UnityEngine;

internal class TutorialConditionIsAvatarsTurn : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isAvatarsTurn";
	
	//------------------------------------------------------------------
	private Scene _scene;
	
	//------------------------------------------------------------------
	public TutorialConditionIsAvatarsTurn()
	{}
	
	//------------------------------------------------------------------
	public override void Activate()
	{
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			ScreenUI s = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenUI>();
			// The scene stays null when no ScreenUI exists. Because IsMet never calls Activate
			// again, the condition then returns false until Activate runs again.
			if(s != null)
				_scene = s.GameScene;
		}
	}
	
	//------------------------------------------------------------------
	public override bool IsMet()
	{
		return _scene != null && _scene.IsAvatarsTurn;
	}
}
