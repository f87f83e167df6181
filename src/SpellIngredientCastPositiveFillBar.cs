/*
 * Builds and runs an instant, non-groupable ingredient for the caster's own team named fillBar,
 * with six allowed targets including self. __configure parses the amount and applies skill-ups
 * without changing its sign. __getReceivers calls the launcher's prepareCastFillBar with false,
 * the same method SpellIngredientCastNegativeUnfillBar calls with true and a negated amount.
 * __executeIngredient and getAction then run castSpell on mAction.mTargets. canUse places no
 * limit.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientCastPositiveFillBar : ISpellIngredient
{
	//.....
	//	STATIC INTERFACE

	public static readonly string sName = "fillBar";
	
	//.....
	//	PROPERTIES
	
	public override ISpellIngredient.eTeam Team { get { return ISpellIngredient.eTeam.E_MINE; } }
	public override ISpellIngredient.eType Type { get { return ISpellIngredient.eType.E_FILL_BAR; } }
	public override ISpellIngredient.eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	
	public override string Name { get { return sName; } }
	public override ISpellIngredient.eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_POSITIVE; } }
	
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_FILLBAR"; } }
	
	private SpellIngredientCastPositiveFillBar() {}
	
	private SpellIngredientCastPositiveFillBar(ISpellIngredient.TIngredient _ingredient) {
		mTarget = _ingredient.TargetEnum;
	}
	
	/// <summary>
	/// Returns null for a wrong name or for a target outside all, all-minus-one, all-minus-self,
	/// one, random and self. Avatar casters are not refused.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
		if (_ingredient.Type != SpellIngredientCastPositiveFillBar.sName) {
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
		
		return new SpellIngredientCastPositiveFillBar(_ingredient);
	}
	
	/// <summary>
	/// Returns false when amount is missing. Otherwise the parsed value goes through __updateAmount
	/// with the skill-ups and stays positive, then true is returned.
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
		SpellIngredientCastPositiveFillBar ingredient = new SpellIngredientCastPositiveFillBar();
		return __clone(ingredient);
	}
	
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		// False here pairs with the positive mAmount. The unfill-bar ingredient passes true with a
		// negated amount to this same method.
		mAction.mLauncher.prepareCastFillBar(mAction.mTargets, false, this, ref _receivers);
	}
	
	protected override void __executeIngredient() {
		mAction.mLauncher.castSpell(mAction.mTargets);
	}
	
	/// <summary>
	/// Returns the string from castSpell with false on the current targets.
	/// </summary>
	public override string getAction() {
		return mAction.mLauncher.castSpell(mAction.mTargets, false);
	}
	
	protected override bool __canExecute() {
		return true;
	}
	
	/// <summary>
	/// Always true, so availability rests only on the factory check and configuration.
	/// </summary>
	public override bool canUse(CharacterActions _character) {
		return true;
	}
}
