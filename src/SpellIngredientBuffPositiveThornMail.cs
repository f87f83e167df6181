/*
 * Makes thorn mail a positive buff ingredient for the caster's side. getValidIngredient filters
 * definitions by exact Type name and by six allowed target kinds before constructing one.
 * __configure requires both an amount and a turn count, parses them, and applies skill ups to
 * each. When cast, __getReceivers has the action's launcher prepare thorn-mail receivers for the
 * action's targets. __executeIngredient and getAction share the launcher's castSpell path and
 * differ only in its second flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientBuffPositiveThornMail : ISpellIngredient
{
	public class EParam
	{
		public const string AMOUNT = "amount";
		public const string TURNS = "turns";
	}

	/// <summary>
	/// Compared exactly with the definition's Type, so only data using this spelling creates the
	/// ingredient.
	/// </summary>
	public static readonly string sName = "thornMail";

	private SpellIngredientBuffPositiveThornMail()
	{
	}

	private SpellIngredientBuffPositiveThornMail( ISpellIngredient.TIngredient _ingredient )
	{
		// Only the target kind is stored; amount and turns wait for __configure.
		mTarget = _ingredient.TargetEnum;
	}

	#region IActionIngredient implementation

	public override ISpellIngredient.eTeam			Team				{ get { return ISpellIngredient.eTeam.				E_MINE; } }
	public override ISpellIngredient.eType			Type				{ get { return ISpellIngredient.eType.				E_THORN_MAIL; } }
	public override ISpellIngredient.eUpdateType	UpdateType			{ get { return ISpellIngredient.eUpdateType.		E_TURNS; } }
	public override bool							Groupable			{ get { return true; } }
	public override bool							KeepOnlyLatest		{ get { return true; } }
	public override string 							Name				{ get { return sName; } }
	public override ISpellIngredient.eFamily		Family				{ get { return ISpellIngredient.eFamily.			E_BUFF_POSITIVE; } }

	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_THORNMAIL"; } }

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

		// A target kind outside these six makes the factory return null.
		if (!__checkTargetsOr( _ingredient.TargetEnum, ISpellIngredient.TIngredient.eTarget.E_ALL, ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE, ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_SELF, ISpellIngredient.TIngredient.eTarget.E_ONE, ISpellIngredient.TIngredient.eTarget.E_RANDOM, ISpellIngredient.TIngredient.eTarget.E_SELF ))
			return null;

		return new SpellIngredientBuffPositiveThornMail(_ingredient);
	}

	/// <summary>
	/// Configure the ingredient with the given params.
	/// </summary>
	/// <param name="_params">Params.</param>
	/// <param name="_skillUps">Skill ups.</param>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
		// Neither value is read unless both keys exist; a definition missing one fails
		// configuration and leaves the fields unchanged.
		if (FileUtils.getParam(_params, EParam.AMOUNT) != string.Empty && FileUtils.getParam(_params, EParam.TURNS) != string.Empty)
		{
			// Invariant culture keeps decimal parsing independent of the device locale.
			mAmount = float.Parse(FileUtils.getParam(_params, EParam.AMOUNT), System.Globalization.CultureInfo.InvariantCulture);
			mTurns = int.Parse(FileUtils.getParam(_params, EParam.TURNS));
			// The base values must be set first, because the skill-up updates run on whatever
			// mAmount and mTurns hold.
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
		// The fresh instance comes from the private parameterless constructor and is completed by
		// __clone.
		SpellIngredientBuffPositiveThornMail nuevo = new SpellIngredientBuffPositiveThornMail();
		return __clone(nuevo);
	}

    protected override void __getReceivers( ref Dictionary< GameObject, List< IReceiver > > _receivers )
	{
        // Receivers are collected into the caller's dictionary by the launcher of the bound
        // action.
        mAction.mLauncher.prepareCastThornMail( mAction.mTargets, this, ref _receivers );
    }

	protected override void __executeIngredient()
	{
        // The true flag is used for the actual cast and its result is dropped; getAction repeats
        // the call with false and returns the string.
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
        // Only non-avatars are checked; they are treated as Creature and refused while a block
        // buff is present.
        if (!_character.IsAvatar
        && ((Creature)_character).hasBlockBuff())
            return false;
        
        return true;
    }

	#endregion
}
