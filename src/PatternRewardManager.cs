/*
 * Loads four kinds of pattern rewards from definition categories and serves them by sku: potion
 * counts per size, a rune's rarity, type and shape list, small and big evolution item counts with
 * their skus, and a raw creatures string. reloadContent rebuilds all four dictionaries. Each
 * builder starts from a new empty dictionary, so a reload drops entries that are no longer
 * defined, and a missing category leaves its dictionary empty. Definitions missing any required
 * key are skipped. The get methods return null for any sku that was not loaded, so callers must
 * check the result.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class PatternRewardManager : IContentManager
{
    /// <summary>
    /// Potion amounts per size, read from the big, medium and small keys of one definition.
    /// </summary>
    public class TPotionPatternReward
    {
        private int mBigAmount;
        private int mMediumAmount;
        private int mSmallAmount;

        private TPotionPatternReward() { }
        public TPotionPatternReward(int _big, int _medium, int _small)
        {
            mBigAmount = _big;
            mMediumAmount = _medium;
            mSmallAmount = _small;
        }

        public int BigAmount
        {
            get {
                return mBigAmount;
            }
        }

        public int MediumAmount
        {
            get {
                return mMediumAmount;
            }
        }

        public int SmallAmount
        {
            get {
                return mSmallAmount;
            }
        }
    }

    /// <summary>
    /// Rune reward description: rarity and type skus plus the list of allowed shape skus.
    /// </summary>
    public class TRunePatternReward
    {
        private string mRaritySku;
        private string mTypeSku;
        private List<string> mShapeSkus;

        private TRunePatternReward() { }
        public TRunePatternReward(string _rarity, string _type, List<string> _shapes)
        {
            mRaritySku = _rarity;
            mTypeSku = _type;
            // Copies the caller's list into a new list owned by this reward, so later changes to
            // the caller's list do not reach it.
            mShapeSkus = new List<string>();
            foreach (string _shape in _shapes)
            {
                mShapeSkus.Add(_shape);
            }
        }

        public string RaritySku
        {
            get {
                return mRaritySku;
            }
        }

        public string TypeSku
        {
            get {
                return mTypeSku;
            }
        }

        public List<string> ShapeSkus
        {
            get {
                return mShapeSkus;
            }
        }
    }

    /// <summary>
    /// Evolution item reward: a count and an item sku for the small item and another pair for the
    /// big one.
    /// </summary>
    public class TEvolutionItemsPatternReward
    {
        private int mBigAmount;
        private int mSmallAmount;
        private string mBigEvolutionItemSku;
        private string mSmallEvolutionItemSku;

        private TEvolutionItemsPatternReward() { }
        /// <summary>
        /// Parameters come small first, unlike the field order; __createEvolutionItems passes them
        /// in this same order.
        /// </summary>
        public TEvolutionItemsPatternReward(int _smallAmount, int _bigAmount, string _smallEvolutionItemSku, string _bigEvolutionItemSku)
        {
            mSmallAmount = _smallAmount;
            mBigAmount = _bigAmount;
            mSmallEvolutionItemSku = _smallEvolutionItemSku;
            mBigEvolutionItemSku = _bigEvolutionItemSku;
        }

        public int BigAmount
        {
            get {
                return mBigAmount;
            }
        }

        public int SmallAmount
        {
            get {
                return mSmallAmount;
            }
        }

        public string BigSku
        {
            get {
                return mBigEvolutionItemSku;
            }
        }

        public string SmallSku
        {
            get {
                return mSmallEvolutionItemSku;
            }
        }
    }

    /// <summary>
    /// Creature reward that keeps the creatures value as the unparsed definition string.
    /// </summary>
    public class TCreaturesPatternReward
    {
        private string mCreatures;

        private TCreaturesPatternReward() { }
        public TCreaturesPatternReward(string _creatures)
        {
            mCreatures = _creatures;
        }

        public string Creatures
        {
            get {
                return mCreatures;
            }
        }
    }

    /// <summary>
    /// Each dictionary is keyed by the definition sku of its own category and is built by the
    /// matching __create method.
    /// </summary>
    private Dictionary<string, TPotionPatternReward> mPotionPatternReward;
    private Dictionary<string, TRunePatternReward> mRunePatternReward;
    private Dictionary<string, TEvolutionItemsPatternReward> mEvolutionItemPatternReward;
    private Dictionary<string, TCreaturesPatternReward> mCreaturePatternReward;

    private static PatternRewardManager sInstance;
    public static PatternRewardManager Instance
    {
        get {
            if(sInstance == null)
            {
                // Constructing the instance runs reloadContent, so all four dictionaries exist
                // before the instance is registered.
                sInstance = new PatternRewardManager();
                SingletonManager.Instance.addSingleton(sInstance);
            }
            return sInstance;
        }
    }

    private PatternRewardManager()
    {
        reloadContent();
    }

    private void __createPotions()
    {
        // Starting from a new dictionary means a reload discards old entries. Keys come from the
        // definitions dictionary, so Add never meets a duplicate.
        mPotionPatternReward = new Dictionary<string, TPotionPatternReward>();
        Dictionary<string, DefinitionNode> mDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_PATTERN_REWARD_POTIONS);
        if (mDefinitions != null)
        {
            foreach (KeyValuePair<string, DefinitionNode> _pair in mDefinitions)
            {
                // All three sizes must be present; an entry with only some of them is left out
                // entirely.
                if (_pair.Value.Has("big") && _pair.Value.Has("medium") && _pair.Value.Has("small"))
                {
                    mPotionPatternReward.Add(_pair.Key, new TPotionPatternReward(
                        _pair.Value.GetAsInt("big", 0),
                        _pair.Value.GetAsInt("medium", 0),
                        _pair.Value.GetAsInt("small", 0)));
                }
            }

        }
    }

    private void __createRunes()
    {
        mRunePatternReward = new Dictionary<string, TRunePatternReward>();
        Dictionary<string, DefinitionNode> mDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_PATTERN_REWARD_RUNES);
        if (mDefinitions != null)
        {
            foreach (KeyValuePair<string, DefinitionNode> _pair in mDefinitions)
            {
                if (_pair.Value.Has("type") && _pair.Value.Has("rarity") && _pair.Value.Has("shape"))
                {
                    List<string> _shapes = new List<string>();
                    // Shapes come as a comma-separated string that is not trimmed: "a,b" gives a
                    // and b, "a, b" gives a and " b" with a leading space, and an empty string
                    // gives one empty shape.
                    string[] _parts = _pair.Value.Get("shape").Split(new char[] { ',' });

                    foreach (string _part in _parts)
                    {
                        _shapes.Add(_part);
                    }

                    // The constructor takes rarity before type, which is the reverse of the order
                    // checked above.
                    mRunePatternReward.Add(_pair.Key, new TRunePatternReward(
                        _pair.Value.Get("rarity"),
                        _pair.Value.Get("type"),
                        _shapes));
                }
            }
        }
    }

    private void __createEvolutionItems()
    {
        mEvolutionItemPatternReward = new Dictionary<string, TEvolutionItemsPatternReward>();
        Dictionary<string, DefinitionNode> mDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_PATTERN_REWARD_EVOLUTION_ITEMS);
        if (mDefinitions != null)
        {
            foreach (KeyValuePair<string, DefinitionNode> _pair in mDefinitions)
            {
                // Both amounts and both item skus are required; an entry missing any of the four
                // keys is skipped.
                if (_pair.Value.Has("small") && _pair.Value.Has("big") && _pair.Value.Has("smallEvolutionItemSku") && _pair.Value.Has("bigEvolutionItemSku"))
                {
                    mEvolutionItemPatternReward.Add(_pair.Key, new TEvolutionItemsPatternReward(
                        _pair.Value.GetAsInt("small", 0),
                        _pair.Value.GetAsInt("big", 0),
                        _pair.Value.Get("smallEvolutionItemSku"),
                        _pair.Value.Get("bigEvolutionItemSku")));
                }
            }
        }
    }


    private void __createCreatures()
    {
        mCreaturePatternReward = new Dictionary<string, TCreaturesPatternReward>();
        Dictionary<string, DefinitionNode> mDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_PATTERN_REWARD_CREATURES);
        if (mDefinitions != null)
        {
            foreach (KeyValuePair<string, DefinitionNode> _pair in mDefinitions)
            {
                // Only the creatures key is required, and its value is passed on unparsed.
                if (_pair.Value.Has("creatures"))
                {
                    mCreaturePatternReward.Add(_pair.Key, new TCreaturesPatternReward(
                        _pair.Value.Get("creatures")));
                }
            }
        }
    }

    /// <summary>
    /// Each builder touches only its own dictionary, so the order of these calls does not matter.
    /// </summary>
    public override void reloadContent()
    {
        __createPotions();
        __createRunes();
        __createEvolutionItems();
        __createCreatures();
    }

    /// <summary>
    /// Returns null both for an unknown sku and when the dictionary was never built; the same holds
    /// for the other three getters.
    /// </summary>
    public TPotionPatternReward getPotionPatternReward(string _sku)
    {
        if (mPotionPatternReward != null && mPotionPatternReward.ContainsKey(_sku))
        {
            return mPotionPatternReward[_sku];
        }
        return null;
    }

    public TRunePatternReward getRunePatternReward(string _sku)
    {
        if (mRunePatternReward != null && mRunePatternReward.ContainsKey(_sku))
        {
            return mRunePatternReward[_sku];
        }
        return null;
    }

    public TEvolutionItemsPatternReward getEvolutionItemPatternReward(string _sku)
    {
        if (mEvolutionItemPatternReward != null && mEvolutionItemPatternReward.ContainsKey(_sku))
        {
            return mEvolutionItemPatternReward[_sku];
        }
        return null;
    }

    public TCreaturesPatternReward getCreaturePatternReward(string _sku)
    {
        if (mCreaturePatternReward != null && mCreaturePatternReward.ContainsKey(_sku))
        {
            return mCreaturePatternReward[_sku];
        }
        return null;
    }
}
