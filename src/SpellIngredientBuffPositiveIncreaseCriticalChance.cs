using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System;

/// <summary>
/// Critical chance buff for the caster's own side. Its strength comes from "amount" only.
/// </summary>
public class SpellIngredientBuffPositiveIncreaseCriticalChance : ISpellIngredient
{
	/// <summary>
	/// Exact key for matching TIngredient.Type.
	/// </summary>
	public static readonly string sName = "increaseCriticalChance";

	// Private constructor
	private SpellIngredientBuffPositiveIncreaseCriticalChance() {}
	/// <summary>
	/// Strength and turns stay unset until __configure runs.
	/// </summary>
	private SpellIngredientBuffPositiveIncreaseCriticalChance(TIngredient _ingredient) { mTarget = _ingredient.TargetEnum; }

	// ISpellIngredient methods
	public override eTeam Team							{	get { return eTeam.E_MINE;									}	}
	public override eType Type							{	get { return eType.E_INCREASE_CRITICAL_CHANCE;				}	}
	public override eUpdateType UpdateType				{	get { return eUpdateType.E_TURNS;							}	}
	public override bool Groupable						{	get { return true;											}	}
	public override bool KeepOnlyLatest					{	get { return true;											}	}
	public override string Name							{	get { return sName;											}	}
	public override eFamily Family						{	get { return eFamily.E_BUFF_POSITIVE;					}	}
	/// <summary>
	/// This key is also used by the immuneToX ingredient.
	/// </summary>
	public override string TIDFeedbackText				{	get { return "TID_BATTLE_TEXT_INCREASE_CRITCHANCE";	}	}

	/// <summary>
	/// Returns null silently when the name or target does not match.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, TIngredient _ingredient)
	{
		// Not valid if not a valid ingredient (trivial)
		if(_ingredient.Type != sName) { return null; }

		// Not valid if not a valid target
		if(!__checkTargetsOr(_ingredient.TargetEnum
			,new TIngredient.eTarget[] {
				TIngredient.eTarget.E_ALL
				,TIngredient.eTarget.E_ALL_MINUS_ONE
				,TIngredient.eTarget.E_ALL_MINUS_SELF
				,TIngredient.eTarget.E_ONE
				,TIngredient.eTarget.E_RANDOM
				,TIngredient.eTarget.E_SELF
			}
		)) { return null; }

		// If all checks are passed instanciate and return ingredient
		return new SpellIngredientBuffPositiveIncreaseCriticalChance(_ingredient);
	}

	//------------------------------------------------------------------//
	// AUXILIAR METHODS													//
	//------------------------------------------------------------------//
	/// <summary>
	/// Configure this ingredient with the given params and upgrades.
	/// </summary>
	/// <returns>Whether this ingredient has been configured properly or not.</returns>
	/// <param name="_params">Array of pairs with all required parameters to configure this ingredient. Structure of each pair: [patamName,paramValue].</param>
	/// <param name="_skillUps">A list of valid SkillUps that may affect this ingredient.</param>
	protected override bool __configure (string[] _params, List<ISpellIngredientSkillUp> _skillUps) {
		// Magic depends on specific params. In this case we need the turns the buff will last in the inflicted Rival
		if(FileUtils.getParam(_params, "turns") != string.Empty) {
			// A non-numeric "turns" value throws.
			mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
			// Process config params and skillUps
			__updateTurns(_skillUps);
		} else {
			// Strength is never read without a duration.
			return false;
		}

		// Get all attack params. Percentage-based attack overwrites amount-based attack
		if(FileUtils.getParam(_params, "amount") != string.Empty) {
			// "percentage" is never read here, so only "amount" can satisfy the check below.
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			// Process config params and skillUps
			__updateAmount(_skillUps);
		}
		// If no params provided, error!
		if (mAmount == 0 && mPercentage == 0) {
			// Fails when the amount is absent or zero after skill-ups; mPercentage is not set in
			// this method.
			return false;
		}
		// Success requires turns and a non-zero amount.
		return true;
	}

	/// <summary>
	/// Returns a deep copy of this ingredient.
	/// </summary>
	/// <returns>A deep copy of this ingredient.</returns>
	public override ISpellIngredient clone() {
		// We don't want to clone anything more if this ingredient's client class has been instanciated using the private constructor
		SpellIngredientBuffPositiveIncreaseCriticalChance ingredient = new SpellIngredientBuffPositiveIncreaseCriticalChance();

		// Return the cloned ingredient with some properties cloned from this one
		return __clone(ingredient);
	}

	/// <summary>
	/// Prepares the _receivers dictionary by clusterizing all targets affected by this ingredient's effect.
	/// </summary>
	/// <param name="_receivers">Dictionary of receivers to be filled.</param>
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		// The team flag is true only for E_RIVAL actions.
		mAction.mLauncher.prepareCastCriticalChance(mAction.mTargets, mAction.mTeam == eTeam.E_RIVAL, this, ref _receivers);
	}

	/// <summary>
	/// Requests the target to play a defense spell animation.
	/// </summary>
	protected override void __executeIngredient() {
		// Same as getAction but with true as the first flag.
		mAction.mLauncher.castSpell(mAction.mTargets, true, true);
	}

	/// <summary>
	/// Returns the action of this ingredient
	/// </summary>
	/// <returns>The action of this ingredient</returns>
	public override string getAction() {
		// Returns the launcher's string with false as the first flag.
		return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
	}

	/// <summary>
	/// Returns whether this ingredient can be executed or not.
	/// Redundant flow just in case someone calls it without checking __canBeApplied() first.
	/// </summary>
	/// <returns>Whether this ingredient can be executed or not.</returns>
	protected override bool __canExecute() {
		// There is nothing that can stop this ingredient from being executed at this point
		return true;
	}
	//------------------------------------------------------------------//
	// SELF CHECK METHODS												//
	//------------------------------------------------------------------//
	public override bool canUse(CharacterActions _character) {
		// If the target is the avatar, no action may be performed
		if(!_character.IsAvatar) {
			// If targeting an enemy: we just need to check the target doesn't have a Debuff cast by him (so it wouldn't let this Rival cast spells). For an instance, it could have been charmed
			if(((Creature)_character).hasBlockBuff()) {
				// A non-avatar that is not a Creature throws at this cast.
				return false;
			}
		}
		// Avatars always pass.
		return true;	// No reason found for this ingredient not to be applied
	}
}
