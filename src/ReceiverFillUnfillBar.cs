/*
 * Instantly shifts a living creature's speed through the game scene, then plays a receive action
 * chosen by the caller and reports feedback. The speed change needs a "UI" screen whose enqueued
 * object carries a ScreenUI; without one, that step is skipped, but the action and feedback still
 * run.
 */
using UnityEngine;

public class ReceiverFillUnfillBar : IReceiver
{
	private ISpellIngredient mIngredient;
	
	/// <summary>
	/// Supplied by the constructor, so one class can play a different receive action for each kind
	/// of bar.
	/// </summary>
	private string mReceiveAction;
	
	//fills/unfills attack/defence/turn
	
	//constructor
	private ReceiverFillUnfillBar() {}
	
	public ReceiverFillUnfillBar(Creature _creature, ISpellIngredient _ingredient, string _action)
	{
		mCreature = _creature;
		mIngredient = _ingredient;
		mReceiveAction = _action;
	}
	
	public override eFamily Family
	{
		get {return eFamily.E_INSTANT;}
	}
	
	public override void execute()
	{
		if (!mCreature.IsDead)
		{
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received fill / unfill bar!!");
			if (ScreenManager.Instance.exists("UI"))
			{
				GameObject go = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
				if (go != null)
				{
					ScreenUI screenUI = go.GetComponent<ScreenUI>();
					if (screenUI != null)
					{
						// The ingredient amount is treated as a fraction and scaled to a
						// percentage, e.g. 0.25 becomes 25f.
						screenUI.GameScene.incCreatureSpeedPercentage(mCreature, mIngredient.Amount * 100f);
					}
				}
			}
			__playAction(mReceiveAction, false);
			feedback(mIngredient);
		}
	}
}
