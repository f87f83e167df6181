/*
 * Ingredient of type "castSpell" that only carries a spell index, which other code reads through
 * SpellIdx. It accepts any target, does nothing when receivers are gathered or when it executes,
 * returns an empty action and can always execute and be used.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientAttackCastSpell : ISpellIngredient
{
	public static readonly string sName = "castSpell";

	/// <summary>
	/// Read from the "idx" parameter; 1 when that parameter is absent.
	/// </summary>
	private int mSpellIdx;

	private SpellIngredientAttackCastSpell()
	{
	}

	private SpellIngredientAttackCastSpell(TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public int SpellIdx { get { return mSpellIdx; } }

	public override eTeam Team { get { return eTeam.E_MINE; } }
	public override eType Type { get { return eType.E_CAST_SPELL; } }
	public override eUpdateType UpdateType { get { return eUpdateType.E_INSTANT; } }
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return eFamily.E_INSTANT; } }

	public static ISpellIngredient getValidIngredient( bool _asAvatar, TIngredient _ingredient )
	{
		if(_ingredient.Type != sName)
		{
			return null;
		}

		return new SpellIngredientAttackCastSpell(_ingredient);
	}

	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
		// Checking required parameters
		if(FileUtils.getParam(_params, "idx") != string.Empty)
		{
			// int.Parse throws on text that is not a whole number, such as "2.5".
			mSpellIdx = int.Parse(FileUtils.getParam(_params, "idx"));
		}
		else
		{
			mSpellIdx = 1;
		}

		return true;
	}

	public override ISpellIngredient clone()
	{
		SpellIngredientAttackCastSpell ret = new SpellIngredientAttackCastSpell();
		// mSpellIdx belongs to this class, so it is copied here explicitly before __clone runs.
		ret.mSpellIdx = mSpellIdx;

		return __clone(ret);
	}

    protected override void __getReceivers(ref Dictionary<UnityEngine.GameObject, List<IReceiver>> _receivers)
    {
    }

    protected override void __executeIngredient()
    {
    }

	public override string getAction()
	{
		// Empty string: this ingredient produces no action text of its own.
		return string.Empty;
	}

	protected override bool __canExecute()
    {
        // Not ready to do a castSpell in another turn
        return true;
    }
    public override bool canUse( CharacterActions _character )
    {
        return true;
    }
};
