/*
 * Defines a turn-based negative buff aimed at the rival team that lowers defense.
 * getValidIngredient accepts entries named sName with one of four target kinds and creates the
 * instance. __configure requires turns and at least one non-zero amount or percentage, and stores
 * both negated after skill-up updates. At cast time __getReceivers has the launcher prepare
 * defense receivers, and execution and getAction both call castSpell with different first flags.
 * canUse only checks whether some target lacks immunity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpellIngredientDebuffNegativeDecreaseDefense : ISpellIngredient {
	/// <summary>
	/// Key compared with the entry's Type in getValidIngredient and exposed through Name.
	/// </summary>
	public readonly static string sName = "decreaseDefense";
	
	/// <summary>
	/// Parameterless constructor for clone, which passes the new object to __clone.
	/// </summary>
	private SpellIngredientDebuffNegativeDecreaseDefense() {
	}
	
	private SpellIngredientDebuffNegativeDecreaseDefense(ISpellIngredient.TIngredient _ingredient) {
		mTarget = _ingredient.TargetEnum;
	}
	
	public override eTeam Team {
		get {
			return eTeam.E_RIVAL;
		}
	}
	
	public override eType Type {
		get {
			return eType.E_DECREASE_DEFENSE;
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
			return "TID_BATTLE_TEXT_DECREASE_DEF"; 
		}
	}
	
	/// <summary>
	/// Yields null for any other type name or for a target outside E_ONE, E_ALL, E_ALL_MINUS_ONE
	/// and E_RANDOM; otherwise the new instance keeps the entry's target.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
		if (_ingredient.Type != sName)
			return null;
			
		if (!ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum, new ISpellIngredient.TIngredient.eTarget[]{	ISpellIngredient.TIngredient.eTarget.E_ONE,
																													ISpellIngredient.TIngredient.eTarget.E_ALL,
																													ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE,
																													ISpellIngredient.TIngredient.eTarget.E_RANDOM}))
		return null;
		
       	return new SpellIngredientDebuffNegativeDecreaseDefense(_ingredient);
	}
	
	/// <summary>
	/// A missing turns value fails at once. Amount and percentage are optional and parsed
	/// independently, each followed by its skill-up update. The zero test and the negation come
	/// afterwards, so a percentage of "10" is stored as -10.
	/// </summary>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps) {
		if (FileUtils.getParam(_params, "turns") != string.Empty) {
			mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
			__updateTurns(_skillUps);
		} else
			return false;
			
		if (FileUtils.getParam(_params, "amount") != string.Empty) {
			// Parsed with the invariant culture so decimal points read the same under any locale.
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			__updateAmount(_skillUps);
		}
		
		if (FileUtils.getParam(_params, "percentage") != string.Empty) {
			mPercentage = float.Parse(FileUtils.getParam(_params, "percentage"), System.Globalization.CultureInfo.InvariantCulture);
			__updatePercentage(_skillUps);
		}
		
		// Fails when neither value ended up non-zero.
		if (mAmount == 0 && mPercentage == 0)
			return false;
				
		// Negation turns the configured decrease into a negative stat change.
		mAmount *= -1.0f;
		mPercentage *= -1.0f;
		
		return true;
	}
	
	public override ISpellIngredient clone() {
		SpellIngredientDebuffNegativeDecreaseDefense instance = new SpellIngredientDebuffNegativeDecreaseDefense();
		
		return __clone(instance);
	}
	
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		// The bool passed is whether the action's team equals E_RIVAL; _receivers is filled by the
		// launcher.
		mAction.mLauncher.prepareCastDefense(mAction.mTargets, mAction.mTeam == eTeam.E_RIVAL, this, ref _receivers);
	}
	
	protected override void __executeIngredient() {
		// Uses the first castSpell flag as true, whereas getAction passes false and returns the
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
	/// There is no block-buff check here, unlike some sibling ingredients. The result is true on
	/// the first target without immunity, and false when getTargets returns none or all are immune.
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
