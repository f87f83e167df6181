/*
 * Defines a turn-based positive buff that increases healing effects for the caster's side.
 * getValidIngredient turns a parsed ingredient of type sName with an accepted target into an
 * instance. __configure requires both amount and turns and applies skill-ups to each. At cast time
 * the launcher prepares healing-effect receivers for mAction.mTargets, and castSpell then executes
 * or describes the action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientBuffPositiveIncreaseHealingEffects : ISpellIngredient
{
    public static readonly string sName="increaseHealingEffects";

    private SpellIngredientBuffPositiveIncreaseHealingEffects()
    {
    }

    /// <summary>
    /// Stores only the target; amount and turns come from __configure.
    /// </summary>
    private SpellIngredientBuffPositiveIncreaseHealingEffects(ISpellIngredient.TIngredient _ingredient)
    {
        mTarget = _ingredient.TargetEnum;
    }

    public override ISpellIngredient.eTeam Team
    {
        get { return ISpellIngredient.eTeam.E_MINE; }
    }

    public override ISpellIngredient.eType Type
    {
        get { return ISpellIngredient.eType.E_INCREASE_HEALING_EFFECTS; }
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
        get { return "TID_BATTLE_TEXT_INCREASE_HEALING_EFFECT"; }
    }

    /// <summary>
    /// Returns null unless the type string equals sName and __checkTargetsOr accepts the target
    /// against the six listed kinds.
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
        return new SpellIngredientBuffPositiveIncreaseHealingEffects(_ingredient);
    }

    protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
    {
        // Both keys must be present, or nothing is set and false is returned. Unlike the defense
        // buff there is no percentage form, so amount alone carries the effect.
        if (FileUtils.getParam(_params, "amount") != string.Empty && FileUtils.getParam(_params, "turns") != string.Empty)
        {
            mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
            mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
            // Both values are parsed before either update runs, so each skill-up sees the
            // configured number. For example, amount=0.2 and turns=2 enter __updateAmount as 0.2
            // and __updateTurns as 2.
            __updateAmount(_skillUps);
            __updateTurns(_skillUps);
            return true;
        }
        return false;
    }

    public override ISpellIngredient clone()
    {
        // Builds a blank instance and lets __clone copy the state.
        SpellIngredientBuffPositiveIncreaseHealingEffects ingredient = new SpellIngredientBuffPositiveIncreaseHealingEffects();
        return __clone(ingredient);
    }

    protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
    {
        // Unlike the defense, resistance and speed buffs, no rival flag is passed here.
        mAction.mLauncher.prepareCastIncreaseHealingEffects(mAction.mTargets, this, ref _receivers);
    }

    protected override void __executeIngredient()
    {
        mAction.mLauncher.castSpell(mAction.mTargets, true, true);
    }

    public override string getAction()
    {
        // The same castSpell call as __executeIngredient but with false as the second argument;
        // its string result is returned.
        return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
    }

    protected override bool __canExecute()
    {
        return true;
    }

    public override bool canUse(CharacterActions _character)
    {
        // Non-avatars are cast to Creature, which throws for any other type, and are refused while
        // they carry a block buff.
        if (!_character.IsAvatar)
        {
            Creature creature = (Creature)_character;
            if (creature.hasBlockBuff())
                return false;
        }
        return true;
    }
}
