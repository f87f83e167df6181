using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System;

/// <summary>
/// Immunity buff limited to the ingredients named in the "ingredients" parameter, lasting a number
/// of turns.
/// </summary>
public class SpellIngredientBuffPositiveImmuneToX : ISpellIngredient
{
	/// <summary>
	/// Exact key for matching TIngredient.Type.
	/// </summary>
	public static readonly string sName = "immuneToX";

	// Private constructor
	private SpellIngredientBuffPositiveImmuneToX() {}
	/// <summary>
	/// Only the target is stored; turns and the ingredient list come from __configure.
	/// </summary>
	private SpellIngredientBuffPositiveImmuneToX(TIngredient _ingredient) { mTarget = _ingredient.TargetEnum; }

	// ISpellIngredient methods
	public override eTeam Team							{	get { return eTeam.E_MINE;								}	}
	public override eType Type							{	get { return eType.E_IMMUNE_TO_X;						}	}
	public override eUpdateType UpdateType				{	get { return eUpdateType.E_TURNS;						}	}
	public override bool Groupable						{	get { return true;										}	}
	public override bool KeepOnlyLatest					{	get { return true;										}	}
	public override string Name							{	get { return sName;										}	}
	public override eFamily Family						{	get { return eFamily.E_BUFF_POSITIVE;				}	}
	/// <summary>
	/// This shares its feedback text key with the critical chance buff.
	/// </summary>
	public override string TIDFeedbackText				{	get { return "TID_BATTLE_TEXT_INCREASE_CRITCHANCE";	}	}

	/// <summary>
	/// Same target list as the other buffs; a mismatch returns null without logging.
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
		return new SpellIngredientBuffPositiveImmuneToX(_ingredient);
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
		if(FileUtils.getParam(_params, "turns") != string.Empty && FileUtils.getParam(_params, "ingredients") != string.Empty) {
			// Both parameters were checked as non-empty above, but int.Parse still throws on a
			// non-integer value.
			mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
			// Stored as the raw parameter string; it is not split or checked here.
			mIngredients = FileUtils.getParam(_params, "ingredients");

			// Process config params and skillUps
			__updateTurns(_skillUps);
			// Only turns get skill-up processing; the ingredient list is used as read.
			return true;			
		}
		// Fails if either "turns" or "ingredients" is missing.
		return false;
	}

	/// <summary>
	/// Returns a deep copy of this ingredient.
	/// </summary>
	/// <returns>A deep copy of this ingredient.</returns>
	public override ISpellIngredient clone() {
		// We don't want to clone anything more if this ingredient's client class has been instanciated using the private constructor
		SpellIngredientBuffPositiveImmuneToX ingredient = new SpellIngredientBuffPositiveImmuneToX();

		// Return the cloned ingredient with some properties cloned from this one
		return __clone(ingredient);
	}

	/// <summary>
	/// Prepares the _receivers dictionary by clusterizing all targets affected by this ingredient's effect.
	/// </summary>
	/// <param name="_receivers">Dictionary of receivers to be filled.</param>
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		// The launcher gets this instance, so it can read the stored ingredient list.
		mAction.mLauncher.prepareCastImmuneToX(mAction.mTargets, this, ref _receivers);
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
