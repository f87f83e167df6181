using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System;
using System.Globalization;

/// <summary>
/// Accuracy buff for the caster's own side, set by a flat amount, a percentage, or both, for a
/// number of turns.
/// </summary>
public class SpellIngredientBuffPositiveIncreaseAccuracy : ISpellIngredient
{
	/// <summary>
	/// Exact key for matching TIngredient.Type.
	/// </summary>
	public static readonly string sName = "increaseAccuracy";

	// Private constructor
	private SpellIngredientBuffPositiveIncreaseAccuracy() {}
	/// <summary>
	/// Amount and percentage are left unset until __configure runs.
	/// </summary>
	private SpellIngredientBuffPositiveIncreaseAccuracy(TIngredient _ingredient) { mTarget = _ingredient.TargetEnum; }

	// ISpellIngredient methods
	public override eTeam Team							{	get { return eTeam.E_MINE;											}	}
	public override eType Type							{	get { return eType.E_INCREASE_ACCURACY;							}	}
	public override eUpdateType UpdateType				{	get { return eUpdateType.E_TURNS;									}	}
	public override bool Groupable						{	get { return true;													}	}
	public override bool KeepOnlyLatest					{	get { return true;													}	}
	public override string Name							{	get { return sName;													}	}
	public override eFamily Family						{	get { return eFamily.E_BUFF_POSITIVE;							}	}
	public override string TIDFeedbackText				{	get { return "TID_BATTLE_TEXT_INCREASE_ACC";	}	}

	/// <summary>
	/// Returns null silently for a wrong name or target.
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
		return new SpellIngredientBuffPositiveIncreaseAccuracy(_ingredient);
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
			// int.Parse throws on a non-integer "turns" value.
			mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
			// Process config params and skillUps
			__updateTurns(_skillUps);
		} else {
			// Without a duration, the strength parameters are not read.
			return false;
		}

		// Get all attack params. Percentage-based attack overwrites amount-based attack
		if(FileUtils.getParam(_params, "amount") != string.Empty) {
			// float.Parse uses the invariant culture, so the data's decimal separator is read the
			// same on every device.
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), CultureInfo.InvariantCulture);
			// Process config params and skillUps
			__updateAmount(_skillUps);
		}
		if(FileUtils.getParam(_params, "percentage") != string.Empty) {
			// Both values may be set. Which one wins is decided outside this method.
			mPercentage = float.Parse(FileUtils.getParam(_params, "percentage"), CultureInfo.InvariantCulture);
			// Process config params and skillUps
			__updatePercentage(_skillUps);
		}
		// If no params provided, error!
		if (mAmount == 0 && mPercentage == 0) {
			// Fails when both end at zero after skill-ups, for example amount "0" with no
			// percentage given.
			return false;
		}
		// Success requires turns and at least one non-zero strength.
		return true;
	}

	/// <summary>
	/// Returns a deep copy of this ingredient.
	/// </summary>
	/// <returns>A deep copy of this ingredient.</returns>
	public override ISpellIngredient clone() {
		// We don't want to clone anything more if this ingredient's client class has been instanciated using the private constructor
		SpellIngredientBuffPositiveIncreaseAccuracy ingredient = new SpellIngredientBuffPositiveIncreaseAccuracy();

		// Return the cloned ingredient with some properties cloned from this one
		return __clone(ingredient);
	}

	/// <summary>
	/// Prepares the _receivers dictionary by clusterizing all targets affected by this ingredient's effect.
	/// </summary>
	/// <param name="_receivers">Dictionary of receivers to be filled.</param>
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		// The second argument is true only when the action's team is E_RIVAL, so the launcher can
		// tell which side is buffed.
		mAction.mLauncher.prepareCastAccuracy(mAction.mTargets, mAction.mTeam == eTeam.E_RIVAL, this, ref _receivers);
	}

	/// <summary>
	/// Requests the target to play a defense spell animation.
	/// </summary>
	protected override void __executeIngredient() {
		// Same call as getAction except that the first flag is true.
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
				// Non-avatars are assumed to be Creatures; any other type throws here.
				return false;
			}
		}
		// Avatars always pass.
		return true;	// No reason found for this ingredient not to be applied
	}
}
