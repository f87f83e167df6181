/*
 * Loads rank definitions and the XP needed for each level inside each rank. reloadContent first
 * builds a TRank for every rank definition that has all required keys, sized to its maximum level.
 * It then walks the level-up category, treating each definition as the next level and writing its
 * rank1 to rank5 values into the matching ranks. That second pass finds ranks through getRank, so
 * it only reaches ranks whose skus follow the rank_N pattern. For unknown ranks or out-of-range
 * levels, lookups return null or 0 rather than throwing.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class RankManager : IContentManager
{
    public class TRank
    {
        private int mMaxLevelByRank;
        private float mRankUpValue;
        private float mRankUpValueCriticalChance;
        private float mRankUpMultiplier;
        private float mRankUpMultiplierCriticalChance;
        private int mRankUpPrice;

        /// <summary>
        /// XP per level, indexed by level minus one; its length equals mMaxLevelByRank, and every
        /// value is zero until set.
        /// </summary>
        private float[] mXPToLevelUp;

        private TRank() { }
        public TRank(int _maxLevelByRank, float _rankUpValue, float _rankUpValueCriticalChance, float _rankUpMultiplier, float _rankUpMultiplierCriticalChance, int _rankUpPrice)
        {
            mMaxLevelByRank = _maxLevelByRank;
            mRankUpValue = _rankUpValue;
            mRankUpValueCriticalChance = _rankUpValueCriticalChance;
            mRankUpMultiplier = _rankUpMultiplier;
            mRankUpMultiplierCriticalChance = _rankUpMultiplierCriticalChance;
            mRankUpPrice = _rankUpPrice;

            // A maximum of 0 gives an empty array, so every level lookup on that rank returns 0.
            mXPToLevelUp = new float[mMaxLevelByRank];
        }

        public int MaxLevelByRank
        {
            get {
                return mMaxLevelByRank;
            }
        }

        public float RankUpValue
        {
            get {
                return mRankUpValue;
            }
        }

        public float RankUpValueCriticalChance
        {
            get {
                return mRankUpValueCriticalChance;
            }
        }

        public float RankUpMultiplier
        {
            get {
                return mRankUpMultiplier;
            }
        }

        public float RankUpMultiplierCriticalChance
        {
            get {
                return mRankUpMultiplierCriticalChance;
            }
        }

        public int RankUpPrice
        {
            get {
                return mRankUpPrice;
            }
        }


        public void setXPForLevel(float _xp, int _level)
        {
            // Levels are 1-based, and values outside 1 to max are dropped, so level 12 on a rank
            // with max 10 is ignored.
            if (_level >= 1 && _level <= mMaxLevelByRank)
            {
                mXPToLevelUp[_level - 1] = _xp;
            }
        }

        public float getMaxXPForLevel(int _level)
        {
            // Levels outside the table return 0 rather than throwing.
            if(mXPToLevelUp != null && _level >= 1 && _level <= mXPToLevelUp.Length)
            {
                return mXPToLevelUp[_level - 1];
            }
            return 0;
        }
    }

    private Dictionary<string, TRank> mRanks; //{sku, TRank}
    private static RankManager sInstance;

    private RankManager()
    {
        reloadContent();
    }

    public int CountRanks
    {
        get { 
            return mRanks != null ? mRanks.Count : 0; 
        }
    }

    public TRank getRank(int _rankID)
    {
        // Builds the sku from the number, so rank 3 looks up rank_3.
        string _sku = "rank_" + _rankID.ToString();
        if (mRanks != null && mRanks.ContainsKey(_sku))
        {
            return mRanks[_sku];
        }
        return null;
    }

    public static RankManager Instance
    {
        get {
            if(sInstance == null)
            {
                sInstance = new RankManager();
                SingletonManager.Instance.addSingleton(sInstance);
            }
            return sInstance;
        }
    }

    public override void reloadContent()
    {
        // Built from scratch, so a reload discards all previously loaded XP tables.
        mRanks = new Dictionary<string, TRank>();
        Dictionary<string, DefinitionNode> mDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_RANKS);

        if (mDefinitions != null)
        {
            foreach (KeyValuePair<string, DefinitionNode> _pair in mDefinitions) //we are not doing a proper mix of keys
            {
                if (_pair.Value.Has("rankUpValue") && _pair.Value.Has("maxLevelByRank") &&
                    _pair.Value.Has("rankUpMultiplier") && _pair.Value.Has("rankUpValueCriticalChance") && _pair.Value.Has("rankUpMultiplierCriticalChance"))
                {
                    // When rankUpSC is absent, the price is int.MaxValue.
                    int _rankUpPrice = int.MaxValue;
                    if (_pair.Value.Has("rankUpSC"))
                    {
                        _rankUpPrice = _pair.Value.GetAsInt("rankUpSC", 0);
                    }
                       

                    mRanks.Add(_pair.Key, new TRank(
                        _pair.Value.GetAsInt("maxLevelByRank", 0),
                        _pair.Value.GetAsFloat("rankUpValue", 1.0f),
                        _pair.Value.GetAsFloat("rankUpValueCriticalChance", 1.0f),
                        _pair.Value.GetAsFloat("rankUpMultiplier", 1.0f),
                        _pair.Value.GetAsFloat("rankUpMultiplierCriticalChance", 1.0f),
                        _rankUpPrice));
                }
            }
        }

        Dictionary<string, DefinitionNode> mDefinitionXL = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_XL_LEVEL_UP);

        if (mDefinitionXL != null)
        {
            // Level numbers follow definition enumeration order and start at 1. Every definition
            // advances the level, even one with no rank columns.
            int _levelCount = 1;
            foreach (KeyValuePair<string, DefinitionNode> _pair in mDefinitionXL) //we are not doing a proper mix of keys
            {
                // Only columns rank1 to rank5 are read, so a rank numbered above 5 gets no XP
                // values.
                for(int i = 1; i <= 5; ++i)
                {
                    if(_pair.Value.Has("rank" + i.ToString()))
                    {
                        TRank _rank = getRank(i); 
                        if(_rank != null)
                        {
                            // For example, the second definition with rank2 = 150 sets level 2 of
                            // rank_2 to 150; levels past that rank's maximum are dropped by
                            // setXPForLevel.
                            _rank.setXPForLevel(_pair.Value.GetAsFloat("rank" + i.ToString(), 1.0f), _levelCount);
                        }
                    }
                }
                _levelCount++;
            }
        }
    }
}
