using UnityEngine;


/// <summary>
/// Receiver which activates the cooldown active spells of the target creature. Associated to receiver node ACTIVATE_COOLDOWN.
/// </summary>
public class ReceiverActivateCooldown : IReceiver
{
	// Attributes ------------------------------------
	private ISpellIngredient mIngredient;
	// Attributes ------------------------------------
	
	private ReceiverActivateCooldown()
	{
	}
	
	public ReceiverActivateCooldown(Creature _creature, ISpellIngredient _ingredient)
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
		// Dead creatures get no cooldown change, animation or feedback.
		if(!this.mCreature.IsDead)
		{
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received activate cooldown!!");
			this.mCreature.activateCooldown();
			// false keeps earlier receivers' animation events running.
			this.__playAction("ACTION_RECEIVE_ACTIVATE_COOLDOWN", false);
			this.feedback(this.mIngredient);
		}
	}
}
