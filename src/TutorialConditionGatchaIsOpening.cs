using UnityEngine;

internal class TutorialConditionGatchaIsOpening : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "gachaIsOpening";
	
	//------------------------------------------------------------------
	private ScreenGatchaCreatureHolder _component;

	//------------------------------------------------------------------
	public TutorialConditionGatchaIsOpening()
	{}
	
	//------------------------------------------------------------------
	public override void Activate()
	{
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null)
		{
			ScreenGatcha screen = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenGatcha>();
			if(screen != null)
			{
				// The creature holder is looked for only under the gacha screen.
				_component = screen.GetComponentInChildren<ScreenGatchaCreatureHolder>();
			}
		}
	}
	
	//------------------------------------------------------------------
	public override bool IsMet()
	{
		// if the screen is still null we have to check again cause
		// the screen wasn't available when it was tried to get it
		if (_component == null)
		{
			Activate();
		}
		
		// Opening is taken to mean the holder is not idle.
		return _component != null && !_component.IsIdle;
	}
}
