/*
 * Builds the "sacrifice" ingredient for the caster's own team. getValidIngredient returns null on
 * a different type name, on an avatar caster, or on any target kind but SELF. Otherwise it returns
 * a new instance holding that kind. __configure stores the parsed "amount" and runs __updateAmount
 * with the skill-ups. __getReceivers passes this instance to prepareCastSacrifice. castSpell runs
 * with true from __executeIngredient and with false from getAction, whose string is returned.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sacrifice, cast by a unit on itself for its own team.
/// </summary>
public class SpellIngredientCastPositiveSacrifice : ISpellIngredient
{
	public static readonly string sName = "sacrifice";

	private SpellIngredientCastPositiveSacrifice()
	{
		
	}

	private SpellIngredientCastPositiveSacrifice(ISpellIngredient.TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public override eTeam Team { get { return ISpellIngredient.eTeam.E_MINE; } }
	public override eType Type { get { return ISpellIngredient.eType.E_SACRIFICE; } }
	public override eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_POSITIVE; } }
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_SACRIFICE"; } }

	/// <summary>
	/// Rejected when cast as an avatar. SELF is the only target accepted.
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient)
	{
		if (_ingredient.Type != sName) return null;
		// Checked after the name, so a "sacrifice" entry cast as an avatar returns null whatever
		// its target.
		if (_asAvatar) return null;
		if (!ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
			TIngredient.eTarget.E_SELF)) return null;
		return new SpellIngredientCastPositiveSacrifice(_ingredient);
	}

	/// <summary>
	/// Configuration fails without "amount".
	/// </summary>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
		if (FileUtils.getParam(_params, "amount") != string.Empty)
		{
			// Only emptiness is checked, so an amount of "0" still configures as true with mAmount
			// 0. A non-numeric value throws.
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			__updateAmount(_skillUps);
			return true;
		}
		return false;
	}

	public override ISpellIngredient clone()
	{
		SpellIngredientCastPositiveSacrifice clon = new SpellIngredientCastPositiveSacrifice();
		// No fields of its own to copy before __clone.
		return __clone(clon);
	}

	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		mAction.mLauncher.prepareCastSacrifice(mAction.mTargets, this, ref _receivers);
	}

	protected override void __executeIngredient()
	{
		mAction.mLauncher.castSpell(mAction.mTargets, true);
	}

	public override string getAction()
	{
		return mAction.mLauncher.castSpell(mAction.mTargets, false);
	}

	protected override bool __canExecute()
	{
		return true;
	}
	/// <summary>
	/// Always usable. The caster's own life is not checked before sacrificing.
	/// </summary>
	public override bool canUse(CharacterActions _character)
	{
		return true;
	}
}
