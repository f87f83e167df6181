/*
 * Defines the abstract base for spell ingredients: single effects that a spell definition lists
 * and that run against chosen creatures in battle. addIngredients reads numbered ingredient
 * entries from a definition node and passes each one to the registered factories, and the first
 * factory that accepts an entry produces the object. configure then parses that object's
 * comma-separated parameters and applies skill-ups. At cast time createAction picks target
 * creatures from the UI scene and stores them in a TAction, and repeated update calls start,
 * execute and finish that action. The nested TStatModifier lets the launcher carry a temporary
 * stat boost while receivers are gathered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Subclasses supply the identity properties, the parameter parsing in __configure and the effect
/// itself; the base class wraps them with the probability roll, condition checks and action
/// bookkeeping.
/// </summary>
public abstract class ISpellIngredient
{
    #region enums

    public enum eUpdateType {E_INSTANT, E_TURNS, E_AMOUNT, E_TURNS_AND_AMOUNT, E_TURNS_AND_NO_AMOUNT};

    /// <summary>
    /// IsPositive, IsNegative and getBuffIcons read the family; only the two buff families produce
    /// an icon in getBuffIcons.
    /// </summary>
    public enum eFamily
    {
        E_INSTANT,
        E_CAST_POSITIVE,
        E_CAST_NEGATIVE,
        E_BUFF_POSITIVE,
        E_BUFF_NEGATIVE
    }

    /// <summary>
    /// Ordered list of factories, one per concrete ingredient; addIngredients tries them in list
    /// order for each definition entry.
    /// </summary>
    private static List<Func<bool, TIngredient, ISpellIngredient>> sTypes;

    /// <summary>
    /// Team is relative to the launcher. createAction treats every value except E_MINE as the
    /// launcher's opposite side, while the static getTargets treats every value except E_RIVAL as
    /// the launcher's own side, so E_ALL resolves to different sides in the two methods.
    /// </summary>
    public enum eTeam
    {
        E_RIVAL,
        E_MINE,
        E_ALL,
        E_ERROR//EVIL!!!
    }

    /// <summary>
    /// Each subclass reports one of these through the abstract Type property; IsPositive and
    /// IsNegative single out E_SACRIFICE.
    /// </summary>
    public enum eType
    {
        // Attacks
        E_ATTACK,
        E_TEAM_UP,
        E_CAST_SPELL,

        // Positive magic.
        E_HEAL,
        E_CLEAN, // Clean buffs
        E_INCREASE_BUFF_DURATION, // If spell type is BUFF
        E_RESET_COOLDOWN, // Reset actual cooldown
        E_DECREASE_COOLDOWN, // Decreases actuall cooldown of spell
        E_SACRIFICE, // You sacrifice a % of your energy to increase the % of a target
        E_MATCH_HP, // Swaps life percentage between target and you
        E_REVIVE,
        E_RETURN, // Ally goes back to his bar
        E_LIFE_STEAL_INSTANT ,
        E_FILL_BAR,
        E_CAST_RANDOM_ALLY,

        //Positive Buffs
        E_INCREASE_CRITICAL_CHANCE,
        E_INCREASE_CRITICAL_DAMAGE,
        E_INCREASE_ATTACK,
        E_INCREASE_DEFENSE,
        E_INCREASE_SPEED,
        E_INCREASE_ACCURACY,
        E_INCREASE_RESISTANCE,
        E_REGEN,
        E_LIFE_STEAL,
        E_IMMUNE_TO_ALL,
        E_IMMUNE_TO_X,
        E_INVINCIBLE,
        E_THORN_MAIL,
        E_POISON_MAIL,
        E_REFLECT_DAMAGE,
        E_COUNTER_ATTACK,
        E_SHIELD,
        E_INCREASE_HEALING_EFFECTS,
        E_ELEMENTAL_ATTACK,
        E_ELEMENTAL_DEFENSE,
        E_AVOID_DAMAGE,
        E_AVOID_DEATH,
        E_HUMAN_SHIELD,
        E_PHOENIX_SOUL,
        E_PROTECTIVE_MARK,
        E_DECREASE_CHANCE_RECEIVE_CRITICAL,

        // Negative magic
        E_PURGE, // Clean enemy buffs
        E_EXPLODE,
        E_BLOW,
        E_INCREASE_DEBUFF_DURATION, // If spell type is DEBUFF
        E_UNFILL_BAR,
        E_STEAL_BAR,
        E_INCREASE_COOLDOWN,
        E_ACTIVATE_COOLDOWN,
        E_TRANSFER_DEBUFF,
        E_STEAL_BUFF,
        E_CAST_RANDOM_ENEMY,

        //Negative debuffs
        E_BOMB,
        E_DECREASE_CRITICAL_CHANCE,
        E_DECREASE_CRITICAL_DAMAGE,
        E_DECREASE_ATTACK,
        E_DECREASE_DEFENSE,
        E_DECREASE_SPEED,
        E_DECREASE_ACCURACY,
        E_DECREASE_RESISTANCE,
        E_POISON,
        E_BLOCK_BUFF,
        E_BLOCK_HEAL,
        E_BLOCK_REVIVE,
        E_SLEEP,
        E_STUN,
        E_FROST,
        E_FEAR,
        E_STONE,
        E_PARALYZE,
        E_CONFUSE,
        E_HUNTING_MARK,
        E_BLIND,
        E_MUTE,
        E_TAUNT,
        E_INCREASE_CHANCE_RECEIVE_CRITICAL,

        E_ERROR //EVIL ALERT!!!1 1
    };

    #endregion

    /// <summary>
    /// Runs once, before the first use of the class, so sTypes is filled before addIngredients can
    /// read it.
    /// </summary>
    static ISpellIngredient()
    {
        sTypes = new List<Func<bool, TIngredient, ISpellIngredient>>();

        // Registration order is match priority: addIngredients stops at the first factory that
        // returns a non-null ingredient, so if two factories would accept the same entry, the one
        // registered earlier wins.
        sTypes.Add(SpellIngredientAttackAttack.getValidIngredient);
        sTypes.Add(SpellIngredientAttackTeamUp.getValidIngredient);
        sTypes.Add(SpellIngredientAttackCastSpell.getValidIngredient);

        sTypes.Add(SpellIngredientCastPositiveHeal.getValidIngredient);
        sTypes.Add(SpellIngredientCastPositiveClean.getValidIngredient);
        sTypes.Add(SpellIngredientCastPositiveIncreaseBuffDuration.getValidIngredient);
        sTypes.Add(SpellIngredientCastPositiveResetCooldown.getValidIngredient);
        sTypes.Add(SpellIngredientCastPositiveDecreaseCooldown.getValidIngredient);
        sTypes.Add(SpellIngredientCastPositiveSacrifice.getValidIngredient);
        sTypes.Add(SpellIngredientCastPositiveMatchHP.getValidIngredient);
        sTypes.Add(SpellIngredientCastPositiveRevive.getValidIngredient);
        sTypes.Add(SpellIngredientCastPositiveReturn.getValidIngredient);
		sTypes.Add(SpellIngredientCastPositiveLifeStealInstant.getValidIngredient);
        sTypes.Add(SpellIngredientCastPositiveFillBar.getValidIngredient);
        sTypes.Add(SpellIngredientCastNegativeCastRandomAlly.getValidIngredient);

        sTypes.Add(SpellIngredientBuffPositiveIncreaseCriticalChance.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveIncreaseCriticalDamage.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveIncreaseAttack.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveIncreaseDefense.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveIncreaseSpeed.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveIncreaseAccuracy.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveIncreaseResistance.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveRegen.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveLifeSteal.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveImmuneToAll.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveImmuneToX.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveInvincible.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveThornMail.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositivePoisonMail.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveReflectDamage.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveCounterAttack.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveShield.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveIncreaseHealingEffects.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveElementalAttack.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveElementalDefense.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveAvoidDamage.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveAvoidDeath.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveHumanShield.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositivePhoenixSoul.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveProtectiveMark.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveDecreaseChanceReceiveCritical.getValidIngredient);
        
        sTypes.Add(SpellIngredientCastNegativeExplode.getValidIngredient);
        sTypes.Add(SpellIngredientCastNegativeBlow.getValidIngredient);
        sTypes.Add(SpellIngredientCastNegativeIncreaseDebuffDuration.getValidIngredient);
        sTypes.Add(SpellIngredientBuffPositiveIncreaseDefense.getValidIngredient);
        sTypes.Add(SpellIngredientCastNegativePurge.getValidIngredient);
        sTypes.Add(SpellIngredientCastNegativeUnfillBar.getValidIngredient);
        sTypes.Add(SpellIngredientCastNegativeStealBar.getValidIngredient);
        sTypes.Add(SpellIngredientCastNegativeIncreaseCooldown.getValidIngredient);
        sTypes.Add(SpellIngredientCastNegativeActivateCooldown.getValidIngredient);
        sTypes.Add(SpellIngredientCastNegativeTransferDebuff.getValidIngredient);
        sTypes.Add(SpellIngredientCastNegativeStealBuff.getValidIngredient);
        sTypes.Add(SpellIngredientCastNegativeCastRandomEnemy.getValidIngredient);
        
        sTypes.Add(SpellIngredientDebuffNegativeBomb.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeDecreaseCriticalChance.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeDecreaseCriticalDamage.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeDecreaseAttack.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeDecreaseDefense.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeDecreaseSpeed.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeDecreaseAccuracy.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeDecreaseResistance.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativePoison.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeBlockBuff.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeBlockHeal.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeBlockRevive.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeSleep.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeStun.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeFrost.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeFear.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeStone.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeParalyze.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeConfuse.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeHuntingMark.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeBlind.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeMute.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeTaunt.getValidIngredient);
        sTypes.Add(SpellIngredientDebuffNegativeIncreaseChanceReceiveCritical.getValidIngredient);
    }

    #region class members
    
    /// <summary>
    /// Target mode that createAction switches on to choose creatures.
    /// </summary>
    protected TIngredient.eTarget mTarget;
    /// <summary>
    /// The numeric fields below are filled by subclasses in __configure and raised by the __update*
    /// skill-up helpers; __clone copies all of them.
    /// </summary>
    protected float mAmount = 0.0f;
    protected float mPercentage = 0.0f;
    protected int mTurns = 0;
    protected int mSecTurns = 0;
    protected float mSecAmount = 0.0f;
    protected Creature mTargetCharacter;
    /// <summary>
    /// Set by a successful createAction and cleared by removeAction or by the update call that sees
    /// the action finished; getReceivers, isExecutable and __execute dereference it, so they need a
    /// live action.
    /// </summary>
    protected TAction mAction = null;
    protected string mAnimation;

    protected string mIngredients;
    protected List<GameObject> mTargets;

    /// <summary>
    /// Assigned from the definition in addIngredients; when false, appliesTo skips the status test
    /// entirely.
    /// </summary>
    protected bool mPermanent = false;

    public enum eStatusCondition { ALWAYS, HP_BELOW_X, HP_ABOVE_X, HAS_BUFF, HAS_DEBUFF, NEVER };
    /// <summary>
    /// Parsed by strToStatusCondition and read only by appliesTo, and only for permanent
    /// ingredients.
    /// </summary>
    protected eStatusCondition mStatus;

    /// <summary>
    /// Checked by isExecutable against the current action's launcher and tapped target.
    /// </summary>
    protected Spell.eLaunchCondition mLaunchCondition;
    /// <summary>
    /// Holds the result of __configure; while it is false, __execute only marks the action
    /// finished.
    /// </summary>
    protected bool mConfigured = false;

    /// <summary>
    /// Raw comma-separated parameter string. getReceivers, isExecutable and appliesTo (for
    /// permanent ingredients) split it again to look up keys such as hp, effect, incStat and
    /// incBase, so configure must have stored it before they run.
    /// </summary>
    protected string mParams;
    
    #endregion

    #region abstract methods

    public abstract eTeam Team { get; }
    public abstract eType Type { get; }
    public abstract eUpdateType UpdateType { get; }
    public abstract bool Groupable { get; }
    public abstract bool KeepOnlyLatest { get; }
    public abstract string Name { get; }
    public abstract eFamily Family { get; }    

    /// <summary>
    /// Receives the parameters already split on commas; the returned value becomes mConfigured and
    /// gates both execution and the probability setup in configure.
    /// </summary>
    protected abstract bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps);
    public abstract ISpellIngredient clone();    
    public abstract bool canUse(CharacterActions _character);

    public abstract string getAction();
    /// <summary>
    /// __execute calls __canExecute first and calls __executeIngredient only after the probability
    /// roll passes; getReceivers wraps __getReceivers in the launcher's stat modifier.
    /// </summary>
    protected abstract bool __canExecute();
    protected abstract void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers);
    protected abstract void __executeIngredient();

    #endregion

    #region auxiliary methods

    /// <summary>
    /// Matching ignores case, so "HpBelow" gives HP_BELOW_X. Null, empty and unknown strings all
    /// give NEVER, which appliesTo answers with false.
    /// </summary>
    protected static eStatusCondition strToStatusCondition(string str)
    {

        if (! string.IsNullOrEmpty(str))
        {
            str = str.ToLower();
            switch (str)
            {
                case "always": return eStatusCondition.ALWAYS;
                case "hpbelow": return eStatusCondition.HP_BELOW_X;
                case "hpabove": return eStatusCondition.HP_ABOVE_X;
                case "hasbuff": return eStatusCondition.HAS_BUFF;
                case "hasdebuff": return eStatusCondition.HAS_DEBUFF;
            }
        }
        
        return eStatusCondition.NEVER;
          
    }

    #endregion

    #region class properties

    /// <summary>
    /// Defaults to an empty string; subclasses override it to supply their own text identifier.
    /// </summary>
    public virtual string TIDFeedbackText {
        get { return string.Empty; }
    }

    public bool Configured { get { return mConfigured; } }

    /// <summary>
    /// True while an action is pending, from createAction until update clears it or removeAction is
    /// called.
    /// </summary>
    public bool Updating { get { return mAction != null; } }
    public TIngredient.eTarget Target { get { return mTarget; } }
    public List<GameObject> Targets { get { return mTargets; } }

    public bool Permanent { get { return mPermanent; } }
    public eStatusCondition Status { get { return mStatus; } }
    public Spell.eLaunchCondition LaunchCondition { get { return mLaunchCondition; } }

    /// <summary>
    /// E_SACRIFICE counts as negative whatever its family, so a sacrifice in a positive family
    /// reports IsPositive false and IsNegative true; no ingredient can report both as true.
    /// </summary>
    public bool IsPositive { get { return ((Family == eFamily.E_BUFF_POSITIVE || Family == eFamily.E_CAST_POSITIVE) && Type != eType.E_SACRIFICE); } }
    public bool IsNegative { get { return (Family == eFamily.E_BUFF_NEGATIVE || Family == eFamily.E_CAST_NEGATIVE || Type == eType.E_SACRIFICE); } }

    public float Amount { get { return mAmount; } set { mAmount = value; } }
    public float Percentage { get { return mPercentage; } set { mPercentage = value; } }
    /// <summary>
    /// Unlike IsNegative, this looks only at the sign of the configured numbers: an amount of -10
    /// makes it true whatever the family.
    /// </summary>
    public bool isNegative { get { return (mAmount < 0 || mPercentage < 0); } }
    public float Probability { get { return mProbability; } }
    public Creature TargetCharacter { get { return mTargetCharacter; } set { mTargetCharacter = value; } }
    public int Turns { get { return mTurns; } set { mTurns = value; } }
    public int SecTurns { get { return mSecTurns; } }
    public float SecAmount { get { return mSecAmount; } }
    public string Ingredients { get { return mIngredients; } }
    public bool CanSubstractOnThisTurn { get { return mCanSubstractOnThisTurn; } set { mCanSubstractOnThisTurn = value; } }

    /// <summary>
    /// Returns null when no action is pending.
    /// </summary>
    public CharacterActions getLauncher()
    {
        if (mAction != null)
        {
            return mAction.mLauncher;
        }

        return null;
    }

    /// <summary>
    /// Builds a fresh list of GameObjects from the action's creatures on each call; returns null
    /// when there is no action or the action has no target list.
    /// </summary>
    public List<GameObject> getTargets()
    {
        if (mAction != null && mAction.mTargets != null)
        {
            List<GameObject> array = new List<GameObject>();

            foreach (Creature creature in mAction.mTargets)
            {
                array.Add(creature.gameObject);
            }

            return array;
        }

        return null;
    }

    /// <summary>
    /// The default of 1 means the roll in __execute always passes; configure replaces it only when
    /// the parameters contain a prob key.
    /// </summary>
    protected float mProbability = 1;
    protected bool mCanSubstractOnThisTurn = true;

    #endregion

    #region class methods

    /// <summary>
    /// Appends one ingredient to _ingredients (creating the list when it is null) for each
    /// definition entry that some factory accepts; with a null _defNode, nothing is added.
    /// </summary>
    public static void addIngredients(bool _asAvatar, ref List<ISpellIngredient> _ingredients, DefinitionNode _defNode)
    {
        if(_ingredients == null)
        {
            _ingredients = new List<ISpellIngredient>();
        }

        if (_defNode != null)
        {
            List<TIngredient> aux = new List<TIngredient>();

            // Entries are keyed ingredient0, ingredient1 and so on, each needing a matching
            // ...Target key. The loop stops at the first index that lacks either key, so with
            // entries 0, 1 and 3 present, only 0 and 1 are read.
            for (int i = 0; i < 999; i++)
            {
                if (_defNode.Has("ingredient" + i.ToString()) && _defNode.Has("ingredient" + i.ToString() + "Target"))
                {
                    bool isPermanent = false;
                    string status = string.Empty;
                    string launchCondition = string.Empty;
                
                    // Status, Permanent and Condition are optional: missing keys leave an empty
                    // status (parsed later as NEVER), false and an empty launch condition.
                    if(_defNode.Has("ingredient" + i.ToString() + "Status"))
                    {
                        status = _defNode.Get("ingredient" + i.ToString() + "Status");
                    }

                    if(_defNode.Has("ingredient" + i.ToString() + "Permanent"))
                    {
                        isPermanent = _defNode.GetAsBool("ingredient" + i.ToString() + "Permanent", false);
                    }

                    if (_defNode.Has("ingredient" + i.ToString() + "Condition"))
                    {
                        launchCondition = _defNode.Get("ingredient" + i.ToString() + "Condition");
                    }

                    aux.Add(new TIngredient(_defNode.Get("ingredient" + i.ToString()), _defNode.Get("ingredient" + i.ToString() + "Target"), status, isPermanent, launchCondition));
                }
                else
                {
                    break;
                }
            }

            // The second pass drops entries whose target text maps to E_ERROR. An entry that no
            // factory accepts is also dropped, without any message.
            foreach (TIngredient ingredient in aux)
            {
                TIngredient.eTarget target = TIngredient.targetStrToEnum(ingredient.Target);

                if (target != TIngredient.eTarget.E_ERROR)
                {
                    foreach (Func<bool, TIngredient, ISpellIngredient> f in sTypes)
                    {
                        ISpellIngredient spellIngredient = f(_asAvatar, ingredient);

                        if (spellIngredient != null)
                        {
                            // The definition-level flags are assigned here after the factory has
                            // returned, so they do not depend on the factory.
                            spellIngredient.mPermanent = ingredient.Permanent;
                            spellIngredient.mStatus = strToStatusCondition(ingredient.Status);
                            spellIngredient.mLaunchCondition = Spell.strToLaunchCondition(ingredient.LaunchCondition);

                            _ingredients.Add(spellIngredient);
                            break;
                        }
                    }
                }                
            }
        }
    }

    /// <summary>
    /// Returns true when _compareTarget equals any of the listed targets, and false for a null or
    /// empty list. For example, E_SELF against (E_ONE, E_SELF) is true.
    /// </summary>
    protected static bool __checkTargetsOr(TIngredient.eTarget _compareTarget, params TIngredient.eTarget[] _targets)
    {
        if (_targets != null)
        {
            foreach (TIngredient.eTarget target in _targets)
            {
                if (target == _compareTarget)
                {
                    return true;
                }
            }
        }        

        return false;
    }

    /// <summary>
    /// A null string leaves the ingredient unconfigured and leaves mParams unset.
    /// </summary>
    public virtual void configure(string _params, List<ISpellIngredientSkillUp> _skillUps)
    {
        if (_params != null)
        {
            // Split does not trim, so "amount=5, prob=0.5" keeps the leading space in its second
            // piece.
            string[] _parsedParams = _params.Split(',');
            Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Configuring ingrefient <color=#ffffff>" + Type + "</color>");

            mConfigured = __configure(_parsedParams, _skillUps);

            // Stored even when __configure fails, so later key lookups still have the raw string.
            mParams = _params;

            // The probability is read only for a configured ingredient that has a prob key, using
            // the invariant culture so "0.5" parses the same in every locale. Skill-up probability
            // bonuses are then added on top: prob=0.5 plus one E_PROBABILITY skill-up of 0.1 gives
            // 0.6.
            if (mConfigured && FileUtils.getParam(_parsedParams, "prob") != string.Empty)
            {
                mProbability = float.Parse(FileUtils.getParam(_parsedParams, "prob"), System.Globalization.CultureInfo.InvariantCulture);
                __updateProbability(_skillUps);
            }
        }
    }

    /// <summary>
    /// Copies the base configuration onto a new instance created by a subclass. Runtime fields that
    /// are not listed, such as mAction and mTargetCharacter, keep the new instance's values, so a
    /// clone starts with no pending action.
    /// </summary>
    protected ISpellIngredient __clone(ISpellIngredient _cloned)
    {
        _cloned.mLaunchCondition = this.mLaunchCondition;        
        _cloned.mStatus = this.mStatus;
        _cloned.mPermanent = this.mPermanent;
        _cloned.mTarget = this.mTarget;
        _cloned.mAmount = this.mAmount;
        _cloned.mSecAmount = this.mSecAmount;        
        _cloned.mPercentage = this.mPercentage;
        _cloned.mTurns = this.mTurns;
        _cloned.mSecTurns = this.mSecTurns;                
        _cloned.mAnimation = this.mAnimation;
        _cloned.mConfigured = this.mConfigured;
        _cloned.mProbability = this.mProbability;
        _cloned.mIngredients = this.mIngredients;

        return _cloned;
    }

    /// <summary>
    /// Needs a pending action (from createAction) and stored parameters. For a creature launcher,
    /// the incStat and incBase parameters are installed as a stat modifier only for the duration of
    /// __getReceivers; it is removed right after, so only receiver gathering sees the boosted stat.
    /// Avatar launchers skip the modifier.
    /// </summary>
    public void getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
    {
        string[] _parsedParams = mParams.Split(',');

        if (!mAction.mLauncher.IsAvatar)
        {
            mAction.setStatModifier(_parsedParams);
        }

        __getReceivers(ref _receivers);

        mAction.removeStatModifier();     
    }

    /// <summary>
    /// Runs the effect only when the ingredient is configured, the launcher exists and is alive,
    /// the action has a target list and the subclass's __canExecute agrees; in every other case the
    /// action is simply marked finished.
    /// </summary>
    protected void __execute()
    {
        if (mConfigured && mAction.mLauncher != null && !mAction.mLauncher.IsDead && mAction.mTargets != null && __canExecute())
        {
            // With mProbability 0.3, the effect runs when the random value in 0 to 1 is at most
            // 0.3, about three times in ten. A value of 1 or more always runs, and 0 or less never
            // runs.
            if (mProbability > 0 && UnityEngine.Random.Range(0.0f, 1.0f) <= mProbability)
                __executeIngredient();
            else
            {
                mAction.mState = TAction.eState.E_FINISHED;
            }
        }
        else
        {            
            mAction.mState = TAction.eState.E_FINISHED;
        }
    }

    /// <summary>
    /// Uses the launcher's IsEnemy as the side flag; returns null when no action is pending.
    /// </summary>
    public List<GameObject> getInGameTargets()
    {
        if (getLauncher() != null)
        {
            return getTargets(getLauncher().IsEnemy, Team);
        }

        return null;
    }

    /// <summary>
    /// The side is chosen relative to _asEnemy: E_RIVAL gives the other side's list and any other
    /// team gives the caller's own list. For example, an enemy launcher with E_RIVAL gets Allies.
    /// Without a UI screen, the result is a new empty list.
    /// </summary>
    public static List<GameObject> getTargets(bool _asEnemy, eTeam _team)
    {
        if (!ScreenManager.Instance.exists("UI"))
        {
            return new List<GameObject>();
        }

        ScreenUI ui = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI).GetComponent<ScreenUI>();

        if (_asEnemy)
        {
            if (_team == eTeam.E_RIVAL)
            {
                return ui.GameScene.Allies;
            }
            else
            {
                return ui.GameScene.Enemies;
            }
        }
        else
        {
            if (_team == eTeam.E_RIVAL)
            {
                return ui.GameScene.Enemies;
            }
            else
            {
                return ui.GameScene.Allies;
            }
        }
    }

    /// <summary>
    /// Chooses creatures for the current target mode and, if at least one is chosen, stores a new
    /// TAction in place of any pending one. It returns false for a null launcher, a missing UI
    /// screen or an empty selection.
    /// </summary>
    public bool createAction(CharacterActions _launcher, Creature _tappedTarget = null)
    {
        if (_launcher != null)
        {
            if (!ScreenManager.Instance.exists("UI"))
            {
                return false;
            }

            ScreenUI _ui = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI).GetComponent<ScreenUI>();

            List<GameObject> targets = null;

            bool enemy;
            
            // E_MINE takes the launcher's own side and every other team takes the opposite side;
            // enemy records whether the chosen list is the Enemies list.
            if (Team == eTeam.E_MINE)
            {
                if (_launcher.IsEnemy)
                {
                    targets = _ui.GameScene.Enemies;
                    enemy = true;
                }
                else
                {
                    targets = _ui.GameScene.Allies;
                    enemy = false;
                }
            }
            else
            {
                if (_launcher.IsEnemy)
                {
                    targets = _ui.GameScene.Allies;
                    enemy = false;
                }
                else
                {
                    targets = _ui.GameScene.Enemies;
                    enemy = true;
                }
            }

            if (targets != null)
            {
                bool bAll = false;
                List<Creature> targeted = new List<Creature>();

                // Target modes without a case, E_AVATAR and E_ERROR, choose nothing, so
                // createAction returns false.
                switch (mTarget)
                {
                    case TIngredient.eTarget.E_ALL: 
                        bAll = true;
                        for (int i = 0; i < targets.Count; i++)
                            targeted.Add(targets[i].GetComponent<Creature>());
                        break;
                    // The creature that selectAliveCharacter returns is added as it is, without
                    // any further check here.
                    case TIngredient.eTarget.E_RANDOM:
                        targeted.Add(_ui.GameScene.selectAliveCharacter(targets).GetComponent<Creature>());
                        break;
                    case TIngredient.eTarget.E_ONE:
                        if (_tappedTarget != null)
                        {
                            targeted.Add(_tappedTarget);
                        }
                        break;
                    // The launcher is added directly rather than taken from targets, so this works
                    // whichever side Team selected; an avatar launcher chooses nothing.
                    case TIngredient.eTarget.E_SELF:
                        if (!_launcher.IsAvatar)
                        {
                            targeted.Add((Creature) _launcher);
                        }
                        break;
                    // Keeps every creature except the tapped one: four creatures with one tapped
                    // give three. With no tapped creature, all of them are kept. Avatar launchers
                    // choose nothing.
                    case TIngredient.eTarget.E_ALL_MINUS_ONE:
                        if (!_launcher.IsAvatar)
                        {
                            for (int i = 0; i < targets.Count; i++)
                            {
                                if (_tappedTarget != targets[i].GetComponent<Creature>())
                                {
                                    targeted.Add(targets[i].GetComponent<Creature>());
                                }
                            }
                        }
                        break;
                    // A tapped creature equal to the launcher is excluded; a null tapped creature
                    // picks nothing.
                    case TIngredient.eTarget.E_ONE_MINUS_SELF:
                        if (!_launcher.IsAvatar && _tappedTarget != null && _launcher != _tappedTarget)
                        {
                            targeted.Add(_tappedTarget);
                        }
                        break;
                    // Excludes only the launcher, so when Team selects the opposite side, the
                    // whole list is kept.
                    case TIngredient.eTarget.E_ALL_MINUS_SELF:
                        if (!_launcher.IsAvatar)
                        {
                            for (int i = 0; i < targets.Count; i++)
                            {
                                if (_launcher != targets[i].GetComponent<Creature>())
                                {
                                    targeted.Add(targets[i].GetComponent<Creature>());
                                }
                            }
                        }
                        break;                    
                }

                if (targeted != null && targeted.Count > 0)
                {
                    // The tapped creature travels with the action as its targeted target;
                    // isExecutable and the stat modifier read it from there.
                    mAction = new TAction(_launcher, targeted, _tappedTarget, enemy, Team, bAll);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Drops any pending action without finishing it, so Updating becomes false at once.
    /// </summary>
    public void removeAction()
    {
        mAction = null;
    }

    /// <summary>
    /// A non-permanent ingredient applies to every creature. A permanent one applies according to
    /// mStatus, reading the hp fraction or effect name from the stored parameters; NEVER and any
    /// unlisted status give false.
    /// </summary>
    public bool appliesTo(Creature creature)
    {
        if(! Permanent)
        {
            return true;
        }

        string[] _parsedParams = mParams.Split(',');

        if(mStatus.Equals(eStatusCondition.ALWAYS))
        {
            return true;
        }

        if (mStatus.Equals(eStatusCondition.HP_ABOVE_X))
        {
            // The creature's Life to TotalLife ratio is compared with hp as a fraction, and both
            // tests are strict: a ratio of 0.4 with hp=0.5 passes HP_BELOW_X and fails HP_ABOVE_X,
            // while a ratio exactly equal to hp fails both.
            return ((creature.Life / creature.TotalLife) > float.Parse(FileUtils.getParam(_parsedParams, "hp"), System.Globalization.CultureInfo.InvariantCulture));
        }

        if (mStatus.Equals(eStatusCondition.HP_BELOW_X))
        {
            return ((creature.Life / creature.TotalLife) < float.Parse(FileUtils.getParam(_parsedParams, "hp"), System.Globalization.CultureInfo.InvariantCulture));
        }

        if (mStatus.Equals(eStatusCondition.HAS_BUFF))
        {
            return creature.hasBuffs(FileUtils.getParam(_parsedParams, "effect"));
        }

        if (mStatus.Equals(eStatusCondition.HAS_DEBUFF))
        {
            return creature.hasDebuffs(FileUtils.getParam(_parsedParams, "effect"));
        }

        return false;         
    }

    /// <summary>
    /// Checks the launch condition against the pending action, so a live action and stored
    /// parameters are required. Conditions with no case below pass.
    /// </summary>
    public bool isExecutable()
    {
        //get the parameters
        string[] _parsedParams = mParams.Split(',');

        switch (mLaunchCondition)
        {
            case Spell.eLaunchCondition.AFTER_ATTACK_IS_CRITICAL:
                // Delegates to the hit manager's record of a pending critical attack by this
                // action's launcher.
                return CharacterHitManager.Instance.isCriticalAttackPending(getLauncher());

            case Spell.eLaunchCondition.TARGET_HP_ABOVE:
                // Unlike appliesTo, the HP tests here are inclusive (>= and <=), so a ratio
                // exactly equal to hp passes both. Both cases read the tapped target directly and
                // expect the action to carry one.
                return ((mAction.mTargetedTarget.Life / mAction.mTargetedTarget.TotalLife) >= float.Parse(FileUtils.getParam(_parsedParams, "hp"), System.Globalization.CultureInfo.InvariantCulture));

            case Spell.eLaunchCondition.TARGET_HP_BELOW:
                return ((mAction.mTargetedTarget.Life / mAction.mTargetedTarget.TotalLife) <= float.Parse(FileUtils.getParam(_parsedParams, "hp"), System.Globalization.CultureInfo.InvariantCulture));

            case Spell.eLaunchCondition.TARGET_HAS_BUFF_DEBUFF:
                return (mAction.mTargetedTarget != null && (mAction.mTargetedTarget.hasBuffs(FileUtils.getParam(_parsedParams, "effect")) || mAction.mTargetedTarget.hasDebuffs(FileUtils.getParam(_parsedParams, "effect"))));

            case Spell.eLaunchCondition.SELF_HAS_BUFF_DEBUFF:
                // The exact type comparison means an avatar launcher, or a launcher whose runtime
                // type is a subclass of Creature, fails every SELF_* condition.
                if (mAction.mLauncher != null && mAction.mLauncher.GetType() == typeof(Creature))
                {
                    Creature va = (Creature) mAction.mLauncher;
                    return (va.hasBuffs(FileUtils.getParam(_parsedParams, "effect")) || va.hasDebuffs(FileUtils.getParam(_parsedParams, "effect")));
                }
                return false;

            case Spell.eLaunchCondition.TARGET_HAS_BUFF:
                return (mAction.mTargetedTarget != null && mAction.mTargetedTarget.hasBuffs(FileUtils.getParam(_parsedParams, "effect")));

            case Spell.eLaunchCondition.SELF_HAS_BUFF:
                if (mAction.mLauncher != null && mAction.mLauncher.GetType() == typeof(Creature))
                {
                    Creature va = (Creature)mAction.mLauncher;
                    return (va.hasBuffs(FileUtils.getParam(_parsedParams, "effect")));
                }
                return false;

            case Spell.eLaunchCondition.TARGET_HAS_DEBUFF:
                return (mAction.mTargetedTarget != null && mAction.mTargetedTarget.hasDebuffs(FileUtils.getParam(_parsedParams, "effect")));

            case Spell.eLaunchCondition.SELF_HAS_DEBUFF:
                if (mAction.mLauncher != null && mAction.mLauncher.GetType() == typeof(Creature))
                {
                    Creature va = (Creature)mAction.mLauncher;
                    return (va.hasDebuffs(FileUtils.getParam(_parsedParams, "effect")));
                }
                return false;

            default:
                return true;
        }
    }

    /// <summary>
    /// Buff families return one prefab path built from the icon that the icon manager lists for
    /// this ingredient's Name; every other family returns an empty list. Subclasses may override
    /// it.
    /// </summary>
    public virtual List<string> getBuffIcons()
    {
        List<string> icons = new List<string>();

        if(Family == eFamily.E_BUFF_POSITIVE || Family == eFamily.E_BUFF_NEGATIVE)
        {
            InGameIconsManager.TIconInfo info = InGameIconsManager.Instance.getBySpell(Name);
            icons.Add("UI/Prefabs/InGame/Icons Items/" + info.Icon);
        }

        return icons;
    }

    /// <summary>
    /// Floors at zero: with 1 turn left, decTurns(3) leaves 0.
    /// </summary>
    public void decTurns(int _amount = 1)
    {
        mTurns -= _amount;

        if (mTurns < 0)
        {
            mTurns = 0;
        }
        
        Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "<b><color=#ff00ff>Executing spell ability...</color></b>: <color=#eeeeee>Name: " + Type.ToString() + "</color> <color=#eeeeee>Turns: " + mTurns + "</color> ");
    }

    /// <summary>
    /// Adds with no upper limit.
    /// </summary>
    public void incTurns(int _amount = 1)
    {
        mTurns += _amount;
    }

    /// <summary>
    /// Marks the action finished once the launcher, whether Avatar or Creature, reports that it is
    /// no longer updating.
    /// </summary>
    private void __update()
    {
        if (mAction.mLauncher.IsAvatar)
        {
            if (!((Avatar) mAction.mLauncher).Updating)
            {
                mAction.mState = TAction.eState.E_FINISHED;
            }
        }
        else
        {
            if (!((Creature)mAction.mLauncher).Updating)
            {
                mAction.mState = TAction.eState.E_FINISHED;
            }
        }
    }

    /// <summary>
    /// Drives the action as a small state machine. The first call moves it from E_NOT_STARTED to
    /// E_STARTED, executes it and checks the launcher; later calls recheck the launcher and clear
    /// mAction once the state is E_FINISHED. Even an action that finishes during the first call is
    /// cleared only on the next call.
    /// </summary>
    public void update()
    {
        if (mAction != null)
        {            
            if (mAction.mState == TAction.eState.E_NOT_STARTED)
            {
                mAction.mState = TAction.eState.E_STARTED;         
                __execute();
                __update();
            }
            else
            {
                __update();

                if (mAction.mState == TAction.eState.E_FINISHED)
                {
                    mAction = null;
                }
            }
        }
    }

    /// <summary>
    /// Adds every E_TURNS skill-up to mTurns, truncating each amount to an int first: skill-ups of
    /// 1.7 and 2.2 add 1 + 2 = 3 turns.
    /// </summary>
    protected void __updateTurns(List<ISpellIngredientSkillUp> _skillUps)
    {
        if (_skillUps != null)
        {
            foreach (ISpellIngredientSkillUp skill in _skillUps)
            {
                if (skill.Type.Equals(ISpellIngredientSkillUp.eType.E_TURNS))
                {
                    Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Addded skill up <color=#ffffff>E_TURNS</color> (Turns: " + ((int)skill.Amount).ToString() + ")");
                    mTurns += (int)skill.Amount;
                }
            }
        }                
    }

    /// <summary>
    /// Adds every E_AMOUNT skill-up to mAmount, so several skill-ups accumulate; a null list
    /// changes nothing.
    /// </summary>
    protected void __updateAmount(List<ISpellIngredientSkillUp> _skillUps)
    {
        if (_skillUps != null)
        {
            foreach (ISpellIngredientSkillUp skill in _skillUps)
            {
                if (skill.Type.Equals(ISpellIngredientSkillUp.eType.E_AMOUNT))
                {
                    Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Addded skill up <color=#ffffff>E_AMOUNT</color> (Turns: " + skill.Amount.ToString() + ")");
                    mAmount += skill.Amount;
                }
            }
        }
    }

    /// <summary>
    /// Same accumulation as __updateAmount, but for E_PERCENTAGE skill-ups into mPercentage.
    /// </summary>
    protected void __updatePercentage(List<ISpellIngredientSkillUp> _skillUps)
    {
        if (_skillUps != null)
        {
            foreach (ISpellIngredientSkillUp skill in _skillUps)
            {
                if (skill.Type.Equals(ISpellIngredientSkillUp.eType.E_PERCENTAGE))
                {
                    Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Addded skill up <color=#ffffff>E_AMOUNT</color> (Turns: " + skill.Amount.ToString() + ")");
                    mPercentage += skill.Amount;
                }
            }
        }
    }

    /// <summary>
    /// Called only from configure after prob has been parsed, so probability skill-ups take effect
    /// only for ingredients whose parameters contain prob.
    /// </summary>
    private void __updateProbability(List<ISpellIngredientSkillUp> _skillUps)
    {
        if (_skillUps != null)
        {
            foreach (ISpellIngredientSkillUp skill in _skillUps)
            {
                if (skill.Type.Equals(ISpellIngredientSkillUp.eType.E_PROBABILITY))
                {
                    Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Addded skill up <color=#ffffff>E_PROBABILITY</color> (Turns: " + skill.Amount.ToString() + ")");
                    mProbability += skill.Amount;
                }
            }
        }
    }

    #endregion

    #region  auxiliary classes

    #region TIngredient class
    /// <summary>
    /// Holds one definition entry as raw strings: type, target, status and launch condition text,
    /// plus the permanent flag. addIngredients builds these and the factories read them.
    /// </summary>
    public class TIngredient
    {
        public enum eTarget { E_ONE, E_ALL, E_RANDOM, E_SELF, E_ALL_MINUS_ONE, E_ALL_MINUS_SELF, E_ONE_MINUS_SELF, E_AVATAR, E_ERROR /*EVIL!!*/ };

        private string mType;
        private string mTarget;
        private string mStatus;
        private bool mPermanent;
        private string mLaunchCondition;

        #region class constructors

        private TIngredient() { }

        public TIngredient(string _type, string _target, string _status = "", bool _permanent = false, string _launchCondition = "")
        {
            mType = _type;
            mTarget = _target;
            mStatus = _status;
            mPermanent = _permanent;
            mLaunchCondition = _launchCondition;
        }

        #endregion

        #region class properties

        public string Type { get { return mType; } }
        public string Target { get { return mTarget; } }
        public eTarget TargetEnum { get { return targetStrToEnum(mTarget); } }
        public string Status { get { return mStatus; } }
        public bool Permanent { get { return mPermanent; } }
        public string LaunchCondition { get { return mLaunchCondition; } }

        #endregion

        #region static methods

        /// <summary>
        /// Matching is exact and case-sensitive, so "All" gives E_ERROR. No string maps to
        /// E_AVATAR.
        /// </summary>
        public static eTarget targetStrToEnum(string _target)
        {
            if (_target == "all")
            {
                return eTarget.E_ALL;
            }

            if (_target == "random")
            {
                return eTarget.E_RANDOM;
            }

            if (_target == "self")
            {
                return eTarget.E_SELF;
            }

            if (_target == "all_minus_one")
            {
                return eTarget.E_ALL_MINUS_ONE;
            }

            if (_target == "all_minus_self")
            {
                return eTarget.E_ALL_MINUS_SELF;
            }

            if (_target == "one_minus_self")
            {
                return eTarget.E_ONE_MINUS_SELF;
            }

            if (_target == "one")
            {
                return eTarget.E_ONE;
            }            

            return TIngredient.eTarget.E_ERROR; //EVIL ALERT!!!1 1
        }

        #endregion
    }

    #endregion
    
    /// <summary>
    /// Describes a temporary boost that a launcher creature carries while receivers are gathered:
    /// which stat rises, by how much, and optionally which base stat of the launcher or of the
    /// tapped creature scales it.
    /// </summary>
    public class TStatModifier
    {
        public enum eBaseStat
        {
            defense,
            maxHP,
            remainingHP,
            lostHP,
            attack,
            critDmg,
            speed
        }

        private CreatureData.eStatType mStatIncremented;
        private float mAmount;
        private eBaseStat mBaseStat;        
        private bool mMine;
        private bool mUseBase;
        private Creature mLauncher;
        private Creature mTargetedTarget;

        /// <summary>
        /// The base-stat form: mUseBase is true, and mMine tells whether the launcher's own stat or
        /// the tapped creature's stat is the base.
        /// </summary>
        private TStatModifier(Creature _launcher, Creature _targetedTarget, CreatureData.eStatType _statIncremented, float _amount, eBaseStat _statBase, bool _mine)            
        {
            mLauncher = _launcher;
            mTargetedTarget = _targetedTarget;
            mStatIncremented = _statIncremented;
            mAmount = _amount;
            mBaseStat = _statBase;
            mMine = _mine;
            mUseBase = true;
        } 
        
        /// <summary>
        /// The flat form: mUseBase is false, and mBaseStat and mMine keep their defaults.
        /// </summary>
        private TStatModifier(Creature _launcher, Creature _targetedTarget, CreatureData.eStatType _statIncremented, float _amount)
        {
            mLauncher = _launcher;
            mTargetedTarget = _targetedTarget;
            mStatIncremented = _statIncremented;
            mAmount = _amount;
            mUseBase = false;
        }

        /// <summary>
        /// Compares against the enum member names exactly, case included: "maxHP" succeeds and
        /// "maxhp" fails. On failure, result is left as attack and false is returned.
        /// </summary>
        public static bool TryParseBaseStat(string str, out eBaseStat result)
        {
            result = eBaseStat.attack;

            if (eBaseStat.defense.ToString().Equals(str))
            {
                result = eBaseStat.defense;
            }
            else if (eBaseStat.maxHP.ToString().Equals(str))
            {
                result = eBaseStat.maxHP;
            }
            else if (eBaseStat.remainingHP.ToString().Equals(str))
            {
                result = eBaseStat.remainingHP;
            }
            else if (eBaseStat.lostHP.ToString().Equals(str))
            {
                result = eBaseStat.lostHP;
            }
            else if (eBaseStat.attack.ToString().Equals(str))
            {
                result = eBaseStat.attack;
            }
            else if (eBaseStat.critDmg.ToString().Equals(str))
            {
                result = eBaseStat.critDmg;
            }
            else if (eBaseStat.speed.ToString().Equals(str))
            {
                result = eBaseStat.speed;
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing unless a launcher is given and both incStat and incAmount are present. If
        /// incBase is present, its prefix picks whose base stat is used; otherwise a flat modifier
        /// is installed on the launcher.
        /// </summary>
        public static void setStatModifier(string[] _params, Creature _launcher, Creature _target)
        {
            if (_launcher != null)
            {
                string _sTargetCreatureSku = string.Empty;

                if (_target != null)
                {
                    _sTargetCreatureSku = _target.CreatureSku;
                }

                string sIncStat = FileUtils.getParam(_params, "incStat");
                string sIncAmount = FileUtils.getParam(_params, "incAmount");

                if (sIncAmount != string.Empty && sIncStat != string.Empty)
                {
                    CreatureData.eStatType incStat = CreatureData.eStatType.attack;

                    // Only these eight stat names are accepted, compared exactly; any other
                    // incStat returns without installing a modifier and without logging.
                    if (sIncStat == CreatureData.eStatType.hp.ToString())
                    {
                        incStat = CreatureData.eStatType.hp;
                    }
                    else if (sIncStat == CreatureData.eStatType.attack.ToString())
                    {
                        incStat = CreatureData.eStatType.attack;
                    }
                    else if (sIncStat == CreatureData.eStatType.defense.ToString())
                    {
                        incStat = CreatureData.eStatType.defense;
                    }
                    else if (sIncStat == CreatureData.eStatType.criticalDamage.ToString())
                    {
                        incStat = CreatureData.eStatType.criticalDamage;
                    }
                    else if (sIncStat == CreatureData.eStatType.criticalChance.ToString())
                    {
                        incStat = CreatureData.eStatType.criticalChance;
                    }
                    else if (sIncStat == CreatureData.eStatType.speed.ToString())
                    {
                        incStat = CreatureData.eStatType.speed;
                    }
                    else if (sIncStat == CreatureData.eStatType.accuracy.ToString())
                    {
                        incStat = CreatureData.eStatType.accuracy;
                    }
                    else if (sIncStat == CreatureData.eStatType.resistance.ToString())
                    {
                        incStat = CreatureData.eStatType.resistance;
                    }
                    else
                    {
                        return;
                    }

                    // float.Parse reads the data's decimal point in any locale and throws on text it
                    // cannot read.
                    float incAmount = float.Parse(sIncAmount, System.Globalization.CultureInfo.InvariantCulture);

                    string sBaseStat = FileUtils.getParam(_params, "incBase");

                    if (sBaseStat != string.Empty)
                    {
                        bool bSelf = false;

                        // The prefix must sit at position 0: "selfmaxHP" becomes "maxHP" with
                        // bSelf true, and "targetdefense" becomes "defense" with bSelf false. Any
                        // other prefix returns silently.
                        if (sBaseStat.IndexOf("self") == 0)
                        {
                            // Replace removes every occurrence of the word, not only the prefix,
                            // and the remainder must then be an exact eBaseStat name.
                            sBaseStat = sBaseStat.Replace("self", string.Empty);                            
                            bSelf = true;
                        }
                        else if (sBaseStat.IndexOf("target") == 0)
                        {
                            sBaseStat = sBaseStat.Replace("target", string.Empty);                            
                            bSelf = false;
                        }
                        else
                        {
                            return;
                        }

                        eBaseStat baseStat;

                        // An unreadable base stat is logged as an error and no modifier is
                        // installed.
                        if (!TryParseBaseStat(sBaseStat, out baseStat))
                        {
                            Debug.LogError("Cannot parse incBase : " + sBaseStat);
                            return;
                        }

                        Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Set stat modifier to '" + _launcher.CreatureSku + 
                                        "' with tapped creature '" + _sTargetCreatureSku +
                                        "' (stat to increment: " + incStat.ToString() + 
                                        ", amount: " + incAmount + 
                                        ", base stat: " + baseStat.ToString() + 
                                        ", self: " + bSelf.ToString() + ")");

                        _launcher.setStatModifier(new TStatModifier(_launcher, _target, incStat, incAmount, baseStat, bSelf));
                    }
                    else
                    {
                        Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Set stat modifier to '" + _launcher.CreatureSku +
                                        "' with tapped creature '" + _sTargetCreatureSku +
                                        "' (stat to increment: " + incStat.ToString() +
                                        ", amount: " + incAmount + ")");

                        _launcher.setStatModifier(new TStatModifier(_launcher, _target, incStat, incAmount));
                    }
                }
            }
        }

        public CreatureData.eStatType StatIncremented { get { return mStatIncremented; } }
        public float Amount { get { return mAmount; } }
        public eBaseStat BaseStat { get { return mBaseStat; } }
        public bool Mine { get { return mMine; } }
        public bool UseBase { get { return mUseBase; } }
        public Creature Launcher { get { return mLauncher; } }
        public Creature TargetedTarget { get { return mTargetedTarget; } }
    }

    /// <summary>
    /// Carries one cast: the launcher, the chosen creatures, the tapped creature, the side flag,
    /// the team and whether every creature was chosen, plus the state that update advances.
    /// </summary>
    public class TAction
    {
        public enum eState { E_NOT_STARTED, E_STARTED, E_FINISHED }

        public TAction(CharacterActions _launcher, List<Creature> _targets, Creature _targetedTarget, bool _isEnemy, eTeam _team, bool _isAllTargets)
        {
            mLauncher = _launcher;
            // Copies the creatures into a new list, so later changes to the caller's list do not
            // alter the action's targets; the creatures themselves are shared.
            mTargets = new List<Creature>();
            foreach (Creature creature in _targets)
            {
                mTargets.Add(creature);
            }
            mState = eState.E_NOT_STARTED;
            mIsEnemy = _isEnemy;
            mTeam = _team;
            mIsAllTargets = _isAllTargets;
            mTargetedTarget = _targetedTarget;
        }

        /// <summary>
        /// Casts the launcher to Creature, so callers must not use it for an avatar launcher;
        /// getReceivers checks IsAvatar before calling it.
        /// </summary>
        public void setStatModifier(string[] _params)
        {
            TStatModifier.setStatModifier(_params, (Creature)mLauncher, mTargetedTarget);
        }

        /// <summary>
        /// Skips avatar launchers, so getReceivers can call it for any launcher.
        /// </summary>
        public void removeStatModifier()
        {
            if (mLauncher != null && !mLauncher.IsAvatar)
            {
                ((Creature)mLauncher).removeStatModifier();
            }
        }

        /// <summary>
        /// Public fields that the ingredient reads and writes directly; mState begins as
        /// E_NOT_STARTED and only moves forward through update, __execute and __update.
        /// </summary>
        public CharacterActions mLauncher;
        public List<Creature> mTargets;        
        public Creature mTargetedTarget;
        public eState mState;
        public bool mIsEnemy;
        public eTeam mTeam;
        public bool mIsAllTargets;
        public TStatModifier mStatModifier;
    }

    #endregion
}
