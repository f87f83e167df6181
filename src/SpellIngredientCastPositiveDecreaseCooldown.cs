/*
 * Builds and runs an instant, non-groupable ingredient for the caster's own team named
 * decreaseCooldown, with six allowed target kinds including self. __configure parses the amount
 * and passes it through the skill-ups. __getReceivers forwards mAmount to the launcher's
 * prepareCastDecreaseCooldown as a whole number, then __executeIngredient and getAction call
 * castSpell on mAction.mTargets. canUse allows the spell only while some ally has a running
 * cooldown.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientCastPositiveDecreaseCooldown : ISpellIngredient
{
	//.....
	//	STATIC INTERFACE

	public static readonly string sName = "decreaseCooldown";
	
	//.....
	//	PROPERTIES
	
	public override ISpellIngredient.eTeam Team { get { return ISpellIngredient.eTeam.E_MINE; } }
	public override ISpellIngredient.eType Type { get { return ISpellIngredient.eType.E_DECREASE_COOLDOWN; } }
	public override ISpellIngredient.eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	
	public override string Name { get { return sName; } }
	public override ISpellIngredient.eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_POSITIVE; } }
	
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_DECREASE_CD"; } }
	
	private SpellIngredientCastPositiveDecreaseCooldown() {}
	
	private SpellIngredientCastPositiveDecreaseCooldown(ISpellIngredient.TIngredient _ingredient) {
		mTarget = _ingredient.TargetEnum;
	}
	
	/// <summary>
	/// Returns null for a wrong name or for a target outside all, all-minus-one, all-minus-self,
	/// one, random and self. Unlike the rival ingredients, self targets are valid.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
		if (_ingredient.Type != SpellIngredientCastPositiveDecreaseCooldown.sName) {
			return null;
		}
		
		if ( !ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
				ISpellIngredient.TIngredient.eTarget.E_ALL,
				ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE,
				ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_SELF,
				ISpellIngredient.TIngredient.eTarget.E_ONE,
				ISpellIngredient.TIngredient.eTarget.E_RANDOM,
				ISpellIngredient.TIngredient.eTarget.E_SELF) ) {
			return null;
		}
		
		return new SpellIngredientCastPositiveDecreaseCooldown(_ingredient);
	}
	
	/// <summary>
	/// Missing amount returns false and leaves mAmount unchanged. A present one is parsed, updated
	/// with the skill-ups, and then true is returned.
	/// </summary>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps) {
		string value = FileUtils.getParam(_params, "amount");
		if (value != string.Empty) {
			mAmount = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
			
			__updateAmount(_skillUps);
			return true;
		}
		return false;
	}
	
	public override ISpellIngredient clone() {
		SpellIngredientCastPositiveDecreaseCooldown ingredient = new SpellIngredientCastPositiveDecreaseCooldown();
		return __clone(ingredient);
	}
	
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		// The (int) cast truncates toward zero: 2.7 becomes 2 and -1.5 becomes -1, so any
		// fractional part from the config or skill-ups is dropped here.
		mAction.mLauncher.prepareCastDecreaseCooldown(mAction.mTargets, this, ref _receivers, (int)mAmount);
	}
	
	protected override void __executeIngredient() {
		mAction.mLauncher.castSpell(mAction.mTargets);
	}
	
	public override string getAction() {
		// Returns the string from castSpell with false on the current targets.
		return mAction.mLauncher.castSpell(mAction.mTargets, false);
	}
	
	protected override bool __canExecute() {
		return true;
	}
	
	/// <summary>
	/// Returns true while at least one ally has a cooldown running. With allies A (cooling) and B (not
	/// cooling), the count is 1 of 2, so the result is true. An empty ally list counts 0 of 0 and
	/// gives false.
	/// </summary>
	public override bool canUse(CharacterActions _character) {
		
		List<GameObject> targets = ISpellIngredient.getTargets(_character.IsEnemy, this.Team);

		// The loop counts every cooling ally rather than stopping at the first. Only whether the
		// total is above zero affects the result.
		int lCoolingDown = 0;
		foreach (GameObject target in targets) {

			if (target.GetComponent<Creature>().hasCooldown())
				++lCoolingDown;
		}

		return lCoolingDown > 0;
	}

}
