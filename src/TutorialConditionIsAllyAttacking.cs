/*
 * Met while the battle scene reached through the normal canvas's ScreenUI reports that an ally is
 * attacking. Activate stores that scene once, and IsMet reads only the stored value.
 */
using UnityEngine;

internal class TutorialConditionIsAllyAttacking : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isAllyAttacking";
	
	//------------------------------------------------------------------
	private Scene _scene;
	
	//------------------------------------------------------------------
	public TutorialConditionIsAllyAttacking()
	{}
	
	//------------------------------------------------------------------
	public override void Activate()
	{
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			ScreenUI s = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenUI>();
			// The battle UI may be absent even when the normal canvas is present.
			if(s != null)
				_scene = s.GameScene;
		}
	}
	
	//------------------------------------------------------------------
	public override bool IsMet()
	{
		// IsMet does not call Activate again here. If ScreenUI was absent at activation, the
		// condition stays false until Activate runs again.
		return _scene != null && _scene.IsAllyAttacking;
	}
}
