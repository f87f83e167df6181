/*
 * Builds and runs an instant, non-groupable rival-team ingredient named unfillBar. It reuses the
 * launcher's fill-bar path with a negative amount. getValidIngredient accepts all, all-minus-one,
 * one or random targets. __configure parses the amount, applies skill-ups, then flips its sign.
 * __getReceivers calls prepareCastFillBar with true, and __executeIngredient and getAction call
 * castSpell on mAction.mTargets.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientCastNegativeUnfillBar : ISpellIngredient
{
	//.....
	//	STATIC INTERFACE

	public static readonly string sName = "unfillBar";

	//.....
	//	PROPERTIES
	
	public override ISpellIngredient.eTeam Team { get { return ISpellIngredient.eTeam.E_RIVAL; } }
	public override ISpellIngredient.eType Type { get { return ISpellIngredient.eType.E_UNFILL_BAR; } }
	public override ISpellIngredient.eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	
	public override string Name { get { return sName; } }
	public override ISpellIngredient.eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_NEGATIVE; } }
	
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_UNFILLBAR"; } }
	
	private SpellIngredientCastNegativeUnfillBar() {}
	
	private SpellIngredientCastNegativeUnfillBar(ISpellIngredient.TIngredient _ingredient) {
		mTarget = _ingredient.TargetEnum;
	}
	
	/// <summary>
	/// Null for a name other than sName or for a target outside the four kinds listed. Avatar
	/// casters are not rejected here.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
		if (_ingredient.Type != SpellIngredientCastNegativeUnfillBar.sName) {
			return null;
		}
		
		if ( !ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
				ISpellIngredient.TIngredient.eTarget.E_ALL,
				ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE,
				ISpellIngredient.TIngredient.eTarget.E_ONE,
				ISpellIngredient.TIngredient.eTarget.E_RANDOM) ) {
			return null;
		}

		return new SpellIngredientCastNegativeUnfillBar(_ingredient);
	}
	
	/// <summary>
	/// Missing amount returns false with mAmount untouched. The sign flip comes after
	/// __updateAmount, so skill-ups act on the positive value first. For example, amount=20 that
	/// __updateAmount leaves at 20 is stored as -20.
	/// </summary>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps) {
		string value = FileUtils.getParam(_params, "amount");
		if (value != string.Empty) {
			mAmount = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
			
			__updateAmount(_skillUps);
			mAmount *= -1f; // FillBar do DAMAGE MEH! 
			return true;
		}
		return false;
	}
	
	public override ISpellIngredient clone() {
		SpellIngredientCastNegativeUnfillBar ingredient = new SpellIngredientCastNegativeUnfillBar();
		return __clone(ingredient);
	}
	
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		// Same launcher method that SpellIngredientCastPositiveFillBar uses with false. Here the
		// flag is true and mAmount is already negative.
		mAction.mLauncher.prepareCastFillBar(mAction.mTargets, true, this, ref _receivers);
	}
	
	protected override void __executeIngredient() {
		mAction.mLauncher.castSpell(mAction.mTargets);
	}
	
	public override string getAction() {
		return mAction.mLauncher.castSpell(mAction.mTargets, false);
	}
	
	protected override bool __canExecute() {
		// No condition.
		return true;
	}
	
	/// <summary>
	/// Always true, so nothing about rivals or the caster blocks this ingredient.
	/// </summary>
	public override bool canUse(CharacterActions _character) {
		// No condition.
		return true;
	}
}
