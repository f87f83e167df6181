/*
 * Defines a turn-based positive buff that raises defense on the caster's side. getValidIngredient
 * filters a raw ingredient by its type string and target. __configure reads turns plus an amount
 * and/or a percentage and applies skill-ups. At cast time __getReceivers has the launcher prepare
 * defense receivers, then __executeIngredient casts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientBuffPositiveIncreaseDefense : ISpellIngredient
{
    /// <summary>
    /// Compared with ordinal, case-sensitive string inequality against TIngredient.Type, so the
    /// data must spell this key exactly.
    /// </summary>
    public static readonly string sName="increaseDefense";

    private SpellIngredientBuffPositiveIncreaseDefense()
    {
    }

    /// <summary>
    /// Copies only the target; the numeric values are set later by __configure.
    /// </summary>
    private SpellIngredientBuffPositiveIncreaseDefense(ISpellIngredient.TIngredient _ingredient)
    {
        mTarget = _ingredient.TargetEnum;
    }

    public override ISpellIngredient.eTeam Team
    {
        get { return ISpellIngredient.eTeam.E_MINE; }
    }

    public override ISpellIngredient.eType Type
    {
        get { return ISpellIngredient.eType.E_INCREASE_DEFENSE; }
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
        get { return "TID_BATTLE_TEXT_INCREASE_DEF"; }
    }

    /// <summary>
    /// Returns null when the type is not sName or when __checkTargetsOr rejects the target against
    /// the six listed kinds; otherwise returns an instance holding that target.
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
        return new SpellIngredientBuffPositiveIncreaseDefense(_ingredient);
    }

    protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
    {
        // turns is required: without it the method returns false before amount or percentage are
        // read. It is parsed before __updateTurns, so skill-ups work on the configured count; a
        // non-numeric value makes int.Parse throw.
        if (FileUtils.getParam(_params, "turns") != string.Empty)
        {
            mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
            __updateTurns(_skillUps);
        }
        else
            return false;
        if (FileUtils.getParam(_params, "amount") != string.Empty)
        {
            // InvariantCulture makes "1.5" parse with a dot whatever the device locale.
            mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
            __updateAmount(_skillUps);
        }
        if (FileUtils.getParam(_params, "percentage") != string.Empty)
        {
            mPercentage = float.Parse(FileUtils.getParam(_params, "percentage"), System.Globalization.CultureInfo.InvariantCulture);
            __updatePercentage(_skillUps);
        }
        // At least one of the two values must end nonzero: turns=3, amount=0, percentage=0 with
        // skill-ups leaving both at 0 returns false.
        if (mAmount == 0 && mPercentage == 0)
            return false;
        return true;
    }

    public override ISpellIngredient clone()
    {
        // The parameterless constructor leaves the target unset, so filling the copy is left to
        // __clone.
        SpellIngredientBuffPositiveIncreaseDefense ingredient = new SpellIngredientBuffPositiveIncreaseDefense();
        return __clone(ingredient);
    }

    protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
    {
        // The rival flag comes from mAction.mTeam, not from Team, which is fixed at E_MINE.
        mAction.mLauncher.prepareCastDefense(mAction.mTargets, mAction.mTeam == eTeam.E_RIVAL, this, ref _receivers);
    }

    protected override void __executeIngredient()
    {
        mAction.mLauncher.castSpell(mAction.mTargets, true, true);
    }

    public override string getAction()
    {
        // Makes the same launcher call as __executeIngredient but with false as the second
        // argument, and returns the string it produces.
        return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
    }

    protected override bool __canExecute()
    {
        return true;
    }

    public override bool canUse(CharacterActions _character)
    {
        // Avatars may always use it. Any other character is cast to Creature, which throws if it
        // is not one, and is refused while hasBlockBuff is true.
        if (!_character.IsAvatar)
        {
            Creature creature = (Creature)_character;
            if (creature.hasBlockBuff())
            {
                return false;
            }
        }
        return true;
    }
}
