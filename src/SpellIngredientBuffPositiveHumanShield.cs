using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System;

/// <summary>
/// Shield buff for the caster's own side. Unlike the other buffs, it can never target only the
/// caster.
/// </summary>
public class SpellIngredientBuffPositiveHumanShield : ISpellIngredient
{
	/// <summary>
	/// Matched exactly against TIngredient.Type; changing it breaks existing data lookups.
	/// </summary>
	public static readonly string sName = "humanShield";

	// Private constructor
	private SpellIngredientBuffPositiveHumanShield() {}
	/// <summary>
	/// Only the target is stored here; the duration comes from __configure.
	/// </summary>
	private SpellIngredientBuffPositiveHumanShield(TIngredient _ingredient) { mTarget = _ingredient.TargetEnum; }

	// ISpellIngredient methods
	public override eTeam				Team			{	get { return eTeam.E_MINE;				}	}
	public override eType				Type			{	get { return eType.E_HUMAN_SHIELD;		}	}
	public override eUpdateType			UpdateType		{	get { return eUpdateType.E_TURNS;			}	}
	public override bool				Groupable		{	get { return true;							}	}
	public override bool				KeepOnlyLatest	{	get { return true;							}	}
	public override string				Name			{	get { return sName;							}	}
	public override eFamily				Family			{	get { return eFamily.E_BUFF_POSITIVE;		}	}
	public override string				TIDFeedbackText	{	get { return "TID_BATTLE_TEXT_HUMANSHIELD";	}	}

	/// <summary>
	/// Accepts only targets that leave out the caster, and logs an error on any other target before
	/// returning null.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, TIngredient _ingredient) {
		// Not valid if not a valid ingredient (trivial)
		if(_ingredient.Type != sName) { return null; }

		// Not valid if not a valid target
		if(!__checkTargetsOr(_ingredient.TargetEnum
			,new TIngredient.eTarget[] {
				TIngredient.eTarget.E_ONE_MINUS_SELF
				,TIngredient.eTarget.E_ALL_MINUS_SELF
			}
		)) {
			// This is the only ingredient here that logs a rejected target, so bad data shows up
			// in the console.
			Debug.LogError("Ingredient with name " + sName + " has a non-valid target: " + _ingredient.TargetEnum);
			return null;
		}

		// If all checks are passed instanciate and return ingredient
		return new SpellIngredientBuffPositiveHumanShield(_ingredient);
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
			// int.Parse throws on a non-numeric "turns" value; only an empty value is checked
			// first.
			mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
			// Process config params and skillUps
			__updateTurns(_skillUps);
			// Skill-ups are applied after the base turns have been parsed.
			return true;			
		}
		// Configuration fails without a "turns" parameter.
		return false;
	}

	/// <summary>
	/// Returns a deep copy of this ingredient.
	/// </summary>
	/// <returns>A deep copy of this ingredient.</returns>
	public override ISpellIngredient clone() {
		// We don't want to clone anything more if this ingredient's client class has been instanciated using the private constructor
		SpellIngredientBuffPositiveHumanShield ingredient = new SpellIngredientBuffPositiveHumanShield();

		// Return the cloned ingredient with some properties cloned from this one
		return __clone(ingredient);
	}

	/// <summary>
	/// Prepares the _receivers dictionary by clusterizing all targets affected by this ingredient's effect.
	/// </summary>
	/// <param name="_receivers">Dictionary of receivers to be filled.</param>
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		// Fills _receivers by reference through the launcher's human-shield preparation.
		mAction.mLauncher.prepareCastHumanShield(mAction.mTargets, this, ref _receivers);
	}

	/// <summary>
	/// Requests the target to play a defense spell animation.
	/// </summary>
	protected override void __executeIngredient() {
		// Same call as getAction except for the first flag, which is true here.
		mAction.mLauncher.castSpell(mAction.mTargets, true, true);
	}

	/// <summary>
	/// Returns the action of this ingredient
	/// </summary>
	/// <returns>The action of this ingredient</returns>
	public override string getAction() {
		// Returns the launcher's string for the same targets, with false as the first flag.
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
				// Non-avatars are cast to Creature; a type that is not a Creature would throw
				// here.
				return false;
			}
		}
		// Avatars always pass this check.
		return true;	// No reason found for this ingredient not to be applied
	}
}
