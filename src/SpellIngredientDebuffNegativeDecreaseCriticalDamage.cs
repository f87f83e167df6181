/*
 * Defines a turn-based negative buff aimed at the rival team that lowers critical damage.
 * getValidIngredient checks an entry's type name and target kind and creates the instance.
 * __configure then reads turns, amount and percentage from the parameter strings and stores amount
 * and percentage negated. At cast time __getReceivers has the action's launcher fill the receiver
 * map with critical-damage receivers, and __executeIngredient and getAction both go through the
 * launcher's castSpell. canUse reports beforehand whether the character may use the ingredient at
 * all.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpellIngredientDebuffNegativeDecreaseCriticalDamage : ISpellIngredient {
	/// <summary>
	/// Matched against the entry's Type string in getValidIngredient and returned by Name.
	/// </summary>
	public readonly static string sName = "decreaseCriticalDamage";
	
	/// <summary>
	/// Used only by clone; the blank instance is handed to __clone, whose result clone returns.
	/// </summary>
	private SpellIngredientDebuffNegativeDecreaseCriticalDamage() {
	}
	
	private SpellIngredientDebuffNegativeDecreaseCriticalDamage(ISpellIngredient.TIngredient _ingredient) {
		mTarget = _ingredient.TargetEnum;
	}
	
	public override eTeam Team {
		get {
			return eTeam.E_RIVAL;
		}
	}
	
	public override eType Type {
		get {
			return eType.E_DECREASE_CRITICAL_DAMAGE;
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
			return "TID_BATTLE_TEXT_DECREASE_CRITDMG"; 
		}
	}
	
	/// <summary>
	/// Returns null unless the entry's type equals sName and its target is one of E_ONE, E_ALL,
	/// E_ALL_MINUS_ONE or E_RANDOM.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
		if (_ingredient.Type != sName)
			return null;
			
		if (!ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum, new ISpellIngredient.TIngredient.eTarget[]{	ISpellIngredient.TIngredient.eTarget.E_ONE,
																													ISpellIngredient.TIngredient.eTarget.E_ALL,
																													ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE,
																													ISpellIngredient.TIngredient.eTarget.E_RANDOM}))
		return null;
		
       	return new SpellIngredientDebuffNegativeDecreaseCriticalDamage(_ingredient);
	}
	
	/// <summary>
	/// Turns are mandatory: without them false is returned before amount or percentage are read.
	/// Each value passes through its __update call before the zero test and the sign flip, so
	/// skill-ups act on the positive figure. For example, amount "15" with no skill-up change ends
	/// as mAmount -15.
	/// </summary>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps) {
		if (FileUtils.getParam(_params, "turns") != string.Empty) {
			mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
			__updateTurns(_skillUps);
		} else
			return false;
			
		if (FileUtils.getParam(_params, "amount") != string.Empty) {
			// The invariant culture makes a value such as "0.25" parse the same under any device
			// locale.
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			__updateAmount(_skillUps);
		}
		
		if (FileUtils.getParam(_params, "percentage") != string.Empty) {
			mPercentage = float.Parse(FileUtils.getParam(_params, "percentage"), System.Globalization.CultureInfo.InvariantCulture);
			__updatePercentage(_skillUps);
		}
		
		// An entry must leave at least one of amount or percentage non-zero after skill-ups.
		if (mAmount == 0 && mPercentage == 0)
			return false;
				
		// Both values are stored negative, so a configured percentage of 20 becomes -20.
		mAmount *= -1.0f;
		mPercentage *= -1.0f;
		
		return true;
	}
	
	public override ISpellIngredient clone() {
		SpellIngredientDebuffNegativeDecreaseCriticalDamage instance = new SpellIngredientDebuffNegativeDecreaseCriticalDamage();
		
		return __clone(instance);
	}
	
	/// <summary>
	/// The launcher is told whether the action's team is E_RIVAL and receives this ingredient, and
	/// it fills _receivers in place.
	/// </summary>
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		mAction.mLauncher.prepareCastCriticalDamage(mAction.mTargets, mAction.mTeam == eTeam.E_RIVAL, this, ref _receivers);
	}
	
	/// <summary>
	/// Same castSpell call as getAction except that the first flag is true; the returned string is
	/// ignored here.
	/// </summary>
	protected override void __executeIngredient() {
		mAction.mLauncher.castSpell(mAction.mTargets, true, true);
	}
	
	public override string getAction() {
		return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
	}
	
	protected override bool __canExecute() {
		return true;
	}
	
	/// <summary>
	/// A non-avatar character is cast to Creature and refused while it has a block buff. Otherwise
	/// the result is true as soon as one target lacks immunity, and false for an empty or
	/// all-immune target list.
	/// </summary>
	public override bool canUse(CharacterActions _character) {
		if (!_character.IsAvatar && ((Creature)_character).hasBlockBuff())
			return false;
		
		List<GameObject> targets = ISpellIngredient.getTargets(_character.IsEnemy, this.Team);
		
		foreach(GameObject target in targets)
		{
			if (!target.GetComponent<Creature>().hasImmune())
				return true;	
		}
		return false;
	}
}
