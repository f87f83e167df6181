/*
 * Defines a turn-based negative buff aimed at the rival team that raises the chance of receiving
 * critical hits. getValidIngredient accepts matching entries with four target kinds. __configure
 * reads the mandatory turns and an optional amount, then negates amount and percentage like the
 * decrease ingredients. At cast time __getReceivers calls the launcher's
 * prepareChanceReceiveCritical, and castSpell serves both execution and getAction. canUse checks
 * only the caster's block buff, not target immunity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpellIngredientDebuffNegativeIncreaseChanceReceiveCritical : ISpellIngredient {
	/// <summary>
	/// Matched against the entry's Type and returned by Name.
	/// </summary>
	public readonly static string sName = "increaseChanceReceiveCritical";
	
	/// <summary>
	/// Parameterless constructor used by clone before __clone returns the copy.
	/// </summary>
	private SpellIngredientDebuffNegativeIncreaseChanceReceiveCritical() {
	}
	
	private SpellIngredientDebuffNegativeIncreaseChanceReceiveCritical(ISpellIngredient.TIngredient _ingredient) {
		mTarget = _ingredient.TargetEnum;
	}
	
	public override eTeam Team {
		get {
			return eTeam.E_RIVAL;
		}
	}
	
	public override eType Type {
		get {
			return eType.E_INCREASE_CHANCE_RECEIVE_CRITICAL;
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
			return "TID_BATTLE_TEXT_INCREASECHANCERECEIVECRIT"; 
		}
	}
	
	/// <summary>
	/// Null unless the type equals sName and the target is E_ONE, E_ALL, E_ALL_MINUS_ONE or
	/// E_RANDOM.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
		if (_ingredient.Type != sName)
			return null;
			
		if (!ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum, new ISpellIngredient.TIngredient.eTarget[]{	ISpellIngredient.TIngredient.eTarget.E_ONE,
																													ISpellIngredient.TIngredient.eTarget.E_ALL,
																													ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE,
																													ISpellIngredient.TIngredient.eTarget.E_RANDOM}))
		return null;
		
       	return new SpellIngredientDebuffNegativeIncreaseChanceReceiveCritical(_ingredient);
	}
	
	/// <summary>
	/// Missing turns returns false before amount is read. Only amount is taken from the parameters,
	/// updated by skill-ups while positive, then negated. For example, amount "5" ends as mAmount
	/// -5.
	/// </summary>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps) {
		if (FileUtils.getParam(_params, "turns") != string.Empty) {
			mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
			__updateTurns(_skillUps);
		} else
			return false;
			
		if (FileUtils.getParam(_params, "amount") != string.Empty) {
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			__updateAmount(_skillUps);
		}
		
		// mPercentage is not parsed in this method, so the test combines the parsed amount with
		// whatever mPercentage already holds.
		if (mAmount == 0 && mPercentage == 0)
			return false;
				
		mAmount *= -1.0f;
		mPercentage *= -1.0f;
		
		return true;
	}
	
	public override ISpellIngredient clone() {
		SpellIngredientDebuffNegativeIncreaseChanceReceiveCritical instance = new SpellIngredientDebuffNegativeIncreaseChanceReceiveCritical();
		
		return __clone(instance);
	}
	
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		// The launcher receives whether the action's team is E_RIVAL and this ingredient, and
		// fills _receivers.
		mAction.mLauncher.prepareChanceReceiveCritical(mAction.mTargets, mAction.mTeam == eTeam.E_RIVAL, this, ref _receivers);
	}
	
	protected override void __executeIngredient() {
		// Calls castSpell with the first flag true; getAction passes false and returns the string.
		mAction.mLauncher.castSpell(mAction.mTargets, true, true);
	}
	
	public override string getAction() {
		return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
	}
	
	protected override bool __canExecute() {
		return true;
	}
	
	/// <summary>
	/// Only a non-avatar with a block buff is refused; avatars and all other creatures get true
	/// without any target or immunity check.
	/// </summary>
	public override bool canUse(CharacterActions _character) {
		if (!_character.IsAvatar && ((Creature)_character).hasBlockBuff())
			return false;
		
		return true;
	}
}
