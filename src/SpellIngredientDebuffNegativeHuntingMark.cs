/*
 * Defines a turn-based mark placed on the rival team with a positive amount. getValidIngredient
 * accepts matching entries with one of four target kinds. __configure requires both amount and
 * turns and, unlike the decrease ingredients, neither negates them nor rejects zero. At cast time
 * __getReceivers uses the launcher's prepareCastMark, and castSpell backs execution and getAction.
 * canUse blocks non-avatar characters that have a block buff.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpellIngredientDebuffNegativeHuntingMark : ISpellIngredient {
	/// <summary>
	/// Key checked against the entry's Type and returned by Name.
	/// </summary>
	public readonly static string sName = "huntingMark";
	
	/// <summary>
	/// Used by clone, which passes this blank instance to __clone.
	/// </summary>
	private SpellIngredientDebuffNegativeHuntingMark() {
	}
	
	private SpellIngredientDebuffNegativeHuntingMark(ISpellIngredient.TIngredient _ingredient) {
		mTarget = _ingredient.TargetEnum;
	}
	
	public override eTeam Team {
		get {
			return eTeam.E_RIVAL;
		}
	}
	
	public override eType Type {
		get {
			return eType.E_HUNTING_MARK;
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
			return "TID_BATTLE_TEXT_HUNTING_MARK"; 
		}
	}
	
	/// <summary>
	/// Returns null unless the type matches and the target is E_ONE, E_ALL, E_ALL_MINUS_ONE or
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
		
       	return new SpellIngredientDebuffNegativeHuntingMark(_ingredient);
	}
	
	/// <summary>
	/// Both keys must be present, or nothing is assigned and false is returned. Both values are
	/// parsed before either skill-up update runs. The amount keeps its sign, so "30" stays 30, and
	/// an amount of 0 is still accepted.
	/// </summary>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps) {
		if (FileUtils.getParam(_params, "amount") != string.Empty && FileUtils.getParam(_params, "turns") != string.Empty) {
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
			__updateAmount(_skillUps);
			__updateTurns(_skillUps);
			
			return true;
		}
		return false;
	}
	
	public override ISpellIngredient clone() {
		SpellIngredientDebuffNegativeHuntingMark instance = new SpellIngredientDebuffNegativeHuntingMark();
		
		return __clone(instance);
	}
	
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		// Passes whether the action's team is E_RIVAL and this ingredient; the launcher fills
		// _receivers.
		mAction.mLauncher.prepareCastMark(mAction.mTargets, mAction.mTeam == eTeam.E_RIVAL, this, ref _receivers);
	}
	
	protected override void __executeIngredient() {
		// First castSpell flag true; getAction uses false and returns the string.
		mAction.mLauncher.castSpell(mAction.mTargets, true, true);
	}
	
	public override string getAction() {
		return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
	}
	
	protected override bool __canExecute() {
		return true;
	}
	
	/// <summary>
	/// A non-avatar character is cast to Creature and refused while it holds a block buff.
	/// Otherwise the result is true when at least one target lacks immunity.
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
