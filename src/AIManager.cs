/*
 * Supplies AI tuning values for three sides (ally, enemy, boss): heal trigger levels, the chance
 * to cast the ult spell on all targets, the HP levels at which a unit counts as weak, and two
 * thresholds for switching attacks. Each side starts from the field initializers below. The
 * private constructor then calls reloadContent, which overwrites a side's whole set from any
 * definition in that side's category that carries all nine keys. The getters pick a set by EWho.
 * The Instance property builds the single object on first access and registers it with
 * SingletonManager, so the first access is also the first load.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the AI parameters for ally, enemy and boss units.
/// </summary>
public class AIManager : IContentManager {
    /// <summary>
    /// Stays null until the first read of Instance, which creates the object and stores it here.
    /// </summary>
    private static AIManager sInstance;

    //HP below which healer throws the healing
    private float[] mHealThresholdPercentageAlly = { 0.25f, 0.5f, 0.9f };
    /// <summary>
    /// Each side's heal thresholds are three entries, filled on reload from
    /// healThresholdPercentage1..3 in that order. Getters hand out this same array, so a caller
    /// writing into it changes the values every later caller sees, until a reload replaces the
    /// array.
    /// </summary>
    private float[] mHealThresholdPercentageEnemy = { 0.25f, 0.5f, 0.9f };
    private float[] mHealThresholdPercentageBoss = { 0.25f, 0.5f, 0.9f };
	//healer can heal anyone if it is not full HP
	private float mHealMaxLifePercentageAlly = 0.9f;
	/// <summary>
	/// These 0.9 defaults stay in effect for a side only if no complete definition is found for it.
	/// </summary>
	private float mHealMaxLifePercentageEnemy = 0.9f;
	private float mHealMaxLifePercentageBoss = 0.9f;

    //probability to throw the ult spell to all the targets if AI has more ult spells
    private float mProbSpell3Ally = 0.8f;
    /// <summary>
    /// Defaults differ by side: 0.8 for allies, 0.5 for enemies and 0.9 for bosses, so bosses are
    /// the most likely to pick the ult spell.
    /// </summary>
    private float mProbSpell3Enemy = 0.5f;
    private float mProbSpell3Boss = 0.9f;

    //HP percentage thresholds below which a unit is considered weak
    private float[] mAttackHPThresholdAlly = { 0.25f, 0.5f };
    /// <summary>
    /// Two entries per side, loaded from attackHPThreshold1 and attackHPThreshold2 in that order.
    /// </summary>
    private float[] mAttackHPThresholdEnemy = { 0.25f, 0.5f };
    private float[] mAttackHPThresholdBoss = { 0.25f, 0.5f };

    //percentages for changing attacks
    private float mCounterElement1stThresholdAttackAlly = 0.3f;
    /// <summary>
    /// Ally defaults (0.3, 0.5) are lower than the enemy and boss defaults (0.4, 0.6).
    /// </summary>
    private float mCounterElement2ndThresholdAttackAlly = 0.5f;
    private float mCounterElement1stThresholdAttackEnemy = 0.4f;
    private float mCounterElement2ndThresholdAttackEnemy = 0.6f;
    private float mCounterElement1stThresholdAttackBoss = 0.4f;
    private float mCounterElement2ndThresholdAttackBoss = 0.6f;

	/// <summary>
	/// Chooses which side's set every getter returns.
	/// </summary>
	public enum EWho
	{
		E_ALLY,
		E_ENEMY,
		E_BOSS,
	}

    /// <summary>
    /// Private, so Instance is the only way to get an object. Calling reloadContent here means
    /// loaded values replace the initializers before anyone reads them.
    /// </summary>
    private AIManager() {
        reloadContent();
    }

	/// <summary>
	/// The default branch serves E_ALLY and also any EWho value cast from an undefined number, so
	/// unknown values get ally tuning.
	/// </summary>
	public float getProbSpell3(EWho _who) {
		switch (_who) {
			case EWho.E_ENEMY: return mProbSpell3Enemy;
			case EWho.E_BOSS: return mProbSpell3Boss;
			default: return mProbSpell3Ally;
		}
	}

	public float getHealMaxLifePercentage(EWho _who) {
		switch (_who) {
			case EWho.E_ENEMY: return mHealMaxLifePercentageEnemy;
			case EWho.E_BOSS: return mHealMaxLifePercentageBoss;
			default: return mHealMaxLifePercentageAlly;
		}
	}

	/// <summary>
	/// Returns the stored array itself, not a copy. The ally, enemy and boss arrays each hold three
	/// entries.
	/// </summary>
	public float[] getHealThresholdPercentages(EWho _who) {
		switch (_who) {
			case EWho.E_ENEMY: return mHealThresholdPercentageEnemy;
			case EWho.E_BOSS: return mHealThresholdPercentageBoss;
			default: return mHealThresholdPercentageAlly;
		}
	}

	/// <summary>
	/// Returns the stored two-entry array itself, with the same sharing as the heal thresholds.
	/// </summary>
	public float[] getAttackHPThreshold(EWho _who) {
		switch (_who) {
			case EWho.E_ENEMY: return mAttackHPThresholdEnemy;
			case EWho.E_BOSS: return mAttackHPThresholdBoss;
			default: return mAttackHPThresholdAlly;
		}
	}

	/// <summary>
	/// Like the other getters, falls back to the ally value for anything other than E_ENEMY or
	/// E_BOSS.
	/// </summary>
	public float getCounterElement1stThresholdAttack(EWho _who) {
		switch (_who) {
			case EWho.E_ENEMY: return mCounterElement1stThresholdAttackEnemy;
			case EWho.E_BOSS: return mCounterElement1stThresholdAttackBoss;
			default: return mCounterElement1stThresholdAttackAlly;
		}
	}

	public float getCounterElement2ndThresholdAttack(EWho _who) {
		switch (_who) {
			case EWho.E_ENEMY: return mCounterElement2ndThresholdAttackEnemy;
			case EWho.E_BOSS: return mCounterElement2ndThresholdAttackBoss;
			default: return mCounterElement2ndThresholdAttackAlly;
		}
	}

    /// <summary>
    /// The first access constructs the object (loading definitions) and adds it to SingletonManager
    /// once. Every later access returns that same object.
    /// </summary>
    public static AIManager Instance {
        get {
            if (sInstance == null) {
                sInstance = new AIManager();
                SingletonManager.Instance.addSingleton(sInstance);
            }

            return sInstance;
        }
    }

    /// <summary>
    /// Handles the categories in order: allies, then enemies, then bosses. Inside a category, every
    /// definition holding all nine keys overwrites that side's values, so when several qualify, the
    /// last one enumerated wins. If none qualify, the side keeps whatever it held before, either
    /// initializers or an earlier load.
    /// </summary>
    public override void reloadContent() {
        Dictionary<string, DefinitionNode> definitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_AI_ALLIES);
        foreach (KeyValuePair<string, DefinitionNode> itemDef in definitions) {
            // Requiring every key means a partial definition changes nothing at all, rather than
            // mixing loaded values with old ones.
            if (itemDef.Value.Has("probSpell3")
                && itemDef.Value.Has("healMaxLifePercentage")
                && itemDef.Value.Has("healThresholdPercentage1")
                && itemDef.Value.Has("healThresholdPercentage2")
                && itemDef.Value.Has("healThresholdPercentage3")
                && itemDef.Value.Has("attackHPThreshold1")
                && itemDef.Value.Has("attackHPThreshold2")
                && itemDef.Value.Has("counterElement1stThresholdAttack")
                && itemDef.Value.Has("counterElement2ndThresholdAttack")) {

                mProbSpell3Ally = itemDef.Value.GetAsFloat("probSpell3", 1f);
                mHealMaxLifePercentageAlly = itemDef.Value.GetAsFloat("healMaxLifePercentage", 1f);
                // A new array is built rather than filling the old one. A reference handed out
                // earlier keeps its old values, while later getter calls see the new array.
                mHealThresholdPercentageAlly = new float[] { itemDef.Value.GetAsFloat("healThresholdPercentage1", 1f),
                                                        itemDef.Value.GetAsFloat("healThresholdPercentage2", 1f),
                                                        itemDef.Value.GetAsFloat("healThresholdPercentage3", 1f)};
                mAttackHPThresholdAlly = new float[] { itemDef.Value.GetAsFloat("attackHPThreshold1", 1f),
                                                        itemDef.Value.GetAsFloat("attackHPThreshold2", 1f)};
                mCounterElement1stThresholdAttackAlly = itemDef.Value.GetAsFloat("counterElement1stThresholdAttack", 1f);
                mCounterElement2ndThresholdAttackAlly = itemDef.Value.GetAsFloat("counterElement2ndThresholdAttack", 1f);
            }
        }

        // Same all-keys rule and overwrite behaviour as the ally pass, applied to enemy values
        // only.
        definitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_AI_ENEMIES);
        foreach (KeyValuePair<string, DefinitionNode> itemDef in definitions) {
            if (itemDef.Value.Has("probSpell3")
                && itemDef.Value.Has("healMaxLifePercentage")
                    && itemDef.Value.Has("healThresholdPercentage1")
                    && itemDef.Value.Has("healThresholdPercentage2")
                    && itemDef.Value.Has("healThresholdPercentage3")
                    && itemDef.Value.Has("attackHPThreshold1")
                    && itemDef.Value.Has("attackHPThreshold2")
                    && itemDef.Value.Has("counterElement1stThresholdAttack")
                    && itemDef.Value.Has("counterElement2ndThresholdAttack")) {
                mProbSpell3Enemy = itemDef.Value.GetAsFloat("probSpell3", 1f);
                mHealMaxLifePercentageEnemy = itemDef.Value.GetAsFloat("healMaxLifePercentage", 1f);
                mHealThresholdPercentageEnemy = new float[] { itemDef.Value.GetAsFloat("healThresholdPercentage1", 1f),
                                                        itemDef.Value.GetAsFloat("healThresholdPercentage2", 1f),
                                                        itemDef.Value.GetAsFloat("healThresholdPercentage3", 1f)};
                mAttackHPThresholdEnemy = new float[] { itemDef.Value.GetAsFloat("attackHPThreshold1", 1f),
                                                        itemDef.Value.GetAsFloat("attackHPThreshold2", 1f)};
                mCounterElement1stThresholdAttackEnemy = itemDef.Value.GetAsFloat("counterElement1stThresholdAttack", 1f);
                mCounterElement2ndThresholdAttackEnemy = itemDef.Value.GetAsFloat("counterElement2ndThresholdAttack", 1f);
            }
        }

        // Same rule again for boss values. Because this is the last pass, nothing after it touches
        // the boss fields.
        definitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_AI_BOSSES);
        foreach (KeyValuePair<string, DefinitionNode> itemDef in definitions) {
            if (itemDef.Value.Has("probSpell3")
                && itemDef.Value.Has("healMaxLifePercentage")
                    && itemDef.Value.Has("healThresholdPercentage1")
                    && itemDef.Value.Has("healThresholdPercentage2")
                    && itemDef.Value.Has("healThresholdPercentage3")
                    && itemDef.Value.Has("attackHPThreshold1")
                    && itemDef.Value.Has("attackHPThreshold2")
                    && itemDef.Value.Has("counterElement1stThresholdAttack")
                    && itemDef.Value.Has("counterElement2ndThresholdAttack")) {
                mProbSpell3Boss = itemDef.Value.GetAsFloat("probSpell3", 1f);
                mHealMaxLifePercentageBoss = itemDef.Value.GetAsFloat("healMaxLifePercentage", 1f);
                mHealThresholdPercentageBoss = new float[] { itemDef.Value.GetAsFloat("healThresholdPercentage1", 1f),
                                                        itemDef.Value.GetAsFloat("healThresholdPercentage2", 1f),
                                                        itemDef.Value.GetAsFloat("healThresholdPercentage3", 1f)};
                mAttackHPThresholdBoss = new float[] { itemDef.Value.GetAsFloat("attackHPThreshold1", 1f),
                                                        itemDef.Value.GetAsFloat("attackHPThreshold2", 1f)};
                mCounterElement1stThresholdAttackBoss = itemDef.Value.GetAsFloat("counterElement1stThresholdAttack", 1f);
                mCounterElement2ndThresholdAttackBoss = itemDef.Value.GetAsFloat("counterElement2ndThresholdAttack", 1f);
            }
        }
    }
}
