/*
 * Defines a turn-based positive buff that raises speed for the caster's side. getValidIngredient
 * filters raw data by type string and target. __configure requires turns and needs an amount or a
 * percentage, and it logs an error when both are zero. At cast time __getReceivers has the
 * launcher prepare speed receivers, and castSpell then runs the action or returns its description.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientBuffPositiveIncreaseSpeed : ISpellIngredient
{
    /// <summary>
    /// Must equal TIngredient.Type exactly for getValidIngredient to accept the data.
    /// </summary>
    public static readonly string sName="increaseSpeed";

    private SpellIngredientBuffPositiveIncreaseSpeed()
    {
    }

    /// <summary>
    /// Only the target is taken here; numbers arrive through __configure.
    /// </summary>
    private SpellIngredientBuffPositiveIncreaseSpeed(ISpellIngredient.TIngredient _ingredient)
    {
        mTarget = _ingredient.TargetEnum;
    }

    public override ISpellIngredient.eTeam Team
    {
        get { return ISpellIngredient.eTeam.E_MINE; }
    }

    public override ISpellIngredient.eType Type
    {
        get { return ISpellIngredient.eType.E_INCREASE_SPEED; }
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
        get { return "TID_BATTLE_TEXT_INCREASE_SPD"; }
    }

    /// <summary>
    /// Null means the data is not this ingredient: either the type differs from sName or
    /// __checkTargetsOr refuses the target against the six listed kinds.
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
        return new SpellIngredientBuffPositiveIncreaseSpeed(_ingredient);
    }

    protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
    {
        // turns comes first and is mandatory; a missing value returns false without logging. A
        // non-integer string makes int.Parse throw instead of returning false.
        if (FileUtils.getParam(_params, "turns") != string.Empty)
        {
            mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
            __updateTurns(_skillUps);
        }
        else
            return false;
        if (FileUtils.getParam(_params, "amount") != string.Empty)
        {
            // Parsed culture-invariantly, then passed through skill-ups; an absent key leaves
            // mAmount as it was.
            mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
            __updateAmount(_skillUps);
        }
        if (FileUtils.getParam(_params, "percentage") != string.Empty)
        {
            mPercentage = float.Parse(FileUtils.getParam(_params, "percentage"), System.Globalization.CultureInfo.InvariantCulture);
            __updatePercentage(_skillUps);
        }
        // Unlike the defense and resistance buffs, this failure is also reported through
        // Debug.LogError. Example: turns=2 with neither amount nor percentage given, and both
        // still zero, logs and returns false.
        if (mAmount == 0 && mPercentage == 0)
        {
            Debug.LogError("SpellIngredientBuffPositiveIncreaseSpeed -> Neither amount or percentage params are defined for this ingredient");
            return false;
        }
        return true;
    }

    public override ISpellIngredient clone()
    {
        // A blank instance from the private constructor; __clone supplies its state.
        SpellIngredientBuffPositiveIncreaseSpeed ingredient = new SpellIngredientBuffPositiveIncreaseSpeed();
        return __clone(ingredient);
    }

    protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
    {
        // The rival flag reflects mAction.mTeam at cast time, independent of the fixed Team value.
        mAction.mLauncher.prepareCastSpeed(mAction.mTargets, mAction.mTeam == eTeam.E_RIVAL, this, ref _receivers);
    }

    protected override void __executeIngredient()
    {
        mAction.mLauncher.castSpell(mAction.mTargets, true, true);
    }

    public override string getAction()
    {
        // The second argument is false here and true in __executeIngredient; the string result is
        // returned to the caller.
        return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
    }

    protected override bool __canExecute()
    {
        return true;
    }

    public override bool canUse(CharacterActions _character)
    {
        // Avatars pass. Other characters are cast to Creature, which throws if the cast fails, and
        // are refused while hasBlockBuff is true.
        if (!_character.IsAvatar)
        {
            Creature creature = (Creature)_character;
            if (creature.hasBlockBuff())
                return false;
        }
        return true;
    }
}
