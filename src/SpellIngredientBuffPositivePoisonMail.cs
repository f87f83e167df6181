/*
 * Defines a turn-based positive buff that gives targets on the caster's side a poison mail. It
 * carries two sets of values: a main amount and turns, and a second turn count and amount read
 * from poisonTurns and amount2. getValidIngredient accepts data of type sName with an allowed
 * target. __configure requires all four keys, and the launcher prepares receivers before castSpell
 * runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientBuffPositivePoisonMail : ISpellIngredient
{
    /// <summary>
    /// Data must use exactly this type key.
    /// </summary>
    public static readonly string sName="poisonMail";

    private SpellIngredientBuffPositivePoisonMail()
    {
    }

    /// <summary>
    /// Only the target is copied; all four numbers come from __configure.
    /// </summary>
    private SpellIngredientBuffPositivePoisonMail(ISpellIngredient.TIngredient _ingredient)
    {
        mTarget = _ingredient.TargetEnum;
    }

    public override ISpellIngredient.eTeam Team
    {
        get { return ISpellIngredient.eTeam.E_MINE; }
    }

    public override ISpellIngredient.eType Type
    {
        get { return ISpellIngredient.eType.E_POISON_MAIL; }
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
        get { return "TID_BATTLE_TEXT_POISONMAIL"; }
    }

    /// <summary>
    /// Null when the type is not sName or __checkTargetsOr rejects the target against the six
    /// listed kinds.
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
        return new SpellIngredientBuffPositivePoisonMail(_ingredient);
    }

    protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
    {
        // All four keys must be present or false is returned with nothing parsed. A bad number in
        // any of them makes Parse throw.
        if (FileUtils.getParam(_params, "amount") != string.Empty && FileUtils.getParam(_params, "turns") != string.Empty && FileUtils.getParam(_params, "poisonTurns") != string.Empty && FileUtils.getParam(_params, "amount2") != string.Empty)
        {
            mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
            mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
            // mSecTurns and mSecAmount are stored as read; no update call is applied to them here.
            mSecTurns = int.Parse(FileUtils.getParam(_params, "poisonTurns"));
            mSecAmount = float.Parse(FileUtils.getParam(_params, "amount2"), System.Globalization.CultureInfo.InvariantCulture);
            // Skill-ups run on the positive amount and turns before the sign change.
            __updateAmount(_skillUps);
            __updateTurns(_skillUps);
            // The sign flips after __updateAmount, so whatever it produced is negated. For
            // example, amount=10 left unchanged by skill-ups is stored as -10. Moving this line
            // above the update would change what the skill-ups see.
            mAmount *= -1;
            return true;
        }
        return false;
    }

    public override ISpellIngredient clone()
    {
        // An empty instance that __clone fills with the state.
        SpellIngredientBuffPositivePoisonMail ingredient = new SpellIngredientBuffPositivePoisonMail();
        return __clone(ingredient);
    }

    protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
    {
        // No rival flag is passed; the launcher receives only the targets, this ingredient and the
        // receiver map.
        mAction.mLauncher.prepareCastPoisonMail(mAction.mTargets, this, ref _receivers);
    }

    protected override void __executeIngredient()
    {
        mAction.mLauncher.castSpell(mAction.mTargets, true, true);
    }

    public override string getAction()
    {
        // Returns the string from castSpell with false as the second argument, where
        // __executeIngredient passes true.
        return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
    }

    protected override bool __canExecute()
    {
        return true;
    }

    public override bool canUse(CharacterActions _character)
    {
        // Avatars are always allowed. Other characters are cast to Creature, which throws if they
        // are not one, and are blocked by a block buff.
        if (!_character.IsAvatar)
        {
            Creature creature = (Creature)_character;
            if (creature.hasBlockBuff())
                return false;
        }
        return true;
    }
}
