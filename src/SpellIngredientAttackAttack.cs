/*
 * Prepares and runs a single direct attack by the launcher against the rival side.
 * getValidIngredient accepts only the "attack" type with an all, all-but-one, one or random
 * target. __configure sets the attack amount. __getReceivers has the launcher prepare the attack
 * and records whether it is critical. __executeIngredient and getAction then call doAttack with
 * that critical flag, so they read whatever the latest __getReceivers call left.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientAttackAttack : ISpellIngredient
{
	/// <summary>
	/// Written only by __getReceivers through prepareAttack; read when executing, in getAction and
	/// by isCritical.
	/// </summary>
	private bool mIsCritical;

	public static readonly string sName = "attack";

	private SpellIngredientAttackAttack()
	{
	}

	private SpellIngredientAttackAttack(TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public override eTeam Team { get { return eTeam.E_RIVAL; } }
	public override eType Type { get { return eType.E_ATTACK; } }
	public override eUpdateType UpdateType { get { return eUpdateType.E_INSTANT; } }
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return eFamily.E_INSTANT; } }

	/// <summary>
	/// Returns null instead of failing when the type name differs or the target is not one of the
	/// four listed.
	/// </summary>
	public static ISpellIngredient getValidIngredient( bool _asAvatar, TIngredient _ingredient )
	{
		if(_ingredient.Type != sName)
		{
			return null;
		}
		
		if (!__checkTargetsOr(_ingredient.TargetEnum, TIngredient.eTarget.E_ALL, TIngredient.eTarget.E_ALL_MINUS_ONE, TIngredient.eTarget.E_ONE, TIngredient.eTarget.E_RANDOM))
		{
			return null;
		}

		return new SpellIngredientAttackAttack(_ingredient);
	}

	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
		// Checking required parameters
		if(FileUtils.getParam(_params, "amount") != string.Empty)
		{
			// Invariant culture makes "1.5" parse the same on any device locale; without an amount
			// the attack uses 1.
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
		}
		else
		{
			mAmount = 1f;
		}

		if(FileUtils.getParam(_params, "animation") != string.Empty)
		{
			mAnimation = FileUtils.getParam(_params, "animation");
		}

		// Runs after mAmount is set in either branch, so skill-ups always see the parsed or
		// default value.
		__updateAmount(_skillUps);

		return true;
	}

	public override ISpellIngredient clone()
	{
		SpellIngredientAttackAttack ret = new SpellIngredientAttackAttack();

		return __clone(ret);
	}

    protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
    {
		// Cleared before each prepareAttack call so a critical from an earlier use cannot carry
		// over if prepareAttack leaves the flag untouched.
		mIsCritical = false;
		mAction.mLauncher.prepareAttack(mAmount, mAction.mTargets, ref mIsCritical, ref _receivers, true);
    }

    protected override void __executeIngredient()
    {
		string animBuf = mAnimation; // If it's empty, it doesn't matter
		// When the action hits every target, the configured animation is replaced by
		// "ACTION_ATTACK_ALL".
		if (mAction.mIsAllTargets)
		{
			animBuf = "ACTION_ATTACK_ALL";
		}

		mAction.mLauncher.doAttack( mAction.mTargets, animBuf, mIsCritical, true );
    }

	public override string getAction()
	{
		string animBuf = mAnimation; // If it's empty, it doesn't matter
		if (mAction.mIsAllTargets)
		{
			animBuf = "ACTION_ATTACK_ALL";
		}
		// Uses the same animation choice as __executeIngredient but passes false as the last
		// argument, and returns the string doAttack gives back.
		return mAction.mLauncher.doAttack(mAction.mTargets, animBuf, mIsCritical, false);
	}

    protected override bool __canExecute()
    {
        // An avatar can always attack; any other launcher is treated as a Creature and is blocked
        // while frozen.
        return mAction.mLauncher.IsAvatar ? true : !(mAction.mLauncher as Creature).isFrozen();
    }
    public override bool canUse( CharacterActions _character )
    {
        return true;
    }

    public bool isCritical()
    {
        return mIsCritical;
    }
};
