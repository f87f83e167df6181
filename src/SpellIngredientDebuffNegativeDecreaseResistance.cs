/*
 * Defines a turn-based negative buff aimed at the rival team that lowers resistance.
 * getValidIngredient filters entries by name and by four allowed target kinds before constructing
 * one. __configure reads the mandatory turns and the optional amount and percentage, applies
 * skill-up updates, rejects the all-zero case and negates the values. At cast time __getReceivers
 * asks the launcher for resistance receivers, while __executeIngredient and getAction share one
 * castSpell call with a different first flag. canUse checks only target immunity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpellIngredientDebuffNegativeDecreaseResistance : ISpellIngredient {
	/// <summary>
	/// Identifies the ingredient: compared with the entry's Type and returned by Name.
	/// </summary>
	public readonly static string sName = "decreaseResistance";
	
	/// <summary>
	/// Parameterless constructor used by clone before __clone fills in and returns the copy.
	/// </summary>
	private SpellIngredientDebuffNegativeDecreaseResistance() {
	}
	
	private SpellIngredientDebuffNegativeDecreaseResistance(ISpellIngredient.TIngredient _ingredient) {
		mTarget = _ingredient.TargetEnum;
	}
	
	public override eTeam Team {
		get {
			return eTeam.E_RIVAL;
		}
	}
	
	public override eType Type {
		get {
			return eType.E_DECREASE_RESISTANCE;
		}
	}
	
	public override eUpdateType UpdateType {
		get {
			return eUpdateType.E_TURNS;
		}
	}
	
	public override bool Groupable {
		get {
			return true;
		}
	}
	
	public override bool KeepOnlyLatest {
		get {
			return true;
		}
		
	}
	
	public override string Name {
		get {
			return sName;
		}
	}
	
	public override eFamily Family {
		get {
			return eFamily.E_BUFF_NEGATIVE;
		}
	}
	
	public override string TIDFeedbackText {
		get {
			return "TID_BATTLE_TEXT_DECREASE_RES"; 
		}
	}
	
	/// <summary>
	/// Returns null for a different type name or a target other than E_ONE, E_ALL, E_ALL_MINUS_ONE
	/// or E_RANDOM.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
		if (_ingredient.Type != sName)
			return null;
			
		if (!ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum, new ISpellIngredient.TIngredient.eTarget[]{	ISpellIngredient.TIngredient.eTarget.E_ONE,
																													ISpellIngredient.TIngredient.eTarget.E_ALL,
																													ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE,
																													ISpellIngredient.TIngredient.eTarget.E_RANDOM}))
		return null;
		
       	return new SpellIngredientDebuffNegativeDecreaseResistance(_ingredient);
	}
	
	/// <summary>
	/// Without turns nothing else is parsed and false is returned. Amount and percentage each get
	/// their skill-up update while still positive, then both are negated. For example, amount "8"
	/// and no percentage give mAmount -8 and pass because amount is non-zero.
	/// </summary>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps) {
		if (FileUtils.getParam(_params, "turns") != string.Empty) {
			mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
			__updateTurns(_skillUps);
		} else
			return false;
			
		if (FileUtils.getParam(_params, "amount") != string.Empty) {
			// The invariant culture keeps "1.5" parsing identically across locales.
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			__updateAmount(_skillUps);
		}
		
		if (FileUtils.getParam(_params, "percentage") != string.Empty) {
			mPercentage = float.Parse(FileUtils.getParam(_params, "percentage"), System.Globalization.CultureInfo.InvariantCulture);
			__updatePercentage(_skillUps);
		}
		
		// At least one of the two values must be non-zero after skill-ups.
		if (mAmount == 0 && mPercentage == 0)
			return false;
				
		// Both values are stored with a negative sign.
		mAmount *= -1.0f;
		mPercentage *= -1.0f;
		
		return true;
	}
	
	public override ISpellIngredient clone() {
		SpellIngredientDebuffNegativeDecreaseResistance instance = new SpellIngredientDebuffNegativeDecreaseResistance();
		
		return __clone(instance);
	}
	
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		// Passes whether the action's team is E_RIVAL together with this ingredient; the launcher
		// writes into _receivers.
		mAction.mLauncher.prepareCastResistance(mAction.mTargets, mAction.mTeam == eTeam.E_RIVAL, this, ref _receivers);
	}
	
	protected override void __executeIngredient() {
		// First castSpell flag true here and false in getAction, which returns the produced
		// string.
		mAction.mLauncher.castSpell(mAction.mTargets, true, true);
	}
	
	public override string getAction() {
		return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
	}
	
	protected override bool __canExecute() {
		return true;
	}
	
	/// <summary>
	/// The result is true if any target from getTargets has no immunity, and false for an empty
	/// list or when every target is immune; no block-buff check is made.
	/// </summary>
	public override bool canUse(CharacterActions _character) {
		List<GameObject> targets = ISpellIngredient.getTargets(_character.IsEnemy, this.Team);
	
		foreach(GameObject target in targets)
		{
			if (!target.GetComponent<Creature>().hasImmune())
				return true;
		}
		return false;
	}
}
