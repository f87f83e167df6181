/*
 * Defines a turn-based positive buff that makes targets on the caster's side invincible for a
 * number of turns. getValidIngredient accepts data of type sName with one of six target kinds.
 * __configure needs only turns. __getReceivers has the launcher prepare invincibility receivers,
 * and castSpell carries out the action. It is the one buff here whose canUse imposes no
 * restriction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientBuffPositiveInvincible : ISpellIngredient
{
    /// <summary>
    /// Matched exactly, case-sensitively, against TIngredient.Type.
    /// </summary>
    public static readonly string sName="invincible";

    private SpellIngredientBuffPositiveInvincible()
    {
    }

    /// <summary>
    /// Records the target; turns are set by __configure.
    /// </summary>
    private SpellIngredientBuffPositiveInvincible(ISpellIngredient.TIngredient _ingredient)
    {
        mTarget = _ingredient.TargetEnum;
    }

    public override ISpellIngredient.eTeam Team
    {
        get { return ISpellIngredient.eTeam.E_MINE; }
    }

    public override ISpellIngredient.eType Type
    {
        get { return ISpellIngredient.eType.E_INVINCIBLE; }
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
        get { return "TID_BATTLE_TEXT_INVINCIBLE"; }
    }

    /// <summary>
    /// Yields null for another type string or for a target that __checkTargetsOr rejects against
    /// the six listed kinds.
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
        return new SpellIngredientBuffPositiveInvincible(_ingredient);
    }

    protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
    {
        // turns is the only parameter read; any amount in the data is ignored. Without turns false
        // is returned, and a non-integer value makes int.Parse throw. The count is parsed before
        // __updateTurns, so skill-ups act on it.
        if (FileUtils.getParam(_params, "turns") != string.Empty)
        {
            mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
            __updateTurns(_skillUps);
            return true;
        }
        return false;
    }

    public override ISpellIngredient clone()
    {
        // Starts from an empty instance so that __clone can copy the state into it.
        SpellIngredientBuffPositiveInvincible ingredient = new SpellIngredientBuffPositiveInvincible();
        return __clone(ingredient);
    }

    protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
    {
        // Unlike several sibling buffs, no rival flag is passed to the launcher.
        mAction.mLauncher.prepareCastInvicible(mAction.mTargets, this, ref _receivers);
    }

    protected override void __executeIngredient()
    {
        mAction.mLauncher.castSpell(mAction.mTargets, true, true);
    }

    public override string getAction()
    {
        // Same call as __executeIngredient except the second argument is false; the resulting
        // string is returned.
        return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
    }

    protected override bool __canExecute()
    {
        return true;
    }

    /// <summary>
    /// No avatar or block-buff check: any character, including one with a block buff, may use it.
    /// </summary>
    public override bool canUse(CharacterActions _character)
    {
        return true;
    }
}
