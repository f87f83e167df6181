/*
 * Positive "avoidDamage" buff for the launcher's own side that lasts a number of turns.
 * getValidIngredient accepts all, all-but-one, all-but-self, one, random or self targets.
 * __configure rejects the ingredient unless a "turns" parameter is given. Applying the buff goes
 * through the launcher: prepareCastAvoidDamage collects receivers with this ingredient passed in,
 * and castSpell performs the cast or, from getAction, returns its action string.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientBuffPositiveAvoidDamage : ISpellIngredient
{
	public static readonly string sName = "avoidDamage";

	private SpellIngredientBuffPositiveAvoidDamage()
	{
	}

	private SpellIngredientBuffPositiveAvoidDamage(TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public override eTeam Team { get { return eTeam.E_MINE; } }
	public override eType Type { get { return eType.E_AVOID_DAMAGE; } }
	public override eUpdateType UpdateType { get { return eUpdateType.E_TURNS; } }
	public override bool Groupable { get { return true; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return eFamily.E_BUFF_POSITIVE; } }
	/// <summary>
	/// Text ID returned as this buff's battle feedback text.
	/// </summary>
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_AVOID_DMG"; } }

	public static ISpellIngredient getValidIngredient(bool _asAvatar, TIngredient _ingredient)
	{
		if(_ingredient.Type != sName)
		{
			return null;
		}

		if (!__checkTargetsOr(_ingredient.TargetEnum, TIngredient.eTarget.E_ALL, TIngredient.eTarget.E_ALL_MINUS_ONE, TIngredient.eTarget.E_ALL_MINUS_SELF, TIngredient.eTarget.E_ONE, TIngredient.eTarget.E_RANDOM, TIngredient.eTarget.E_SELF))
		{
			return null;
		}
		
		return new SpellIngredientBuffPositiveAvoidDamage(_ingredient);
	}

	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
		// Checking required parameters
		if(FileUtils.getParam(_params, "turns") != string.Empty)
		{
			// int.Parse rejects text such as "2.5"; skill-ups adjust the turn count only after it
			// is parsed.
			mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
			__updateTurns(_skillUps);
			return true;
		}

		return false;
	}

	public override ISpellIngredient clone()
	{
		SpellIngredientBuffPositiveAvoidDamage ret = new SpellIngredientBuffPositiveAvoidDamage();

		return __clone(ret);
	}

    protected override void __getReceivers(ref Dictionary<UnityEngine.GameObject, List<IReceiver>> _receivers)
    {
        // Hands this ingredient over together with the targets; the receivers go into the
        // dictionary passed by ref.
        mAction.mLauncher.prepareCastAvoidDamage(mAction.mTargets, this, ref _receivers);
    }

    protected override void __executeIngredient()
    {
        mAction.mLauncher.castSpell(mAction.mTargets, true, true);
    }

	public override string getAction()
	{
		// Same call as __executeIngredient but with the first flag false; castSpell's string is
		// returned.
		return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
	}

	protected override bool __canExecute()
    {
        return true;
    }
    public override bool canUse( CharacterActions _character )
    {
        // An avatar may always use it; a non-avatar is treated as a Creature and is refused while
        // it has a block buff.
        if (!_character.IsAvatar && (_character as Creature).hasBlockBuff())
        {
            return false;
        }
        return true;
    }
};
