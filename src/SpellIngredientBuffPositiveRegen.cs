/*
 * Makes regeneration a positive buff ingredient for the caster's side. getValidIngredient returns
 * an instance only for definitions whose Type equals sName and whose target kind is one of six
 * allowed kinds. __configure then requires both an amount and a turn count before applying skill
 * ups. When cast, __getReceivers has the action's launcher prepare regen receivers, telling it
 * whether the action's team is the rival one. Execution and the action text both go through the
 * launcher's castSpell with the action's targets.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientBuffPositiveRegen : ISpellIngredient
{
	public class EParam
	{
		public const string AMOUNT = "amount";
		public const string TURNS = "turns";
	}

	/// <summary>
	/// Must match the definition's Type exactly, or the factory yields null for this ingredient.
	/// </summary>
	public static readonly string sName = "regen";

	private SpellIngredientBuffPositiveRegen()
	{
	}

	/// <summary>
	/// Keeps only the target kind from the definition; the numeric values come later from
	/// __configure.
	/// </summary>
	private SpellIngredientBuffPositiveRegen( ISpellIngredient.TIngredient _ingredient )
	{
		mTarget = _ingredient.TargetEnum;
	}

	#region IActionIngredient implementation

	public override ISpellIngredient.eTeam			Team				{ get { return ISpellIngredient.eTeam.				E_MINE; } }
	public override ISpellIngredient.eType			Type				{ get { return ISpellIngredient.eType.				E_REGEN; } }
	public override ISpellIngredient.eUpdateType	UpdateType			{ get { return ISpellIngredient.eUpdateType.		E_TURNS; } }
	public override bool							Groupable			{ get { return true; } }
	public override bool							KeepOnlyLatest		{ get { return true; } }
	public override string 							Name				{ get { return sName; } }
	public override ISpellIngredient.eFamily		Family				{ get { return ISpellIngredient.eFamily.			E_BUFF_POSITIVE; } }

	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_REGEN"; } }

	/// <summary>
	/// 	Little factory that checks if it the ingredient has a valid Name and creates it in such a case.
	/// </summary>
	/// <param name='_asAvatar'>
	/// 	TRUE if it is a skill for an avatar, FALSE otherwise.
	/// </param>
	/// <param name="_ingredient">The ingredient definition.</param>
	public static ISpellIngredient getValidIngredient( bool _asAvatar, ISpellIngredient.TIngredient _ingredient)
	{
		if (_ingredient.Type != sName)
			return null;

		// The check fails, and null is returned, for any target kind outside these six.
		if (!__checkTargetsOr( _ingredient.TargetEnum, ISpellIngredient.TIngredient.eTarget.E_ALL, ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE, ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_SELF, ISpellIngredient.TIngredient.eTarget.E_ONE, ISpellIngredient.TIngredient.eTarget.E_RANDOM, ISpellIngredient.TIngredient.eTarget.E_SELF ))
			return null;

		return new SpellIngredientBuffPositiveRegen(_ingredient);
	}

	/// <summary>
	/// Configure the ingredient with the given params.
	/// </summary>
	/// <param name="_params">Params.</param>
	/// <param name="_skillUps">Skill ups.</param>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
		// Amount and turns must both be present; without either one, configuration fails and no
		// field is touched.
		if (FileUtils.getParam(_params, EParam.AMOUNT) != string.Empty && FileUtils.getParam(_params, EParam.TURNS) != string.Empty)
		{
			// Parsed with invariant culture so a decimal point is read the same on every locale.
			mAmount = float.Parse(FileUtils.getParam(_params, EParam.AMOUNT), System.Globalization.CultureInfo.InvariantCulture);
			mTurns = int.Parse(FileUtils.getParam(_params, EParam.TURNS));
			// Applied after parsing, so skill ups modify the base amount and turns rather than
			// defaults.
			__updateAmount(_skillUps);
			__updateTurns(_skillUps);
			return true;
		}

		return false;
	}

	/// <summary>
	/// 	Create a clone of this ingredient.
	/// </summary>
	/// <returns>A clone of this ingredient.</returns>
	public override ISpellIngredient clone()
	{
		// The copy is made through the private parameterless constructor and finished by __clone.
		SpellIngredientBuffPositiveRegen nuevo = new SpellIngredientBuffPositiveRegen();
		return __clone(nuevo);
	}

	protected override void __getReceivers( ref Dictionary< GameObject, List< IReceiver > > _receivers )
	{
        // The last boolean is true only when the bound action's team is E_RIVAL, letting the
        // launcher distinguish casts made for the other side.
        mAction.mLauncher.prepareCastRegen( mAction.mTargets, mAction.mTeam == ISpellIngredient.eTeam.E_RIVAL, this, ref _receivers );
	}

	protected override void __executeIngredient()
	{
		// The true flag marks the real cast; getAction makes the same call with false and returns
		// the string instead of discarding it.
		mAction.mLauncher.castSpell( mAction.mTargets, true, true );
	}

	public override string getAction()
	{
		return mAction.mLauncher.castSpell( mAction.mTargets, false, true );
	}

	protected override bool __canExecute()
	{
		return true;
	}

    public override bool canUse(CharacterActions _character)
    {
        // Only non-avatar characters are checked; they are cast to Creature and refused while they
        // carry a block buff.
        if (!_character.IsAvatar 
        && ((Creature)_character).hasBlockBuff())
            return false;
        
        return true;
    }

	#endregion
}
