/*
 * Swaps speed percentage between a living creature and the attacker through the game scene, then
 * plays the steal-bar action and sends feedback. The swap needs a non-avatar attacker and a "UI"
 * screen whose enqueued object has a ScreenUI. Otherwise only the action and feedback run.
 */
using UnityEngine;

public class ReceiverStealBar : IReceiver
{
	private ISpellIngredient mIngredient;
	private CharacterActions mAttacker;
	
	//steal attack/defence/turn
	
	//constructor
	private ReceiverStealBar() {}
	
	public ReceiverStealBar(Creature _creature, ISpellIngredient _ingredient, CharacterActions _attacker)
	{
		mCreature = _creature;
		mIngredient = _ingredient;
		mAttacker = _attacker;
	}
	
	public override eFamily Family
	{
		get {return eFamily.E_INSTANT;}
	}
	
	public override void execute()
	{
		if (!mCreature.IsDead)
		{
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received steal bar!!");
			
			if (mAttacker != null && !mAttacker.IsAvatar && ScreenManager.Instance.exists("UI"))
			{
				GameObject go = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
				if (go != null)
				{
					ScreenUI screenUI = go.GetComponent<ScreenUI>();
					if (screenUI != null)
					{
						// mAttacker must be a Creature at runtime for this explicit cast. The
						// amount is scaled to a percentage, e.g. 0.1 becomes 10f.
						screenUI.GameScene.exchangeSpeedPercentage(mCreature, (Creature)mAttacker, mIngredient.Amount * 100f);
					}
				}
			}
			
			__playAction("ACTION_RECEIVE_STEAL_BAR", false);
			feedback(mIngredient);
		}
	}
}
