using UnityEngine;


/// <summary>
/// Receiver which reduces the target creature's life amount. Associated to receiver node BLOW.
/// </summary>
public class ReceiverBlow : IReceiver
{
	// Attributes ------------------------------------
	private ISpellIngredient mIngredient;
	// Attributes ------------------------------------
	
	private ReceiverBlow()
	{
	}
	
	public ReceiverBlow(Creature _creature, ISpellIngredient _ingredient)
	{
		this.mCreature = _creature;
		this.mIngredient = _ingredient;
	}
	
	public override eFamily Family
	{
		get { return eFamily.E_INSTANT; }
	}
	
	/// <summary>
	/// Executes the specific logic of the receiver
	/// </summary>
	public override void execute()
	{		
		if(!this.mCreature.IsDead)
		{
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received blow!!");
			// Damage scales with the creature's poison damage and the poison is consumed, so the
			// blow cannot hit twice on the same poison.
			float realAmount = -this.mIngredient.Amount * this.mCreature.getPoisonDamage();
			this.mCreature.changeLife(realAmount, global::Creature.eLifeAddType.E_BY_POISON);
			this.mCreature.Anim.tint(AnimatorManager.eTint.E_HIT, 0.5f, 0f, false);
			this.mCreature.removePoison();
			// Earlier receivers' animation events are kept.
			this.__playAction("ACTION_RECEIVE_BLOW", false);
		}
	}
}
