/*
 * Defines the matchHP ingredient for the caster's own side. Only the E_ALL target is accepted, and
 * __configure needs an amount. Receivers and the cast are handed to the launcher through
 * prepareCastMatchHP and castSpell, with true executing the cast and false returning the action
 * text.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientCastPositiveMatchHP : ISpellIngredient
{
	public static readonly string sName = "matchHP";

	private SpellIngredientCastPositiveMatchHP()
	{
		
	}

	private SpellIngredientCastPositiveMatchHP(ISpellIngredient.TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public override eTeam Team { get { return ISpellIngredient.eTeam.E_MINE; } }
	public override eType Type { get { return ISpellIngredient.eType.E_MATCH_HP; } }
	public override eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_POSITIVE; } }

	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient)
	{
		if (_ingredient.Type != sName) return null;
		// E_ALL is the only target accepted; any other target returns null.
		if (!ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
			TIngredient.eTarget.E_ALL)) return null;
		return new SpellIngredientCastPositiveMatchHP(_ingredient);
	}

	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
		// The amount is required. It is parsed with the invariant culture, so a decimal point is
		// expected whatever the locale.
		if (FileUtils.getParam(_params, "amount") != string.Empty)
		{
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			__updateAmount(_skillUps);
			return true;
		}
		return false;
	}

	public override ISpellIngredient clone()
	{
		SpellIngredientCastPositiveMatchHP clon = new SpellIngredientCastPositiveMatchHP();
		return __clone(clon);
	}

	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		mAction.mLauncher.prepareCastMatchHP(mAction.mTargets, this, ref _receivers);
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
	/// Always usable, whatever the state of the targets.
	/// </summary>
	public override bool canUse(CharacterActions _character)
	{
		return true;
	}
}
