/*
 * Defines a turn-based negative effect on the rival team whose only configured value is its
 * duration. getValidIngredient accepts matching entries with four allowed target kinds.
 * __configure reads turns. At cast time __getReceivers calls the launcher's prepareCastFreeze with
 * "ACTION_RECEIVE_FROST" and a true final flag, and castSpell serves both execution and getAction.
 * canUse checks only immunity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpellIngredientDebuffNegativeFrost : ISpellIngredient {
	/// <summary>
	/// Compared with the entry's Type in getValidIngredient and returned by Name.
	/// </summary>
	public readonly static string sName = "frost";
	
	/// <summary>
	/// Parameterless constructor for clone, which hands the instance to __clone.
	/// </summary>
	private SpellIngredientDebuffNegativeFrost() {
	}
	
	private SpellIngredientDebuffNegativeFrost(ISpellIngredient.TIngredient _ingredient) {
		mTarget = _ingredient.TargetEnum;
	}
	
	public override eTeam Team {
		get {
			return eTeam.E_RIVAL;
		}
	}
	
	public override eType Type {
		get {
			return eType.E_FROST;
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
			return "TID_BATTLE_TEXT_FREEZE"; 
		}
	}
	
	/// <summary>
	/// Null is returned for a foreign type name or a target outside E_ONE, E_ALL, E_ALL_MINUS_ONE
	/// and E_RANDOM.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
		if (_ingredient.Type != sName)
			return null;
			
		if (!ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum, new ISpellIngredient.TIngredient.eTarget[]{	ISpellIngredient.TIngredient.eTarget.E_ONE,
																													ISpellIngredient.TIngredient.eTarget.E_ALL,
																													ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE,
																													ISpellIngredient.TIngredient.eTarget.E_RANDOM}))
		return null;
		
       	return new SpellIngredientDebuffNegativeFrost(_ingredient);
	}
	
	/// <summary>
	/// Succeeds only when turns is present; the value is parsed, updated by skill-ups, and nothing
	/// else is read.
	/// </summary>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps) {
		if (FileUtils.getParam(_params, "turns") != string.Empty) {
			mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
			__updateTurns(_skillUps);
			return true;
		}
		return false;
	}
	
	public override ISpellIngredient clone() {
		SpellIngredientDebuffNegativeFrost instance = new SpellIngredientDebuffNegativeFrost();
		
		return __clone(instance);
	}
	
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		// Same launcher call as fear except for the action name and true as the last argument;
		// mIsAllTargets is passed through.
		mAction.mLauncher.prepareCastFreeze(mAction.mTargets, this, mAction.mIsAllTargets, "ACTION_RECEIVE_FROST", ref _receivers, true);
	}
	
	protected override void __executeIngredient() {
		// Runs castSpell with the first flag true; getAction passes false and returns the result.
		mAction.mLauncher.castSpell(mAction.mTargets, true, true);
	}
	
	public override string getAction() {
		return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
	}
	
	protected override bool __canExecute() {
		return true;
	}
	
	/// <summary>
	/// Returns true as soon as one target is not immune, and false otherwise, including when no
	/// targets are found.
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
