/*
 * Loads two reward tables from the definitions store and serves them by position, by key or at
 * random. A daily reward is kept only if its definition has path, amount and name entries. A
 * lottery reward is kept only if its definition has hcToRetry and pattern entries. One lazily
 * created instance fills both tables when it is constructed and again on each reloadContent call,
 * replacing both dictionaries with fresh ones every time.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class DailyRewardsManager : IContentManager
{
    //--------------------------------------------------------
    public class TDailyReward
    {
        private TDailyReward() { }

        public TDailyReward(string _path, int _amount, string _name)
        {
            mPath = _path;
            mAmount = _amount;
            mName = _name;
        }

        private string mPath;
        public string Path { get { return mPath; } }

        private int mAmount;
        public int Amount { get { return mAmount; } }

        private string mName;
        public string Name{ get { return mName; } }
    }

    //--------------------------------------------------------
    public class TLotteryReward
    {
        private TLotteryReward() { }

        public TLotteryReward(int _hc, string _pattern)
        {
            mHC = _hc;
            mPattern = _pattern;
        }

        private int mHC;
        public int HC { get { return mHC; } }

        private string mPattern;
        public string Pattern { get { return mPattern; } }
    }

    //--------------------------------------------------------
    private Dictionary<string, TDailyReward> mRewards;
    /// <summary>
    /// Gives 0 instead of throwing while the table is null; after reloadContent it is the number of
    /// definitions that passed the field check.
    /// </summary>
    public int CountDailyRewards { get { return mRewards != null ? mRewards.Count : 0; } }
    //--------------------------------------------------------

    //--------------------------------------------------------
    private Dictionary<string, TLotteryReward> mLotteryRewards;
    public int CountLotteryRewards { get { return mLotteryRewards != null ? mLotteryRewards.Count : 0; } }
    //--------------------------------------------------------
    private DailyRewardsManager()
    {
        // Loading here means the first access through Instance already sees filled tables.
        reloadContent();
    }

    //--------------------------------------------------------
    public TDailyReward getDailyRewardAt(int _idx)
    {
        if(mRewards != null)
        {
            // The index is resolved against the dictionary's key enumeration, copied into a new
            // list on each call, so position 0 is whatever key the dictionary yields first.
            // Negative or too-large indices give null.
            List<string> lKeys = mRewards.Keys.ToList();
            if(lKeys != null && _idx >= 0 && _idx < lKeys.Count)
            {
                return mRewards[lKeys[_idx]];
            }
        }

        return null;
    }
    //--------------------------------------------------------
    public TLotteryReward getRandomLotteryReward()
    {
        if(mLotteryRewards != null)
        {
            List<string> lKeys = mLotteryRewards.Keys.ToList();
            // Unity's integer Range excludes the upper bound, so with three rewards the index is
            // 0, 1 or 2. With an empty table no index can pass the bounds check below, so null is
            // returned.
            int lIdx = UnityEngine.Random.Range(0, mLotteryRewards.Count);
            if (lKeys != null && lIdx >= 0 && lIdx < lKeys.Count)
            {
                return mLotteryRewards[lKeys[lIdx]];
            }
        }

        return null;
    }
    //--------------------------------------------------------
    public TLotteryReward getLotteryReward(string _sku)
    {
        // ContainsKey guards the indexer, which would otherwise throw on an unknown sku; unknown
        // skus give null instead.
        if (mLotteryRewards != null && mLotteryRewards.ContainsKey(_sku))
        {
            return mLotteryRewards[_sku];
        }

        return null;
    }
    //--------------------------------------------------------
    public string getLotteryRewardSkuAt(int _idx)
    {
        if (mLotteryRewards != null && _idx >= 0 && _idx < mLotteryRewards.Count)
        {
            // Uses the same key-list ordering as getDailyRewardAt, so an index maps to the same
            // sku while the table is unchanged. Out-of-range indices yield an empty string, not
            // null.
            return mLotteryRewards.Keys.ToList()[_idx];
        }

        return string.Empty;
    }

    //--------------------------------------------------------
    private static DailyRewardsManager sInstance;
    public static DailyRewardsManager Instance
    {
        get
        {
            // The first caller builds the instance, which loads content in its constructor, and
            // registers it once with SingletonManager.
            if (sInstance == null)
            {
                sInstance = new DailyRewardsManager();
                SingletonManager.Instance.addSingleton(sInstance);
            }

            return sInstance;
        }
    }

    //--------------------------------------------------------
    public override void reloadContent()
    {
        // Both tables are replaced, not cleared, so entries whose definitions vanished disappear.
        // Keys come from a dictionary of definitions and are therefore unique, so Add cannot meet
        // a duplicate.
        mRewards = new Dictionary<string, TDailyReward>();
        mLotteryRewards = new Dictionary<string, TLotteryReward>();

        Dictionary<string, DefinitionNode> lDefs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_DAILY_REWARDS);
        foreach(KeyValuePair<string, DefinitionNode> def in lDefs)
        {
            if(def.Value.Has("path")
            && def.Value.Has("amount")
            && def.Value.Has("name"))
            {
                mRewards.Add(def.Key, new TDailyReward(
                    def.Value.Get("path"),
                    def.Value.GetAsInt("amount", 0),
                    def.Value.Get("name")));
            }
        }

        lDefs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_LOTTERY_REWARDS);
        foreach (KeyValuePair<string, DefinitionNode> def in lDefs)
        {
            if(def.Value.Has("hcToRetry")
            && def.Value.Has("pattern"))
            {
                // hcToRetry is exposed as HC, and the pattern string is stored as given.
                mLotteryRewards.Add(def.Key, new TLotteryReward(
                    def.Value.GetAsInt("hcToRetry", 0),
                    def.Value.Get("pattern")));
            }
        }
    }
}
