/*
 * Defines the revive ingredient for the caster's own side. getValidIngredient logs and rejects any
 * target outside the four group or single targets, and __configure requires an amount. The
 * launcher prepares receivers with prepareCastRevive before castSpell runs. canUse allows the
 * spell only while some ally is dead and can be revived.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientCastPositiveRevive : ISpellIngredient
{
	public static readonly string sName = "revive";

	private SpellIngredientCastPositiveRevive()
	{
	}

	private SpellIngredientCastPositiveRevive(ISpellIngredient.TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public override eTeam Team { get { return ISpellIngredient.eTeam.E_MINE; } }
	public override eType Type { get { return ISpellIngredient.eType.E_REVIVE; } }
	public override eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_POSITIVE; } }
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_REVIVE"; } }

	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient)
	{
		if (_ingredient.Type != sName) return null;
		// Random and self targets are not accepted here. A rejected target is logged, but a name
		// mismatch is not.
		if (!ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
			TIngredient.eTarget.E_ALL,
			TIngredient.eTarget.E_ALL_MINUS_SELF,
			TIngredient.eTarget.E_ALL_MINUS_ONE,
			TIngredient.eTarget.E_ONE))
		{
			Debug.LogError("Ingredient with name " + sName + " has a non-valid target: " + _ingredient.TargetEnum.ToString());
			return null;
		}
		return new SpellIngredientCastPositiveRevive(_ingredient);
	}

	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
		// The amount is required; the parsed value is passed with the skill-ups to __updateAmount.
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
		SpellIngredientCastPositiveRevive clon = new SpellIngredientCastPositiveRevive();
		return __clone(clon);
	}

	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		mAction.mLauncher.prepareCastRevive(mAction.mTargets, this, ref _receivers);
	}

	protected override void __executeIngredient()
	{
		// Unlike the other cast ingredients here, castSpell gets a third argument, false;
		// getAction passes the same value.
		mAction.mLauncher.castSpell(mAction.mTargets, true, false);
	}

	public override string getAction()
	{
		return mAction.mLauncher.castSpell(mAction.mTargets, false, false);
	}

	protected override bool __canExecute()
	{
		return true;
	}

	/// <summary>
	/// True when any creature on the side given by Team is dead and has no revive block. Living or
	/// blocked creatures never qualify, and an empty side returns false.
	/// </summary>
	public override bool canUse(CharacterActions _character)
	{
		List<GameObject> targets = ISpellIngredient.getTargets(_character.IsEnemy, Team);
		foreach (GameObject o in targets)
		{
			if (o.GetComponent<Creature>().IsDead && !o.GetComponent<Creature>().hasBlockRevive())
			{
				return true;
			}
		}
		return false;
	}
}
