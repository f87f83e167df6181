/*
 * Builds and runs an instant, non-groupable rival-team ingredient named stealBar that never
 * applies to avatar casters. getValidIngredient checks name, avatar flag and target in that order.
 * __configure reads the amount. __getReceivers passes mAction.mTargets to the launcher's
 * prepareCastStealBar, and __executeIngredient and getAction call castSpell on the same targets.
 * canUse places no limit, so availability is settled only by the factory and configuration.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientCastNegativeStealBar : ISpellIngredient
{
	//.....
	//	STATIC INTERFACE

	public static readonly string sName = "stealBar";

	//.....
	//	PROPERTIES
	public override ISpellIngredient.eTeam Team { get { return ISpellIngredient.eTeam.E_RIVAL; } }
	public override ISpellIngredient.eType Type { get { return ISpellIngredient.eType.E_STEAL_BAR; } }
	public override ISpellIngredient.eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	
	public override string Name { get { return sName; } }
	public override ISpellIngredient.eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_NEGATIVE; } }
	
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_STEALBAR"; } }
	
	private SpellIngredientCastNegativeStealBar() {}
	
	private SpellIngredientCastNegativeStealBar(ISpellIngredient.TIngredient _ingredient) {
		mTarget = _ingredient.TargetEnum;
	}
	
	/// <summary>
	/// Three rejections, each returning null: wrong name, an avatar caster, or a target other than
	/// all, all-minus-one, one or random. An avatar is refused whatever its target.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
		if (_ingredient.Type != SpellIngredientCastNegativeStealBar.sName) {
			return null;
		}
		
		if (_asAvatar) {
			return null;
		}
		
		if ( !ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
				ISpellIngredient.TIngredient.eTarget.E_ALL,
				ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE,
				ISpellIngredient.TIngredient.eTarget.E_ONE,
				ISpellIngredient.TIngredient.eTarget.E_RANDOM) ) {
			return null;
		}
		
		return new SpellIngredientCastNegativeStealBar(_ingredient);
	}
	
	/// <summary>
	/// Returns false and leaves mAmount unchanged when amount is absent. Otherwise it parses the
	/// value, applies __updateAmount with the skill-ups and returns true.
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
		SpellIngredientCastNegativeStealBar ingredient = new SpellIngredientCastNegativeStealBar();
		return __clone(ingredient);
	}
	
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		mAction.mLauncher.prepareCastStealBar(mAction.mTargets, this, ref _receivers);
	}
	
	protected override void __executeIngredient() {
		mAction.mLauncher.castSpell(mAction.mTargets);
	}
	
	/// <summary>
	/// Returns the string from castSpell called with false on the current targets.
	/// </summary>
	public override string getAction() {
		return mAction.mLauncher.castSpell(mAction.mTargets, false);
	}
	
	protected override bool __canExecute() {
		// No condition.
		return true;
	}
	
	/// <summary>
	/// Always true, so the caster's state and the rival team's state never block this ingredient.
	/// </summary>
	public override bool canUse(CharacterActions _character) {
		// No condition.
		return true;
	}
}
