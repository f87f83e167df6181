/*
 * Builds the "resetCooldown" ingredient for the caster's own team. getValidIngredient returns null
 * on a different type name or on a target kind outside the six listed. Otherwise it returns a new
 * instance holding that kind. __configure reads nothing, so this class never sets mAmount.
 * __getReceivers passes this instance to prepareCastResetCooldown. castSpell runs with true from
 * __executeIngredient and with false from getAction.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Resets the cooldowns of allies. It takes no params, so __configure always succeeds.
/// </summary>
public class SpellIngredientCastPositiveResetCooldown : ISpellIngredient
{
	public static readonly string sName = "resetCooldown";

	private SpellIngredientCastPositiveResetCooldown()
	{
	}

	private SpellIngredientCastPositiveResetCooldown(ISpellIngredient.TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public override eTeam Team { get { return ISpellIngredient.eTeam.E_MINE; } }
	public override eType Type { get { return ISpellIngredient.eType.E_RESET_COOLDOWN; } }
	public override eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_POSITIVE; } }
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_RESET_CD"; } }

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
		return new SpellIngredientCastPositiveResetCooldown(_ingredient);
	}

	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
		// Neither _params nor _skillUps is read, so extra keys or skill-ups change nothing here.
		return true;
	}

	public override ISpellIngredient clone()
	{
		// No fields of its own to copy before handing the new instance to __clone.
		SpellIngredientCastPositiveResetCooldown clon = new SpellIngredientCastPositiveResetCooldown();
		return __clone(clon);
	}

	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		mAction.mLauncher.prepareCastResetCooldown(mAction.mTargets, this, ref _receivers);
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
	/// Usable unless no target reports hasCooldown. Example: 3 allies, 0 with a cooldown gives
	/// false; 3 allies, 1 with a cooldown gives true. An empty target list makes 0 != 0, which
	/// gives false.
	/// </summary>
	public override bool canUse(CharacterActions _character)
	{
		List<GameObject> targets = ISpellIngredient.getTargets(_character.IsEnemy, Team);
		int totalValids = 0;
		// Visits every target rather than stopping early, because the result compares a full count
		// against targets.Count.
		foreach (GameObject o in targets)
		{
			if(!o.GetComponent<Creature>().hasCooldown())
			{
				// Counts only allies without a cooldown. Any ally left uncounted makes the totals
				// differ and the method return true.
				++ totalValids;
			}
		}
		return totalValids != targets.Count;
	}
}
