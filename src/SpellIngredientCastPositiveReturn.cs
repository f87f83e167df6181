/*
 * Defines the return ingredient for the caster's own side. The accepted targets depend on the
 * caster: an avatar may only aim at E_AVATAR, and any other caster may aim at one, self or a
 * random target. It takes no parameters. Receivers and the cast are handed to the launcher through
 * prepareCastReturn and castSpell.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientCastPositiveReturn : ISpellIngredient
{
	public static readonly string sName = "return";

	private SpellIngredientCastPositiveReturn()
	{
		
	}

	private SpellIngredientCastPositiveReturn(ISpellIngredient.TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public override eTeam Team { get { return ISpellIngredient.eTeam.E_MINE; } }
	public override eType Type { get { return ISpellIngredient.eType.E_RETURN; } }
	public override eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_POSITIVE; } }

	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient)
	{
		if (_ingredient.Type != sName) return null;
		// Avatar and non-avatar casters have separate target sets with no overlap.
		if (_asAvatar)
		{
			if (!ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
				TIngredient.eTarget.E_AVATAR)) return null;
		}
		else
		{
			if (!ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
				TIngredient.eTarget.E_ONE,
				TIngredient.eTarget.E_SELF,
				TIngredient.eTarget.E_RANDOM)) return null;
		}
        
		return new SpellIngredientCastPositiveReturn(_ingredient);
	}

	/// <summary>
	/// Reads no parameters and always succeeds, so mAmount is left untouched here.
	/// </summary>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
		return true;
	}

	public override ISpellIngredient clone()
	{
		SpellIngredientCastPositiveReturn clon = new SpellIngredientCastPositiveReturn();
		return __clone(clon);
	}

	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		mAction.mLauncher.prepareCastReturn(mAction.mTargets, this, ref _receivers);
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
	/// Always usable, with no check on the targets.
	/// </summary>
	public override bool canUse(CharacterActions _character)
	{
		return true;
	}
}
