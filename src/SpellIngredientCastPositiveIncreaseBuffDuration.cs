/*
 * Builds the "increaseBuffDuration" ingredient, which acts on the caster's own team at once.
 * getValidIngredient returns null unless the type name is sName and the target kind is one of six.
 * Otherwise it returns a new instance that holds only that kind. __configure then stores "amount"
 * and runs __updateAmount with the skill-ups. __getReceivers hands this instance to the launcher's
 * prepareCastIncreaseBuffDuration. __executeIngredient calls castSpell with true, and getAction
 * calls it with false and returns the string.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extends the buffs already on allies by the configured amount.
/// </summary>
public class SpellIngredientCastPositiveIncreaseBuffDuration : ISpellIngredient
{
	public static readonly string sName = "increaseBuffDuration";

	/// <summary>
	/// Used only by clone; mTarget is not set on this path.
	/// </summary>
	private SpellIngredientCastPositiveIncreaseBuffDuration()
	{
		
	}

	private SpellIngredientCastPositiveIncreaseBuffDuration(ISpellIngredient.TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public override eTeam Team { get { return ISpellIngredient.eTeam.E_MINE; } }
	public override eType Type { get { return ISpellIngredient.eType.E_INCREASE_BUFF_DURATION; } }
	public override eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_POSITIVE; } }
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_INCREASE_BUFF_DURATION"; } }

	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient)
	{
		if (_ingredient.Type != sName) return null;
		if (!ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
			TIngredient.eTarget.E_ALL,
			TIngredient.eTarget.E_ALL_MINUS_ONE,
			TIngredient.eTarget.E_ALL_MINUS_SELF,
			TIngredient.eTarget.E_ONE,
			TIngredient.eTarget.E_RANDOM,
			TIngredient.eTarget.E_SELF)) return null;
		return new SpellIngredientCastPositiveIncreaseBuffDuration(_ingredient);
	}

	/// <summary>
	/// Configuration fails without "amount". There is no default duration.
	/// </summary>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
		if (FileUtils.getParam(_params, "amount") != string.Empty)
		{
			// InvariantCulture makes "1.5" read as 1.5 under any locale. A value that is not a
			// number throws instead of returning false.
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			// Runs after mAmount already holds the parsed value.
			__updateAmount(_skillUps);
			return true;
		}
		return false;
	}

	public override ISpellIngredient clone()
	{
		// The class declares no fields of its own, so nothing is copied before __clone gets the
		// fresh instance.
		SpellIngredientCastPositiveIncreaseBuffDuration clon = new SpellIngredientCastPositiveIncreaseBuffDuration();
		return __clone(clon);
	}

	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		mAction.mLauncher.prepareCastIncreaseBuffDuration(mAction.mTargets, this, ref _receivers);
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
	/// Worth using if any ally holds a buff. The empty string is passed to hasBuffs as given.
	/// </summary>
	public override bool canUse(CharacterActions _character)
	{
		List<GameObject> targets = ISpellIngredient.getTargets(_character.IsEnemy, Team);
		// Returns at the first ally holding a buff, so later allies are not checked.
		foreach (GameObject o in targets)
		{
			if (o.GetComponent<Creature>().hasBuffs(string.Empty))
			{
				return true;
			}
		}
		return false;
	}
}
