/*
 * Defines the spell ingredient for the data name "phoenixSoul", usable only on the caster's own
 * side. getValidIngredient accepts an entry only if the name matches and the target kind is
 * allowed, and it keeps only the target kind. __configure must then fill in the amount and turns.
 * At cast time, __getReceivers asks the launcher to prepare receivers through
 * prepareCastPhoenixSoul, and __executeIngredient then runs castSpell on the same targets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Revival buff that lasts a number of turns, with an amount read from the data.
/// </summary>
public class SpellIngredientBuffPositivePhoenixSoul : ISpellIngredient
{
    public static readonly string sName="phoenixSoul";

    /// <summary>
    /// Only clone calls this; __clone copies the configured state into the blank instance.
    /// </summary>
    private SpellIngredientBuffPositivePhoenixSoul()
    {
    }

    private SpellIngredientBuffPositivePhoenixSoul(ISpellIngredient.TIngredient _ingredient)
    {
        mTarget = _ingredient.TargetEnum;
    }

    public override ISpellIngredient.eTeam Team
    {
        get { return ISpellIngredient.eTeam.E_MINE; }
    }

    public override ISpellIngredient.eType Type
    {
        get { return ISpellIngredient.eType.E_PHOENIX_SOUL; }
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
        get { return "TID_BATTLE_TEXT_PHOENIXSOUL"; }
    }

    /// <summary>
    /// Null for another ingredient name or a target kind outside the list.
    /// </summary>
    static public ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient)
    {
        // The comparison is exact and case-sensitive.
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
        return new SpellIngredientBuffPositivePhoenixSoul(_ingredient);
    }

    /// <summary>
    /// Both amount and turns must be present, or the entry is rejected and neither value is set.
    /// </summary>
    protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
    {
        // An empty value counts as missing. A present but malformed value makes Parse throw
        // instead of returning false.
        if (FileUtils.getParam(_params, "amount") != string.Empty && FileUtils.getParam(_params, "turns") != string.Empty)
        {
            mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
            // Unlike the amount, turns is parsed with the current culture.
            mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
            // Skill-ups are applied to the parsed base values.
            __updateAmount(_skillUps);
            // The amount is upgraded before the turns; both updates run before the method returns
            // true.
            __updateTurns(_skillUps);
            return true;
        }
        return false;
    }

    public override ISpellIngredient clone()
    {
        SpellIngredientBuffPositivePhoenixSoul ingredient = new SpellIngredientBuffPositivePhoenixSoul();
        return __clone(ingredient);
    }

    protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
    {
        // Unlike the defence, resistance and speed buffs, no rival-team flag is passed here.
        mAction.mLauncher.prepareCastPhoenixSoul(mAction.mTargets, this, ref _receivers);
    }

    protected override void __executeIngredient()
    {
        mAction.mLauncher.castSpell(mAction.mTargets, true, true);
    }

    public override string getAction()
    {
        // This is the same call as execution, but with the first flag false; the launcher's string
        // is returned.
        return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
    }

    protected override bool __canExecute()
    {
        return true;
    }

    /// <summary>
    /// Refused on creatures with blocked buffs; avatars always pass.
    /// </summary>
    public override bool canUse(CharacterActions _character)
    {
        if (!_character.IsAvatar)
        {
            // The cast throws InvalidCastException if a non-avatar character is not a Creature.
            Creature creature = (Creature)_character;
            if (creature.hasBlockBuff())
                return false;
        }
        return true;
    }
}
