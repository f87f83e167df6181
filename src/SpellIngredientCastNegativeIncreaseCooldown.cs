/*
 * Makes "increase cooldown" a negative, instant ingredient aimed at the rival side.
 * getValidIngredient accepts only definitions named sName whose target kind is one of four, none
 * of which is a self target. __configure needs only an amount. __getReceivers passes that amount
 * to the launcher as a whole number. canUse inspects the rival targets' cooldown state before the
 * ingredient is offered.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientCastNegativeIncreaseCooldown : ISpellIngredient
{
	/// <summary>
	/// Must equal the definition's Type exactly for the factory to build this ingredient.
	/// </summary>
	public static readonly string sName = "increaseCooldown";

	private SpellIngredientCastNegativeIncreaseCooldown()
	{
	}

	private SpellIngredientCastNegativeIncreaseCooldown( ISpellIngredient.TIngredient _ingredient )
	{
		// Stores only the target kind; mAmount is filled later by __configure.
		mTarget = _ingredient.TargetEnum;
	}

	#region IActionIngredient implementation

	public override ISpellIngredient.eTeam			Team				{ get { return ISpellIngredient.eTeam.				E_RIVAL; } }
	public override ISpellIngredient.eType			Type				{ get { return ISpellIngredient.eType.				E_INCREASE_COOLDOWN; } }
	public override ISpellIngredient.eUpdateType	UpdateType			{ get { return ISpellIngredient.eUpdateType.		E_INSTANT; } }
	public override bool							Groupable			{ get { return false; } }
	public override bool							KeepOnlyLatest		{ get { return true; } }
	public override string 							Name				{ get { return sName; } }
	public override ISpellIngredient.eFamily		Family				{ get { return ISpellIngredient.eFamily.			E_CAST_NEGATIVE; } }

	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_INCREASE_CD"; } }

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

		// Only these four kinds pass; any self-based target kind makes the factory return null.
		if (!__checkTargetsOr( _ingredient.TargetEnum, ISpellIngredient.TIngredient.eTarget.E_ALL, ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE, ISpellIngredient.TIngredient.eTarget.E_ONE, ISpellIngredient.TIngredient.eTarget.E_RANDOM ))
			return null;

		return new SpellIngredientCastNegativeIncreaseCooldown(_ingredient);
	}

	/// <summary>
	/// Configure the ingredient with the given params.
	/// </summary>
	/// <param name="_params">Params.</param>
	/// <param name="_skillUps">Skill ups.</param>
	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
        // The amount key alone is required; as an instant ingredient, this one reads no turn
        // count.
        if (FileUtils.getParam(_params, "amount") != string.Empty)
		{
            // Parsed with invariant culture so decimals read the same under every locale.
            mAmount = float.Parse( FileUtils.getParam( _params, "amount" ), System.Globalization.CultureInfo.InvariantCulture );
            __updateAmount( _skillUps);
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
		// The copy starts from the parameterless constructor and is completed by __clone.
		SpellIngredientCastNegativeIncreaseCooldown nuevo = new SpellIngredientCastNegativeIncreaseCooldown();
		return __clone(nuevo);
	}

    protected override void __getReceivers( ref Dictionary< GameObject, List< IReceiver > > _receivers )
    {
        // The float amount is cast to int, which truncates toward zero; for example, an amount of
        // 2.7 passes 2.
        mAction.mLauncher.prepareCastIncreaseCooldown(mAction.mTargets, this, ref _receivers, (int)mAmount);
    }

	protected override void __executeIngredient()
	{
        // The true flag marks the real cast and its string is discarded; getAction uses false and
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
		// Counts how many rival targets already report a cooldown.
		List<GameObject> targets = getTargets( _character.IsEnemy, Team );
		int count = 0;
		foreach( GameObject go in targets )
		{
			if ( go.GetComponent<Creature>().hasCooldown() )
				count++;
		}
		// Returns false only when every target already has a cooldown. An empty target list also
		// gives false, since 0 equals 0. For example, 3 targets with 2 on cooldown gives true.
		return !( count == targets.Count );;
    }
	#endregion
}
