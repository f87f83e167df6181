/*
 * Defines a turn-based negative effect on the rival team that only carries a duration.
 * getValidIngredient screens entries by name and four target kinds. __configure reads turns alone.
 * At cast time __getReceivers routes through the launcher's prepareCastFreeze with the
 * "ACTION_RECEIVE_FEAR" action name and a false final flag, and castSpell drives both execution
 * and getAction. canUse checks target immunity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpellIngredientDebuffNegativeFear : ISpellIngredient {
	/// <summary>
	/// Matched against the entry's Type and returned by Name.
	/// </summary>
	public readonly static string sName = "fear";
	
	/// <summary>
	/// Parameterless constructor used by clone before the instance is passed to __clone.
	/// </summary>
	private SpellIngredientDebuffNegativeFear() {
	}
	
	private SpellIngredientDebuffNegativeFear(ISpellIngredient.TIngredient _ingredient) {
		mTarget = _ingredient.TargetEnum;
	}
	
	public override eTeam Team {
		get {
			return eTeam.E_RIVAL;
		}
	}
	
	public override eType Type {
		get {
			return eType.E_FEAR;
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
			return "TID_BATTLE_TEXT_FEAR"; 
		}
	}
	
	/// <summary>
	/// Returns null unless the type equals sName and the target is E_ONE, E_ALL, E_ALL_MINUS_ONE or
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
		
       	return new SpellIngredientDebuffNegativeFear(_ingredient);
	}
	
	/// <summary>
	/// Only turns is read; amount and percentage are never parsed here. Success depends solely on
	/// turns being present, after its skill-up update.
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
		SpellIngredientDebuffNegativeFear instance = new SpellIngredientDebuffNegativeFear();
		
		return __clone(instance);
	}
	
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		// Shares prepareCastFreeze with frost but passes its own action name and false as the last
		// argument; mIsAllTargets is forwarded as well.
		mAction.mLauncher.prepareCastFreeze(mAction.mTargets, this, mAction.mIsAllTargets, "ACTION_RECEIVE_FEAR", ref _receivers, false);
	}
	
	protected override void __executeIngredient() {
		// First castSpell flag true; getAction calls it with false and returns the string.
		mAction.mLauncher.castSpell(mAction.mTargets, true, true);
	}
	
	public override string getAction() {
		return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
	}
	
	protected override bool __canExecute() {
		return true;
	}
	
	/// <summary>
	/// The result is true if any target from getTargets lacks immunity, and false for none or all
	/// immune.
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
