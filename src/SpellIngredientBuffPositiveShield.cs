/*
 * Makes a shield a positive buff ingredient whose strength combines a flat amount with a
 * percentage of a chosen base stat. __configure accepts an amount, a percentage with its baseStat
 * source, or both, and treats turns as optional. UpdateValues later adds the stat-based part using
 * either the launcher's or the target's stat, and tracks the largest amount seen in mMaxAmount.
 * AmountPercentage reports the current amount against that maximum. Casting follows the same
 * launcher path as the other buffs, through prepareCastShield and castSpell.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientBuffPositiveShield : ISpellIngredient
{
	public class EParam
	{
		public const string AMOUNT 		= "amount";
		public const string PERCENTAGE	= "percentage";
		public const string BASE_STAT	= "baseStat";
		public const string TURNS 		= "turns";
	}

	public static readonly string sName = "shield";

	/// <summary>
	/// The base stat that the percentage part reads; set only when a valid baseStat param is
	/// parsed.
	/// </summary>
	ISpellIngredient.TStatModifier.eBaseStat mStatPercentage;
	/// <summary>
	/// True when the percentage reads the launcher's stat ("self"); false when it reads the
	/// target's ("target").
	/// </summary>
	bool mMyStat;

	/// <summary>
	/// Highest mAmount reached through UpdateValues; copied explicitly in clone.
	/// </summary>
	float mMaxAmount;
	/// <summary>
	/// For example, mAmount 30 with mMaxAmount 120 gives 0.25; a zero maximum returns 0 instead of
	/// dividing by zero.
	/// </summary>
	public float AmountPercentage { get { return mMaxAmount == 0f ? 0f : mAmount / mMaxAmount; }}

	private SpellIngredientBuffPositiveShield()
	{
	}

	private SpellIngredientBuffPositiveShield( ISpellIngredient.TIngredient _ingredient )
	{
		mTarget = _ingredient.TargetEnum;
	}

	#region IActionIngredient implementation

	public override ISpellIngredient.eTeam			Team				{ get { return ISpellIngredient.eTeam.				E_MINE; } }
	public override ISpellIngredient.eType			Type				{ get { return ISpellIngredient.eType.				E_SHIELD; } }
	/// <summary>
	/// Unlike the plain turn-based buffs, the update type here covers both turns and amount.
	/// </summary>
	public override ISpellIngredient.eUpdateType	UpdateType			{ get { return ISpellIngredient.eUpdateType.		E_TURNS_AND_AMOUNT; } }
	public override bool							Groupable			{ get { return false; } }
	public override bool							KeepOnlyLatest		{ get { return true; } }
	public override string 							Name				{ get { return sName; } }
	public override ISpellIngredient.eFamily		Family				{ get { return ISpellIngredient.eFamily.			E_BUFF_POSITIVE; } }

	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_SHIELD"; } }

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

		if (!__checkTargetsOr( _ingredient.TargetEnum, ISpellIngredient.TIngredient.eTarget.E_ALL, ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE, ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_SELF, ISpellIngredient.TIngredient.eTarget.E_ONE, ISpellIngredient.TIngredient.eTarget.E_RANDOM, ISpellIngredient.TIngredient.eTarget.E_SELF ))
			return null;

		return new SpellIngredientBuffPositiveShield(_ingredient);
	}

	/// <summary>
	/// Configure the ingredient with the given params.
	/// </summary>
	/// <param name="_params">Params.</param>
	/// <param name="_skillUps">Skill ups.</param>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
		// The flat amount is optional here; the percentage branch can provide the shield's
		// strength instead.
		if (FileUtils.getParam(_params, EParam.AMOUNT) != string.Empty)
		{
			mAmount = float.Parse(FileUtils.getParam(_params, EParam.AMOUNT), System.Globalization.CultureInfo.InvariantCulture);
			__updateAmount(_skillUps);
		}

		if (FileUtils.getParam(_params, EParam.PERCENTAGE) != string.Empty)
		{
			mPercentage = float.Parse(FileUtils.getParam(_params, EParam.PERCENTAGE), System.Globalization.CultureInfo.InvariantCulture);

			// Check the base stat
			if (FileUtils.getParam(_params, EParam.BASE_STAT) != string.Empty)
			{
				string baseStat = FileUtils.getParam(_params, EParam.BASE_STAT);
				// "self" is checked first, so a value holding both words counts as self. Replace
				// removes every occurrence, so "selfattack" becomes "attack" with mMyStat true. A
				// value with neither word fails configuration.
				if (baseStat.IndexOf("self") >= 0)
				{
					baseStat = baseStat.Replace("self", string.Empty);
					mMyStat = true;
				}
				else if (baseStat.IndexOf("target") >= 0)
				{
					baseStat = baseStat.Replace("target", string.Empty);
					mMyStat = false;
				}
				else
					return false;

				// The text left after the prefix must name a base stat, or configuration fails
				// with an error log.
				if (!ISpellIngredient.TStatModifier.TryParseBaseStat(baseStat, out mStatPercentage))
				{
					Debug.LogError("Ingredient Shield unknown stat: "+ baseStat);
					return false;
				}
			}
			else
			{
				// A percentage without a baseStat source cannot be resolved, so configuration
				// fails.
				Debug.LogError("Ingredient Shield has percentage but not baseStat defined");
				return false;
			}

			// Percentage skill ups run only after the stat source has been parsed successfully.
			__updatePercentage( _skillUps );
		}

		// At least one source must be nonzero. With no amount key and no percentage key, both stay
		// 0 and configuration fails.
		if (mAmount == 0f && mPercentage == 0f)
			return false;

		// Turns are optional for a shield; a missing key sets mTurns to -1.
		if (FileUtils.getParam(_params, EParam.TURNS) != string.Empty)
		{
			mTurns = int.Parse(FileUtils.getParam(_params, EParam.TURNS));
			__updateTurns(_skillUps);
		}
		else
			mTurns = -1; // Infinite

		return true;
	}

	/// <summary>
	/// 	Create a clone of this ingredient.
	/// </summary>
	/// <returns>A clone of this ingredient.</returns>
	public override ISpellIngredient clone()
	{
		SpellIngredientBuffPositiveShield nuevo = new SpellIngredientBuffPositiveShield();
		// These fields are declared in this class, so they are set on the copy before it is passed
		// to __clone.
		nuevo.mMyStat = mMyStat;
		nuevo.mStatPercentage = mStatPercentage;
		nuevo.mMaxAmount = mMaxAmount;
		return __clone(nuevo);
	}

	/// <summary>
	/// Adds the stat-based part onto the current mAmount, so each call adds again. For example,
	/// with target-based stat 200, Percentage 0.1 and mAmount 50, one call gives 70 and sets
	/// mMaxAmount to 70.
	/// </summary>
	public void UpdateValues(CharacterActions _launcher, Creature _target)
	{
		if (mMyStat)
		{
			// An avatar launcher contributes only for the attack stat, adding MinAttack without
			// scaling by Percentage. Any other stat adds nothing.
			if (_launcher.IsAvatar)
			{
				if (mStatPercentage == ISpellIngredient.TStatModifier.eBaseStat.attack)
					mAmount += _launcher.MinAttack;
			}
			else
				mAmount += ((Creature)_launcher).getStat(mStatPercentage) * Percentage;
		}
		else
			mAmount += _target.getStat(mStatPercentage) * Percentage;
		
		// Keeps the maximum non-decreasing, so AmountPercentage is measured against the largest
		// shield value computed.
		mMaxAmount = Mathf.Max(mAmount, mMaxAmount);
	}

	protected override void __getReceivers( ref Dictionary< GameObject, List< IReceiver > > _receivers )
	{
        Debug.Log(mAction);
        Debug.Log(_receivers);
        // The boolean is true only when the bound action's team is E_RIVAL.
        mAction.mLauncher.prepareCastShield( mAction.mTargets, mAction.mTeam == ISpellIngredient.eTeam.E_RIVAL, this, ref _receivers );
	}

	protected override void __executeIngredient()
	{
		// The true flag is the real cast and its string is ignored; getAction passes false and
		// returns the string.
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
        // A non-avatar character is cast to Creature and cannot use the shield while a block buff
        // is active; avatars skip this check.
        if (!_character.IsAvatar
        && ((Creature)_character).hasBlockBuff())
            return false;
        
        return true;
    }

	#endregion
}
