/*
 * Instantly asks the game scene to reTurn a living creature, then plays the return receive action.
 * The scene call needs a "UI" screen whose enqueued object carries a ScreenUI, and is skipped
 * otherwise. There is no ingredient, so no feedback is sent.
 */
using UnityEngine;

public class ReceiverReturn : IReceiver
{
	//return all buffs+debuffs values to sub buff+debuff attack+defense+speed
	
	//constructor
	private ReceiverReturn() {}
	public ReceiverReturn(Creature _creature)
	{
		mCreature = _creature;
	}
	
	public override eFamily Family
	{
		get {return eFamily.E_INSTANT;}
	}
	
	public override void execute()
	{
		if (!mCreature.IsDead)
		{
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received return!!");
			if (ScreenManager.Instance.exists("UI"))
			{
				GameObject go = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
				if (go != null)
				{
					ScreenUI screenUI = go.GetComponent<ScreenUI>();
					if (screenUI != null)
					{
						screenUI.GameScene.reTurn(mCreature);
					}
				}
			}
			__playAction("ACTION_RECEIVE_RETURN", false);
		}
	}
}
