/*
 * Defines a turn-based positive buff that increases resistance for the caster's side.
 * getValidIngredient accepts a parsed ingredient whose type is sName and whose target passes the
 * check. __configure reads a required turn count and an optional amount and percentage, of which
 * at least one must be nonzero. At cast time __getReceivers asks the launcher to prepare
 * resistance receivers, and the cast follows through castSpell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientBuffPositiveIncreaseResistance : ISpellIngredient
{
    /// <summary>
    /// Key looked up in TIngredient.Type; the comparison is exact and case-sensitive.
    /// </summary>
    public static readonly string sName="increaseResistance";

    private SpellIngredientBuffPositiveIncreaseResistance()
    {
    }

    private SpellIngredientBuffPositiveIncreaseResistance(ISpellIngredient.TIngredient _ingredient)
    {
        // Keeps the target only; configuration happens in __configure.
        mTarget = _ingredient.TargetEnum;
    }

    public override ISpellIngredient.eTeam Team
    {
        get { return ISpellIngredient.eTeam.E_MINE; }
    }

    public override ISpellIngredient.eType Type
    {
        get { return ISpellIngredient.eType.E_INCREASE_RESISTANCE; }
    }

    public override ISpellIngredient.eUpdateType UpdateType
    {
        get { return ISpellIngredient.eUpdateType.E_TURNS; }
    }

    public override bool Groupable
    {
        get { return true; }
    }

    public override bool KeepOnlyLatest
    {
        get { return true; }
    }

    public override string Name
    {
        get { return sName; }
    }

    public override ISpellIngredient.eFamily Family
    {
        get { return ISpellIngredient.eFamily.E_BUFF_POSITIVE; }
    }

    public override string TIDFeedbackText
    {
        get { return "TID_BATTLE_TEXT_INCREASE_RES"; }
    }

    /// <summary>
    /// A mismatched type or a target rejected by __checkTargetsOr over the six listed kinds yields
    /// null, so the caller can try other ingredient classes.
    /// </summary>
    static public ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient)
    {
        if (_ingredient.Type != sName)
            return null;
        if (!__checkTargetsOr(_ingredient.TargetEnum, new ISpellIngredient.TIngredient.eTarget[]{
			ISpellIngredient.TIngredient.eTarget.E_ALL, 
			ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE, 
			ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_SELF, 
			ISpellIngredient.TIngredient.eTarget.E_ONE, 
			ISpellIngredient.TIngredient.eTarget.E_RANDOM, 
			ISpellIngredient.TIngredient.eTarget.E_SELF
		}))
            return null;
        return new SpellIngredientBuffPositiveIncreaseResistance(_ingredient);
    }

    protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
    {
        // A missing turns value returns false at once, leaving amount and percentage unread.
        if (FileUtils.getParam(_params, "turns") != string.Empty)
        {
            mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
            __updateTurns(_skillUps);
        }
        else
            return false;
        if (FileUtils.getParam(_params, "amount") != string.Empty)
        {
            // InvariantCulture keeps the decimal separator a dot on every locale. Each value is
            // parsed before its update call, so skill-ups adjust the configured figure.
            mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
            __updateAmount(_skillUps);
        }
        if (FileUtils.getParam(_params, "percentage") != string.Empty)
        {
            mPercentage = float.Parse(FileUtils.getParam(_params, "percentage"), System.Globalization.CultureInfo.InvariantCulture);
            __updatePercentage(_skillUps);
        }
        // Example: turns=4 with only percentage=0.1 passes, since mPercentage is nonzero; turns=4
        // with amount=0, percentage=0 and no skill-up change returns false.
        if (mAmount == 0 && mPercentage == 0)
            return false;
        return true;
    }

    public override ISpellIngredient clone()
    {
        // The empty private constructor gives __clone a fresh target object to copy into.
        SpellIngredientBuffPositiveIncreaseResistance ingredient = new SpellIngredientBuffPositiveIncreaseResistance();
        return __clone(ingredient);
    }

    protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
    {
        // True is passed only when the action's team is E_RIVAL, even though Team always reports
        // E_MINE.
        mAction.mLauncher.prepareCastResistance(mAction.mTargets, mAction.mTeam == eTeam.E_RIVAL, this, ref _receivers);
    }

    protected override void __executeIngredient()
    {
        // Passes true as the second argument, where getAction passes false.
        mAction.mLauncher.castSpell(mAction.mTargets, true, true);
    }

    public override string getAction()
    {
        // Returns the string from the castSpell call with false as the second argument.
        return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
    }

    protected override bool __canExecute()
    {
        return true;
    }

    public override bool canUse(CharacterActions _character)
    {
        // Avatars skip the check. Other characters are cast to Creature, which throws if they are
        // not one, and a block buff forbids use.
        if (!_character.IsAvatar)
        {
            Creature creature = (Creature)_character;
            if (creature.hasBlockBuff())
                return false;
        }
        return true;
    }
}
