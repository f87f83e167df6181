using UnityEngine;
using System.Collections.Generic;

internal class TRankLevelLUT
{
    private Dictionary<int, float> mValues = null;
    private Dictionary<int, float> mValuesCriticalChance = null;

    /// <summary>
    /// Builds both tables once by probing RankManager for consecutive ranks starting at 1, so a
    /// missing rank 1 leaves both tables empty.
    /// </summary>
    public TRankLevelLUT()
    {
        mValues = new Dictionary<int, float>();
        mValuesCriticalChance = new Dictionary<int, float>();

        int minRank = 1;
        int maxRank = -1;
        int currentRank = 1;
        while (true)
        {
            RankManager.TRank rank = RankManager.Instance.getRank(currentRank);
            if (rank == null)
                break;
            maxRank = currentRank;
            currentRank++;
        }

        int minLevel = 1;
        int maxLevel = -1;
        // Every rank gets levels up to the highest rank's MaxLevelByRank, not its own.
        if (maxRank != -1)
        {
            RankManager.TRank rank = RankManager.Instance.getRank(maxRank);
            maxLevel = rank.MaxLevelByRank;
        }

        for (int _rank = minRank; _rank <= maxRank; _rank++)
        {
            RankManager.TRank rank = RankManager.Instance.getRank(_rank);
            if (rank != null)
            {
                for (int _level = minLevel; _level <= maxLevel; _level++)
                {
                    // Packs the level into the bits above the low four, e.g. rank 2, level 3 gives
                    // 2 + 48 = 50.
                    int key = _rank + (_level << 4);
                    // The exponent runs from 0 at level 1 to 1 at the rank's own maximum level,
                    // e.g. multiplier 4, maximum 3, level 2 gives 4^0.5 = 2.
                    mValues.Add(key, Mathf.Pow(rank.RankUpMultiplier, (float)(_level - 1) / (float)(rank.MaxLevelByRank - 1)));
                    mValuesCriticalChance.Add(key, Mathf.Pow(rank.RankUpMultiplierCriticalChance, (float)(_level - 1) / (float)(rank.MaxLevelByRank - 1)));
                }
            }
        }
    }

    public float getValue(int _level, int _rank, bool _criticalChance)
    {
        if (mValues != null && mValuesCriticalChance != null)
        {
            // Same packing as the constructor, so the argument order does not change the key.
            int key = (_level << 4) + _rank;
            if (_criticalChance)
            {
                if (mValuesCriticalChance != null && mValuesCriticalChance.ContainsKey(key))
                    return mValuesCriticalChance[key];
            }
            else
            {
                if (mValues != null && mValues.ContainsKey(key))
                    return mValues[key];
            }
        }
        // Unknown level/rank pairs yield 0 rather than the neutral multiplier 1.
        return 0f;

    }
}
