/*
 * Adds one ingredient to a living creature as an active buff or debuff, unless the creature blocks
 * it. A new ingredient can then clear effects it rules out before the receive action plays and the
 * feedback text appears.
 */
using UnityEngine;

using System;

/// <summary>
/// Receiver which applies all beneficial and harmful effects, making temporal changes to character stats.
/// </summary>
public class ReceiverBuffDebuff : IReceiver
{
	// Attributes ------------------------------------
	private ISpellIngredient mIngredient;
	private string mReceiveAction;
	private bool mCleanPreviousActions; // useful to reset animations between receivers (by default it's disabled)
	// Attributes ------------------------------------
	
	private ReceiverBuffDebuff()
	{
	}
	
	public ReceiverBuffDebuff(Creature _creature, ISpellIngredient _ingredient, string _action, bool _cleanPreviousActions = false)
	{
		this.mCreature = _creature;
		this.mIngredient = _ingredient;
		this.mReceiveAction = _action;
		this.mCleanPreviousActions = _cleanPreviousActions;
	}
	
	public override eFamily Family
	{
		get { return eFamily.E_BUFF_DEBUFF; }
	}
	
	/// <summary>
	/// Executes the specific logic of the receiver
	/// </summary>
	public override void execute()
	{
		if(!this.mCreature.IsDead)
		{
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received buff or debuff!!");
			// Any one matching check blocks the ingredient. Blocks come from positive buffs
			// against a block-buff effect, regen against block-heal, and negative buffs against
			// general immunity or immunity to this ingredient's name.
			bool processIngredient = true;
			if(this.mIngredient.Family == ISpellIngredient.eFamily.E_BUFF_POSITIVE
			   && this.mCreature.hasBlockBuff())
			{
				processIngredient = false;
			}
			if(this.mIngredient.Type == ISpellIngredient.eType.E_REGEN
			   && this.mCreature.hasBlockHeal())
			{
				processIngredient = false;
			}
			if(this.mIngredient.Family == ISpellIngredient.eFamily.E_BUFF_NEGATIVE
			   && this.mCreature.hasImmune())
			{
				processIngredient = false;
			}
			if(this.mIngredient.Family == ISpellIngredient.eFamily.E_BUFF_NEGATIVE
			   && this.mCreature.hasImmune(this.mIngredient.Name))
			{
				processIngredient = false;
			}
			
			if(processIngredient)
			{
				// The ingredient is added before the removals. Block heal then drops existing
				// regen, immunity to all drops every debuff, and immunity to X drops the debuffs
				// named in the ingredient's Ingredients.
				this.mCreature.addActiveIngredient(this.mIngredient);
				if(this.mIngredient.Type == ISpellIngredient.eType.E_BLOCK_HEAL)
				{
					this.mCreature.removeRegen();
				}
				if(this.mIngredient.Type == ISpellIngredient.eType.E_IMMUNE_TO_ALL)
				{
					this.mCreature.removeDebuffs();
				}
				if(this.mIngredient.Type == ISpellIngredient.eType.E_IMMUNE_TO_X)
				{
					this.mCreature.removeDebuffs(this.mIngredient.Ingredients);
				}
				// Runs only when the ingredient was applied, so a blocked ingredient plays no
				// animation and shows no text.
				this.__playAction(this.mReceiveAction, this.mCleanPreviousActions);
				this.feedback(this.mIngredient);
			}
		}
	}
}
