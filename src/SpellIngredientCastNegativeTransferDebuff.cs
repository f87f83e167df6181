/*
 * Builds and runs an instant, non-groupable rival-team ingredient named transferDebuff. It is
 * limited to non-avatar casters and to single targets (one or random). __configure demands an
 * amount, logging an error without one, and does not pass it through the skill-ups. At cast time
 * the launcher's prepareCastTransferDebuff builds receivers for mAction.mTargets, then castSpell
 * runs on them. Usability depends on the caster's own debuffs rather than on any rival's state.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientCastNegativeTransferDebuff : ISpellIngredient
{
	//.....
	//	STATIC INTERFACE

	public static readonly string sName = "transferDebuff";
	
	//.....
	//	PROPERTIES

	public override ISpellIngredient.eTeam Team { get { return ISpellIngredient.eTeam.E_RIVAL; } }
	public override ISpellIngredient.eType Type { get { return ISpellIngredient.eType.E_TRANSFER_DEBUFF; } }
	public override ISpellIngredient.eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	
	public override string Name { get { return sName; } }
	public override ISpellIngredient.eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_NEGATIVE; } }
	
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_TRANSFER_DEBUFF"; } }
	
	private SpellIngredientCastNegativeTransferDebuff() {}
	
	private SpellIngredientCastNegativeTransferDebuff(ISpellIngredient.TIngredient _ingredient) {
		mTarget = _ingredient.TargetEnum;
	}
	
	/// <summary>
	/// Returns null for a wrong name, for an avatar caster, or for a target other than E_ONE or
	/// E_RANDOM. All-target forms are rejected.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
		if (_ingredient.Type != SpellIngredientCastNegativeTransferDebuff.sName) {
			return null;
		}
		
		if (_asAvatar) {
			return null;
		}
		
		if ( !ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
				ISpellIngredient.TIngredient.eTarget.E_ONE,
				ISpellIngredient.TIngredient.eTarget.E_RANDOM) ) {
			return null;
		}
		
		return new SpellIngredientCastNegativeTransferDebuff(_ingredient);
	}
	
	/// <summary>
	/// Skill-ups are ignored, so the amount stays as parsed. A missing parameter logs and returns
	/// false, and no instance state is set.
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
		SpellIngredientCastNegativeTransferDebuff ingredient = new SpellIngredientCastNegativeTransferDebuff();
		return __clone(ingredient);
	}
	
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
		mAction.mLauncher.prepareCastTransferDebuff(mAction.mTargets, this, ref _receivers);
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
		// No condition.
		return true;
	}
	
	/// <summary>
	/// Checks the caster itself, not a target list, and needs a non-avatar caster holding debuffs.
	/// The &amp;&amp; stops before the cast to Creature whenever the caster is an avatar.
	/// </summary>
	public override bool canUse(CharacterActions _character) {
		// For now avatar can't receive debuff
		if (_character.IsAvatar == false && ((Creature)_character).hasDebuffs()) 
		{
			return true;	
		}
		
		return false;
	}
}
