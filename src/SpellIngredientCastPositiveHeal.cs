/*
 * Builds and runs the heal ingredient of a spell. getValidIngredient accepts a parsed ingredient
 * by name and target, __configure reads a flat amount, a percentage of a base stat, or both, and
 * UpdateValues folds that percentage into mAmount using the launcher's or the target's stat. The
 * cast itself is handed to the launcher: __getReceivers asks it to prepare heal receivers, then
 * __executeIngredient and getAction call castSpell with true and false. canUse lets the heal be
 * chosen only while some creature on the caster's own side is missing life.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientCastPositiveHeal : ISpellIngredient
{
	public static readonly string sName = "heal";

	/// <summary>
	/// Base stat that the percentage is read from; it is set only when a percentage is configured.
	/// </summary>
	private ISpellIngredient.TStatModifier.eBaseStat mStatPercentage;
	/// <summary>
	/// True reads the stat from the launcher, false reads it from the target.
	/// </summary>
	private bool mMyStat;

	/// <summary>
	/// Used by clone, which copies this class's own two fields before handing the instance to
	/// __clone.
	/// </summary>
	private SpellIngredientCastPositiveHeal()
	{
		
	}

	private SpellIngredientCastPositiveHeal(ISpellIngredient.TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public override eTeam Team { get { return ISpellIngredient.eTeam.E_MINE; } }
	public override eType Type { get { return ISpellIngredient.eType.E_HEAL; } }
	public override eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_POSITIVE; } }
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_HEAL"; } }

	/// <summary>
	/// Returns null unless the type is sName and the target is one of the six listed below;
	/// _asAvatar is not consulted.
	/// </summary>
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
		return new SpellIngredientCastPositiveHeal(_ingredient);
	}

	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
		if (FileUtils.getParam(_params, "amount") != string.Empty)
		{
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			__updateAmount(_skillUps);
		}
		

		if (FileUtils.getParam(_params, "percentage") != string.Empty)
		{
			mPercentage = float.Parse(FileUtils.getParam(_params, "percentage"), System.Globalization.CultureInfo.InvariantCulture);

			// baseStat must say whose stat to read, with "self" or "target". That token is removed
			// and the rest is parsed, so "selfX" sets mMyStat and parses "X". "self" is checked
			// first, so a value containing both counts as self.
			if (FileUtils.getParam(_params, "baseStat") != string.Empty)
			{
				string stat = FileUtils.getParam(_params, "baseStat");
				if (stat.IndexOf("self") >= 0)
				{
					stat = stat.Replace("self", string.Empty);
					mMyStat = true;
				}
				else if (stat.IndexOf("target") >= 0)
				{
					stat = stat.Replace("target", string.Empty);
					mMyStat = false;
				}
				else
				{
					return false;
				}

				if (!TStatModifier.TryParseBaseStat(stat, out mStatPercentage))
				{
					Debug.LogError("Ingredient Heal unknown stat: " + stat);
					return false;
				}
			}
			else
			{
				Debug.LogError("Ingredient Heal has percentage but not baseStat defined");
				return false;
			}
			__updateAmount(_skillUps);
		}

		// Succeeds only if the amount or the percentage ends up nonzero, for example an amount of
		// "0" with no percentage fails.
		if (mAmount == 0 && mPercentage == 0) return false;

		return true;
	}

	public override ISpellIngredient clone()
	{
		// Only this class's fields are copied here; the inherited state is left to __clone.
		SpellIngredientCastPositiveHeal clon = new SpellIngredientCastPositiveHeal();
		clon.mMyStat = mMyStat;
		clon.mStatPercentage = mStatPercentage;
		return __clone(clon);
	}

	/// <summary>
	/// Adds stat × Percentage onto mAmount, so each call accumulates: a stat of 200 with a
	/// Percentage of 0.1 raises mAmount by 20. When the stat is the launcher's own and the launcher
	/// is the avatar, nothing is added.
	/// </summary>
	public void UpdateValues(CharacterActions _launcher, Creature _target)
	{
		if (mMyStat)
		{
			if (!_launcher.IsAvatar)
			{
				mAmount += ((Creature)(_launcher)).getStat(mStatPercentage) * Percentage;
			}
		}
		else
		{
			mAmount += _target.getStat(mStatPercentage) * Percentage;
		}
	}

	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		mAction.mLauncher.prepareCastHeal(mAction.mTargets, this, ref _receivers);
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
	/// True while any creature on the side given by Team, relative to the caster, has Life below
	/// TotalLife. Returns false when there are no such creatures.
	/// </summary>
	public override bool canUse(CharacterActions _character)
	{
		List<GameObject> targets = ISpellIngredient.getTargets(_character.IsEnemy, Team);
		foreach (GameObject o in targets)
		{
			if (o.GetComponent<Creature>().Life < o.GetComponent<Creature>().TotalLife)
			{
				return true;
			}
		}
		return false;
	}
}
