/*
 * Builds and runs an instant, non-groupable rival-team ingredient named stealBuff. It accepts only
 * non-avatar casters and only the E_ALL target. Unlike most of its siblings, __configure treats a
 * missing amount as an error and does not pass the amount through the skill-ups. Cast flow goes
 * through the launcher's prepareCastStealBuff for receivers, then castSpell on mAction.mTargets.
 * canUse also requires a non-avatar caster and a buffed rival.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientCastNegativeStealBuff : ISpellIngredient
{
	//.....
	//	STATIC INTERFACE

	public static readonly string sName = "stealBuff";
	
	//.....
	//	PROPERTIES

	public override ISpellIngredient.eTeam Team { get { return ISpellIngredient.eTeam.E_RIVAL; } }
	public override ISpellIngredient.eType Type { get { return ISpellIngredient.eType.E_STEAL_BUFF; } }
	public override ISpellIngredient.eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	
	public override string Name { get { return sName; } }
	public override ISpellIngredient.eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_NEGATIVE; } }
	
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_STEAL_BUFF"; } }
	
	private SpellIngredientCastNegativeStealBuff() {}
	
	private SpellIngredientCastNegativeStealBuff(ISpellIngredient.TIngredient _ingredient) {
		mTarget = _ingredient.TargetEnum;
	}
	
	/// <summary>
	/// Null for a wrong name, for any avatar caster, and for every target except E_ALL. One, random
	/// and all-minus-one targets are refused here.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
		if (_ingredient.Type != SpellIngredientCastNegativeStealBuff.sName) {
			return null;
		}
		
		if (_asAvatar) {
			return null;
		}
		
		if ( !ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
				ISpellIngredient.TIngredient.eTarget.E_ALL) ) {
			return null;
		}
		
		return new SpellIngredientCastNegativeStealBuff(_ingredient);
	}
	
	/// <summary>
	/// _skillUps is not read, so the configured amount is exactly the parsed number. A missing
	/// amount logs an error and returns false.
	/// </summary>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps) {
		string value = FileUtils.getParam(_params, "amount");
		if (value != string.Empty) {
			mAmount = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
		} else {
			Debug.LogError("StealBuff with no Amount!");
			return false;
		}

		return true;
	}
	
	public override ISpellIngredient clone() {
		SpellIngredientCastNegativeStealBuff ingredient = new SpellIngredientCastNegativeStealBuff();
		return __clone(ingredient);
	}
	
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		mAction.mLauncher.prepareCastStealBuff(mAction.mTargets, this, ref _receivers);
	}
	
	protected override void __executeIngredient() {
		mAction.mLauncher.castSpell(mAction.mTargets);
	}
	
	/// <summary>
	/// Returns the launcher's string from castSpell with false on the current targets.
	/// </summary>
	public override string getAction() {
		return mAction.mLauncher.castSpell(mAction.mTargets, false);
	}
	
	protected override bool __canExecute() {
		// No condition.
		return true;
	}
	
	/// <summary>
	/// Usable by a non-avatar caster while some rival carries a buff to steal.
	/// </summary>
	public override bool canUse(CharacterActions _character) {
		// For now avatar can't receive buff
		if (_character.IsAvatar == false) 
		{
			// Team is E_RIVAL, so the scan covers the caster's opponents and stops at the first
			// one holding a buff.
			foreach (GameObject target in ISpellIngredient.getTargets(_character.IsEnemy, this.Team)) {
				if (target.GetComponent<Creature>().hasBuffs()) {
					return true;
				}
			}
		}
		
		// Reached for avatar casters, for an empty rival list, and when no rival has a buff.
		return false;
	}
}
