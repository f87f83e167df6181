using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Generic receiver which executes a concrete operation on a target creature. Ex: reduce life...
/// </summary>
public abstract class IReceiver
{
	// Enums ------------------------------------------------------
	public enum eFamily
	{
		E_ATTACK = 0,
		E_INSTANT,
		E_BUFF_DEBUFF
	}
	// Enums ------------------------------------------------------
	
	// Attributes -------------------------------------------------
	protected Creature mCreature;
	// Attributes -------------------------------------------------
	
	public abstract eFamily Family
	{
		get;
	}
	
	/// <summary>
	/// Execute the logic of this receiver
	/// </summary>
	public abstract void execute();
	
	protected IReceiver()
	{
	}
	
	public Creature Creature
	{
		get { return this.mCreature; }
	}
	
	/// <summary>
	/// Called with the list of hits before execute, so attack receivers can split their amount
	/// across strikes.
	/// </summary>
	public virtual void divideAmount(List<CharacterHitManager.THitInfo> hits)
	{
		// Only attack receivers implements this method
	}

	/// <summary>
	/// Setups the feedback.
	/// </summary>
	/// <param name="_ingredient">Ingredient which holds the feedback text.</param>
	protected void feedback(ISpellIngredient _ingredient)
	{
		// Setup character's feedback
		if(this.mCreature != null && !this.mCreature.IsDead
		   && _ingredient != null && !string.IsNullOrEmpty(_ingredient.TIDFeedbackText))
		{
			string text = TranslationsManager.Instance.get(_ingredient.TIDFeedbackText, string.Empty, string.Empty, string.Empty);
			if(_ingredient.IsNegative)
				this.mCreature.generateIngredientFeedbackText(text, new Color(223f, 0f, 0f));
			else if(_ingredient.IsPositive)
				this.mCreature.generateIngredientFeedbackText(text, new Color(0f, 198f, 239f));
			else
				this.mCreature.generateIngredientFeedbackText(text, Color.white);
		}
	}

	/// <summary>
	/// If exists any invalid action, nothing happens
	/// </summary>
	/// <param name="_action">_action.</param>
	protected void __playAction(string _action, bool _cleanActions = true)
	{
		// A creature with no animator plays nothing, and an empty action is skipped.
		if(this.mCreature == null || this.mCreature.Anim == null)
		{
			return;
		}
		
		if(_action != string.Empty)
		{
			// We are cleaning previous receivers events
			if(_cleanActions)
			{
				// With cleanup on, events queued earlier on this creature's animation are dropped
				// before the new action plays.
				this.mCreature.Anim.Prefab.GetComponent<AEEventsController>().CleanActions();
			}
			this.mCreature.IsPlayingAction = true;
			this.mCreature.playAction(null, _action, false, this.mCreature.getTimeForType(CharacterActions.eTimmingType.eReceiveSpell), 0f, false, false);
		}
	}
}
