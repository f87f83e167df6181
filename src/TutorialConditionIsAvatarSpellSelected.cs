using UnityEngine;

internal class TutorialConditionIsAvatarSpellSelected : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isAvatarSpellSelected";
	
	//------------------------------------------------------------------
	private Scene _scene;
	
	//------------------------------------------------------------------
	public TutorialConditionIsAvatarSpellSelected()
	{}
	
	//------------------------------------------------------------------
	public override void Activate()
	{
		// The scene is found through the battle UI, which can be missing on activation.
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			ScreenUI s = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenUI>();
			if(s != null)
			{
				_scene = s.GameScene;
			}
		}
	}
	
	//------------------------------------------------------------------
	public override bool IsMet()
	{
		// if the controller is still null we have to check again cause
		// the controller wasn't available when it was tried to get it
		if (_scene == null)
		{
			Activate();
		}
		// Checked against the cached scene, looked up again while it is still null.
		return _scene != null && _scene.IsAvatarSpellSelected;
	}
}
