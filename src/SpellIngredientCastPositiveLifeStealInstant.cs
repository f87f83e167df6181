/*
 * Defines the instant life-steal ingredient, which is aimed at the rival side and limited to
 * non-avatar casters. getValidIngredient filters by name, caster and target, and __configure
 * requires an amount. The cast goes through the launcher: prepareCastLifeStealInstant fills the
 * receivers, then castSpell runs with true to execute or false to return the action text.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientCastPositiveLifeStealInstant : ISpellIngredient
{
	public static readonly string sName = "lifeStealInstant";

	private SpellIngredientCastPositiveLifeStealInstant()
	{
		
	}

	private SpellIngredientCastPositiveLifeStealInstant(ISpellIngredient.TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public override eTeam Team { get { return ISpellIngredient.eTeam.E_RIVAL; } }
	public override eType Type { get { return ISpellIngredient.eType.E_LIFE_STEAL_INSTANT; } }
	public override eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_POSITIVE; } }

	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient)
	{
		if (_ingredient.Type != sName) return null;
		// Avatar casters never get this ingredient.
		if (_asAvatar) return null;
		if (!ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
			TIngredient.eTarget.E_ONE,
			TIngredient.eTarget.E_ALL,
			TIngredient.eTarget.E_ALL_MINUS_ONE,
			TIngredient.eTarget.E_RANDOM)) return null;
		return new SpellIngredientCastPositiveLifeStealInstant(_ingredient);
	}

	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
		// Without an amount, configuration fails; the parsed value is then passed with the
		// skill-ups to __updateAmount.
		if (FileUtils.getParam(_params, "amount") != string.Empty)
		{
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			__updateAmount(_skillUps);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The class holds no fields of its own, so the new instance goes straight to __clone.
	/// </summary>
	public override ISpellIngredient clone()
	{
		SpellIngredientCastPositiveLifeStealInstant clon = new SpellIngredientCastPositiveLifeStealInstant();
		return __clone(clon);
	}

	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		mAction.mLauncher.prepareCastLifeStealInstant(mAction.mTargets, this, ref _receivers);
	}

	protected override void __executeIngredient()
	{
		mAction.mLauncher.castSpell(mAction.mTargets, true);
	}

	public override string getAction()
	{
		return mAction.mLauncher.castSpell(mAction.mTargets, false);
	}

	/// <summary>
	/// No extra precondition blocks execution.
	/// </summary>
	protected override bool __canExecute()
	{
		return true;
	}
    
	/// <summary>
	/// Always usable; unlike heal, it does not check the targets.
	/// </summary>
	public override bool canUse(CharacterActions _character)
	{
		return true;
	}
}
