/*
 * Makes reflect damage a positive buff ingredient that acts on the caster's own side. The static
 * getValidIngredient factory builds one only when the definition's Type string equals sName and
 * its target kind is one of the six allowed. __configure then reads a required amount and turn
 * count and applies skill ups. When cast, __getReceivers asks the launcher of the bound action to
 * prepare reflect-damage receivers for the action's targets. __executeIngredient and getAction
 * both pass those same targets to the launcher's castSpell.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientBuffPositiveReflectDamage : ISpellIngredient
{
	public class EParam
	{
		public const string AMOUNT = "amount";
		public const string TURNS = "turns";
	}

	/// <summary>
	/// Compared exactly with the definition's Type in getValidIngredient, so the data must spell
	/// the type this way or the factory returns null.
	/// </summary>
	public static readonly string sName = "reflectDamage";

	private SpellIngredientBuffPositiveReflectDamage()
	{
	}

	/// <summary>
	/// Records only the target kind; amount and turns stay unset until __configure succeeds.
	/// </summary>
	private SpellIngredientBuffPositiveReflectDamage( ISpellIngredient.TIngredient _ingredient )
	{
		mTarget = _ingredient.TargetEnum;
	}

	#region IActionIngredient implementation

	public override ISpellIngredient.eTeam			Team				{ get { return ISpellIngredient.eTeam.				E_MINE; } }
	public override ISpellIngredient.eType			Type				{ get { return ISpellIngredient.eType.				E_REFLECT_DAMAGE; } }
	public override ISpellIngredient.eUpdateType	UpdateType			{ get { return ISpellIngredient.eUpdateType.		E_TURNS; } }
	public override bool							Groupable			{ get { return true; } }
	public override bool							KeepOnlyLatest		{ get { return true; } }
	public override string 							Name				{ get { return sName; } }
	public override ISpellIngredient.eFamily		Family				{ get { return ISpellIngredient.eFamily.			E_BUFF_POSITIVE; } }

	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_REFLECTDMG"; } }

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

		// Any other target kind rejects the definition with null, the same result as a name
		// mismatch.
		if (!__checkTargetsOr( _ingredient.TargetEnum, ISpellIngredient.TIngredient.eTarget.E_ALL, ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE, ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_SELF, ISpellIngredient.TIngredient.eTarget.E_ONE, ISpellIngredient.TIngredient.eTarget.E_RANDOM, ISpellIngredient.TIngredient.eTarget.E_SELF ))
			return null;

		return new SpellIngredientBuffPositiveReflectDamage(_ingredient);
	}

	/// <summary>
	/// Configure the ingredient with the given params.
	/// </summary>
	/// <param name="_params">Params.</param>
	/// <param name="_skillUps">Skill ups.</param>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
		// Both keys are required: if either is missing, nothing is parsed, the fields keep their
		// prior values and configuration fails.
		if (FileUtils.getParam(_params, EParam.AMOUNT) != string.Empty && FileUtils.getParam(_params, EParam.TURNS) != string.Empty)
		{
			// Invariant culture makes a value such as 1.5 parse the same under any device locale;
			// the int.Parse below uses the current culture.
			mAmount = float.Parse(FileUtils.getParam(_params, EParam.AMOUNT), System.Globalization.CultureInfo.InvariantCulture);
			mTurns = int.Parse(FileUtils.getParam(_params, EParam.TURNS));
			// Skill ups run only after both base values are assigned, so they start from the
			// numbers read from params.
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
		// The parameterless constructor leaves every field at its default, and the fresh object is
		// handed to __clone, whose result is returned.
		SpellIngredientBuffPositiveReflectDamage nuevo = new SpellIngredientBuffPositiveReflectDamage();
		return __clone(nuevo);
	}

    protected override void __getReceivers( ref Dictionary< GameObject, List< IReceiver > > _receivers )
    {
        mAction.mLauncher.prepareCastReflectDamage(mAction.mTargets, this, ref _receivers);
    }

	protected override void __executeIngredient()
	{
        // Passes true as the second castSpell argument and discards the returned string; getAction
        // makes the same call with false and returns the string.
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
        // A non-avatar character is treated as a Creature and cannot use this ingredient while
        // hasBlockBuff is true; avatars are not blocked by this check.
        if (!_character.IsAvatar
        && ((Creature)_character).hasBlockBuff())
            return false;
        
        return true;
    }

	#endregion
}
