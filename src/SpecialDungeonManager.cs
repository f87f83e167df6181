/*
 * Loads special dungeon regions, levels, difficulty levels and waves from the definitions manager
 * into five dictionaries keyed by sku. It answers lookups, counts and index-based access over them
 * through a lazily created singleton. Levels attach to regions through their region field, and
 * waves attach to difficulty levels, so reloadContent reads regions before levels and difficulty
 * levels before waves. A level's Level string names a difficulty level. Progress is held as a
 * Played flag per difficulty level plus a LastUnlocked sku per region, and TLevel and TRegion
 * derive played, star and unlock state from those flags by calling back into Instance.
 * loadPersistence clears every flag and replays saved skus through TRegion.unlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;

public class SpecialDungeonManager: IContentManager 
{
	//------------------------------------------------------
	// SINGLETON
	//------------------------------------------------------	
	private static SpecialDungeonManager sInstance;

	/// <summary>
	/// Created on first access and registered with SingletonManager. The constructor runs
	/// reloadContent before sInstance is assigned, so nothing reached from reloadContent may read
	/// Instance; doing so would find sInstance still null and build a second manager.
	/// </summary>
	public static SpecialDungeonManager Instance
	{ 
		get
		{
			if(sInstance == null)
			{
				sInstance = new SpecialDungeonManager();
                SingletonManager.Instance.addSingleton(sInstance);
			}
			return sInstance;
		}
	}

    //--------------------------------------------------------
    // ATTRIBUTES
    //--------------------------------------------------------
    private Dictionary<string, TWave> mWaves;
    private Dictionary<string, TDifficultyLevel> mDifficultyLevels;
    private Dictionary<string, TLevel> mLevels;
    /// <summary>
    /// Holds the regions whose inGame definition is true, kept apart from mOutOfGameRegions. Only
    /// this map is searched by getRegionWithLevel and the WithDifficultyLevel lookups, so unlock
    /// and loadPersistence never reach out-of-game regions.
    /// </summary>
    private Dictionary<string, TRegion> mInGameRegions;
    private Dictionary<string, TRegion> mOutOfGameRegions;

    /// <summary>
    /// Private so that instances come only from Instance; all five maps are filled here, so every
    /// getter below sees non-null dictionaries after construction.
    /// </summary>
    private SpecialDungeonManager()
    {
        reloadContent();
    }

    public int CountInGameRegions
    {
        get { return mInGameRegions != null ? mInGameRegions.Count : 0; }
    }

    public int CountOutOfGameRegions
    {
        get { return mOutOfGameRegions != null ? mOutOfGameRegions.Count : 0; }
    }

    public int CountLevels
    {
        get { return mLevels != null ? mLevels.Count : 0; }
    }

    public int CountDifficultyLevels
    {
        get { return mDifficultyLevels != null ? mDifficultyLevels.Count : 0; }
    }

    /// <summary>
    /// Sums both region maps, which gives the valid index range of getRegionAt, indices 0 to
    /// CountRegions - 1. reloadContent's final loop relies on that range.
    /// </summary>
    public int CountRegions
    {
        get
        {
            int result = 0;
            if(mInGameRegions != null)
            {
                result += mInGameRegions.Count;
            }
            if(mOutOfGameRegions != null)
            {
                result += mOutOfGameRegions.Count;
            }
            return result;
        }
    }

    public bool existsLevel(string _levelSku)
    {
        if (mLevels != null && mLevels.ContainsKey(_levelSku))
        {
            return true;
        }
        return false;
    }

    public bool existsDifficultyLevel(string _difficultyLevel)
    {
        if (mDifficultyLevels != null && mDifficultyLevels.ContainsKey(_difficultyLevel))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns null for an unknown sku instead of throwing; the TLevel and TRegion members that
    /// resolve skus through Instance all null-check the result.
    /// </summary>
    public TLevel getLevel(string _levelSku)
    {
        if (mLevels != null && mLevels.ContainsKey(_levelSku))
        {
            return mLevels[_levelSku];
        }
        return null;
    }

    /// <summary>
    /// Returns the first in-game region, in dictionary enumeration order, whose level list holds
    /// the sku. Out-of-game regions are never checked, so a level that sits only in one of them
    /// gives null.
    /// </summary>
    public TRegion getRegionWithLevel(string _levelSku)
    {
        if (mInGameRegions != null)
        {
            foreach (KeyValuePair<string, TRegion> pair in mInGameRegions)
            {
                if (pair.Value.containsLevel(_levelSku))
                {
                    return pair.Value;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Each candidate region resolves all of its level skus through Instance.getLevel and compares
    /// their Level field, so the cost grows with regions times levels. The first match in
    /// enumeration order wins.
    /// </summary>
    public TRegion getRegionWithDifficultyLevel(string _difficultyLevelSku)
    {
        if (mInGameRegions != null)
        {
            foreach (KeyValuePair<string, TRegion> pair in mInGameRegions)
            {
                if (pair.Value.containsDifficultyLevel(_difficultyLevelSku))
                {
                    return pair.Value;
                }
            }
        }
        return null;
    }
      	

    /// <summary>
    /// Runs the same search as getRegionWithDifficultyLevel but hands the result back through the
    /// ref parameter. It always assigns it, setting null when no in-game region matches.
    /// </summary>
    public void getRegionAndDifficultyLevelWithDifficultyLevel(string _difficultyLevelSku, ref TRegion _region )
    {
        if (mInGameRegions != null)
        {
            foreach (KeyValuePair<string, TRegion> pair in mInGameRegions)
            {
                if (pair.Value.containsDifficultyLevel(_difficultyLevelSku))
                {
                    _region = pair.Value;
                    return;
                }
            }
        }
        _region = null;
    }    

    public TDifficultyLevel getDifficultyLevel(string _difficultyLevel)
    {
        if (mDifficultyLevels != null && mDifficultyLevels.ContainsKey(_difficultyLevel))
        {
            return mDifficultyLevels[_difficultyLevel];
        }
        return null;
    }




    public TWave getWave(string _waveSku)
    {
        if (mWaves != null && mWaves.ContainsKey(_waveSku))
        {
            return mWaves[_waveSku];
        }
        return null;
    }

    public TRegion getInGameRegion(string _regionSku)
    {
        if (mInGameRegions != null && mInGameRegions.ContainsKey(_regionSku))
        {
            return mInGameRegions[_regionSku];
        }
        return null;
    }

    public TRegion getOutOfGameRegion(string _regionSku)
    {
        if (mOutOfGameRegions != null && mOutOfGameRegions.ContainsKey(_regionSku))
        {
            return mOutOfGameRegions[_regionSku];
        }
        return null;
    }

    /// <summary>
    /// The in-game map is checked first, so a sku present in both maps resolves to the in-game
    /// region.
    /// </summary>
    public TRegion getRegion(string _regionSku)
    {
        if (mInGameRegions != null && mInGameRegions.ContainsKey(_regionSku))
        {
            return mInGameRegions[_regionSku];
        }
        if (mOutOfGameRegions != null && mOutOfGameRegions.ContainsKey(_regionSku))
        {
            return mOutOfGameRegions[_regionSku];
        }
        return null;
    }

    /// <summary>
    /// Builds a fresh key array on every call, so each call is linear in the map size. The index
    /// follows the dictionary's enumeration order, and out-of-range or negative indices give null.
    /// </summary>
    public TRegion getInGameRegionAt(int _idx)
    {
        if (mInGameRegions != null)
        {
            string[] regionSkus = mInGameRegions.Keys.ToArray();
            if(_idx >= 0 && _idx < regionSkus.Length)
            {
                return mInGameRegions[regionSkus[_idx]];
            }
        }
        return null;
    }

    public TRegion getOutOfGameRegionAt(int _idx)
    {
        if (mOutOfGameRegions != null)
        {
            string[] regionSkus = mOutOfGameRegions.Keys.ToArray();
            if (_idx >= 0 && _idx < regionSkus.Length)
            {
                return mOutOfGameRegions[regionSkus[_idx]];
            }
        }
        return null;
    }

    /// <summary>
    /// Treats both maps as one sequence, in-game regions first. For example, with 3 in-game and 2
    /// out-of-game regions, index 4 fails the first range check, becomes 4 - 3 = 1, and returns the
    /// second out-of-game region.
    /// </summary>
    public TRegion getRegionAt(int _idx)
    {
        if (mInGameRegions != null)
        {
            string[] regionSkus = mInGameRegions.Keys.ToArray();
            if (_idx >= 0 && _idx < regionSkus.Length)
            {
                return mInGameRegions[regionSkus[_idx]];
            }
            // The shift only happens when the in-game map exists; a null in-game map leaves the
            // index aimed straight at the out-of-game map.
            _idx -= mInGameRegions.Count;
        }
        if (mOutOfGameRegions != null)
        {
            string[] regionSkus = mOutOfGameRegions.Keys.ToArray();
            if (_idx >= 0 && _idx < regionSkus.Length)
            {
                return mOutOfGameRegions[regionSkus[_idx]];
            }
        }
        return null;
    }

    /// <summary>
    /// Same array-per-call indexing as the region accessors, over level skus in enumeration order.
    /// </summary>
    public TLevel getLevelAt(int _idx)
    {
        if(mLevels != null)
        {
            string[] levelSkus = mLevels.Keys.ToArray();
            if(_idx >= 0 && _idx < levelSkus.Length)
            {
                return mLevels[levelSkus[_idx]];
            }
        }
        return null;
    }

    public TDifficultyLevel getDifficultyLevelAt(int _idx)
    {
        if (mDifficultyLevels != null)
        {
            string[] difficultyLevelSkus = mDifficultyLevels.Keys.ToArray();
            if (_idx >= 0 && _idx < difficultyLevelSkus.Length)
            {
                return mDifficultyLevels[difficultyLevelSkus[_idx]];
            }
        }
        return null;
    }

    /// <summary>
    /// Matches on TLevel.Level, which is the difficulty sku a level points to, not the level's own
    /// sku. Returns the first match in enumeration order, or null.
    /// </summary>
    public TLevel getLevelWithDifficultyLevel(string _sku)
    {
        if(mLevels != null)
        {
            foreach(KeyValuePair<string, TLevel> pair in mLevels)
            {
                if(pair.Value.Level == _sku)
                {
                    return pair.Value;
                }
            }
        }
        return null;
    }


    /// <summary>
    /// Immutable wave data built by reloadContent from a wave definition and attached by sku to one
    /// difficulty level.
    /// </summary>
    public class TWave
    {
        private int mIncLife;
        private int mNumEnemies;
        private float mProbToGiveRewardWhenEnemyKilled;
        private float mDecSpeedAfterAttack;
        private string mCurrencyPerEnemyKill;
        private string mEnemies;
        private string mObjectSku;

        private TWave()
        {

        }

        public TWave(int _incLife, int _numEnemies, float _probToGiveRewardWhenEnemyKilled, float _decSpeedAfterAttack, string _currencyPerEnemyKill, string _enemies, string _objectSku)
        {
            this.mIncLife = _incLife;
            this.mNumEnemies = _numEnemies; 
            this.mProbToGiveRewardWhenEnemyKilled = _probToGiveRewardWhenEnemyKilled;
            this.mDecSpeedAfterAttack = _decSpeedAfterAttack;
            this.mCurrencyPerEnemyKill = string.Empty;
            this.mEnemies = _enemies;
            this.mObjectSku = _objectSku;
        }

        public int IncLife
        {
            get { return this.mIncLife; }
        }

        public int NumEnemies
        {
            get { return this.mNumEnemies; }
        }

        public float ProbToGiveRewardWhenEnemyKilled
        {
            get { return this.mProbToGiveRewardWhenEnemyKilled; }
        }

        public float DecSpeedAfterAttack
        {
            get { return this.mDecSpeedAfterAttack; }
        }

        public string CurrencyPerEnemyKill
        {
            get { return this.mCurrencyPerEnemyKill; }
        }

        public string Enemies
        {
            get { return this.mEnemies; }
        }

        public string ObjectSku
        {
            get { return this.mObjectSku; }
        }

        /// <summary>
        /// Parses mEnemies as semicolon-separated entries of comma-separated key:value pairs. For
        /// example, "sku:goblin,count:3;sku:orc,count:1" gives ["goblin", "orc"]. A new list is
        /// built on every read.
        /// </summary>
        public List<string> EnemiesSkus
        {
            get
            {
                List<string> result = new List<string>();
                if(this.mEnemies != string.Empty && this.mEnemies != null)
                {
                    string[] enemies = this.mEnemies.Split(';');
                    for(int i = 0; i < enemies.Length; ++i)
                    {
                        string[] values = enemies[i].Split(',');
                        // An entry without a comma is skipped even if it holds a sku pair, so
                        // "sku:goblin" alone yields nothing.
                        if(values.Length > 1)
                        {
                            string enemySku = string.Empty;
                            foreach(string value in values)
                            {
                                string[] skuValue = value.Split(':');
                                // A pair must split into exactly two parts with the key "sku". If
                                // an entry has several sku pairs, the last one wins.
                                if(skuValue.Length == 2 && skuValue[0] == "sku")
                                {
                                    enemySku = skuValue[1];
                                }
                            }
                            // Entries with no sku pair add nothing, so the result can be shorter
                            // than the number of entries.
                            if(enemySku != string.Empty)
                            {
                                result.Add(enemySku);
                            }
                        }
                    }
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Difficulty settings plus the Played flag that carries all per-level progress in this
    /// manager. TLevel and TRegion read that flag through Instance.
    /// </summary>
    public class TDifficultyLevel
    {
        private string mSku; 
        private int mNumSwaps;
        private string mRewards;
        private bool mEnemyAvatar;
        private int mEnergy;
        /// <summary>
        /// Starts false. TRegion.unlock sets it to true, and __lockAll resets it before saved
        /// progress is replayed.
        /// </summary>
        private bool mPlayed;

        /// <summary>
        /// Wave skus in the order reloadContent attached them, which is the wave definition
        /// enumeration order. getWaveSkuAt indexes into this list.
        /// </summary>
        private List<string> mWaveSkus;
        private int mAllies;

        private TDifficultyLevel()
        {

        }

        public TDifficultyLevel(string _sku, int _numSwaps, int _allies, string _rewards, bool _enemyAvatar, int _energy)
        {
            this.mSku = _sku;
            this.mNumSwaps = _numSwaps; 
            this.mRewards = _rewards;
            this.mEnemyAvatar = _enemyAvatar;
            this.mEnergy = _energy;
            this.mPlayed = false;

            this.mAllies = _allies;

            this.mWaveSkus = new List<string>();
        }

        public string Sku
        {
            get { return this.mSku; }
        }

        public int NumSwaps
        {
            get { return mNumSwaps; }
        }

        public string Rewards
        {
            get { return this.mRewards; }
        }

        public bool UseEnemyAvatar
        {
            get { return this.mEnemyAvatar; }
        }

        public int Energy
        {
            get { return this.mEnergy; }
        }

        public int CountWaves
        {
            get { return mWaveSkus != null ? this.mWaveSkus.Count : 0; }
        }

        public int Allies
        {
            get { return this.mAllies; }
        }

        public bool Played 
        {
            get { return this.mPlayed; }
            set 
            {
                this.mPlayed = value;
            }
        }

        /// <summary>
        /// No duplicate check; adding the same sku twice makes it count twice in CountWaves.
        /// </summary>
        public void addWave(string _waveSku)
        {
            this.mWaveSkus.Add(_waveSku);
        }

        public string getWaveSkuAt(int _idx)
        {
            if(mWaveSkus != null && _idx >= 0 && _idx < this.mWaveSkus.Count)
            {
                return this.mWaveSkus[_idx];
            }
            return null;
        }
    }



    /// <summary>
    /// Level data read from a level definition. Its progress comes from the difficulty level named
    /// by mLevel rather than from a flag of its own.
    /// </summary>
    public class TLevel
    {
        private string mSku;
        private string mPath;
        private string mFile;
        private string mBundle;
        private string mName;
        private string mNextLevel;
        private string mPrevLevel;
        /// <summary>
        /// The sku of a difficulty level, or empty when the definition has no level field. Played,
        /// CountStars, unlock and the region lookups all resolve through it.
        /// </summary>
        private string mLevel;
        private string mLoreTID;
        private string mCamera;

        private TLevel()
        {

        }

        public TLevel(string _sku, string _path, string _file, string _bundle, string _name, string _nextLevel, string _prevLevel, string _level, string _loreTID, string _camera)
        {
            this.mSku = _sku;
            this.mPath = _path;
            this.mFile = _file;
            this.mBundle = _bundle;
            this.mName = _name;
            this.mNextLevel = _nextLevel;
            this.mPrevLevel = _prevLevel;
            this.mLevel = _level;
            this.mLoreTID = _loreTID;
            this.mCamera = _camera;
        }

        public string Sku
        {
            get { return this.mSku; }
        }

        public string Name
        {
            get { return this.mName; }
        }

        public string Path
        {
            get { return this.mPath; }
        }

        public string File
        {
            get { return this.mFile; }
        }

        public string BundleID
        {
            get { return this.mBundle; }
        }

        public string NextLevel
        {
            get { return this.mNextLevel; }
        }

        public string PrevLevel
        {
            get { return this.mPrevLevel; }
        }

        public string Level
        {
            get { return this.mLevel; }
        }

        public string LoreTID
        {
            get { return this.mLoreTID; }
        }

        public string Cam
        {
            get { return this.mCamera; }
        }

        /// <summary>
        /// True only when mLevel is non-empty, names a loaded difficulty level, and that difficulty
        /// level's Played flag is set.
        /// </summary>
        public bool Played
        {
            get
            {
                if(this.mLevel != string.Empty && SpecialDungeonManager.Instance.existsDifficultyLevel(this.mLevel))
                {
                    TDifficultyLevel difficultyLevel = SpecialDungeonManager.Instance.getDifficultyLevel(this.mLevel);
                    if(difficultyLevel != null && difficultyLevel.Played)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Yields 0 or 1, using the same test as Played. TRegion.CountStars adds these up, so a
        /// region's stars never exceed its level count.
        /// </summary>
        public int CountStars
        {
            get
            {
                int result = 0;
                if (this.mLevel != string.Empty && SpecialDungeonManager.Instance.existsDifficultyLevel(this.mLevel))
                {
                    TDifficultyLevel difficultyLevel = SpecialDungeonManager.Instance.getDifficultyLevel(this.mLevel);
                    if (difficultyLevel != null && difficultyLevel.Played)
                    {
                        ++result;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Differs from Played when no difficulty level exists: a level whose mLevel is empty or
        /// unknown counts as played here, but gives false from Played.
        /// </summary>
        public bool difficultyPlayed()
        {
            if(SpecialDungeonManager.Instance.existsDifficultyLevel(this.mLevel))
            {
                TDifficultyLevel difficultyLevel = SpecialDungeonManager.Instance.getDifficultyLevel(this.mLevel);
                if (difficultyLevel != null && difficultyLevel.Played)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            
            return false;
        }
    }

    //--------------------------------------------------------
    public class TRegion
    {
        private string mSku;
        private string mName;
        private string mPrefabButton;
        private bool mInGame;
        /// <summary>
        /// Level skus in the order reloadContent attached them, the level definition enumeration
        /// order. unlock, PlayedLast and the first-level default for LastUnlocked all depend on
        /// this order.
        /// </summary>
        private List<string> mLevelSkus;
        private string mInGameTag;
        private string mPath;
        private List<DayOfWeek> mDaysOfWeekWhenUnlocked;
        /// <summary>
        /// A difficulty sku. reloadContent sets it to the first level's difficulty, and unlock
        /// recomputes it. It stays null for a region with no levels.
        /// </summary>
        private string mLastUnlocked;

        private TRegion()
        {

        }

        public TRegion(string _sku, string _name, string _prefabButton, bool _inGame, string _inGameTag, string _path, List<DayOfWeek> _daysOfWeekWhenUnlocked)
        {
            this.mSku = _sku;
            this.mName = _name;
            this.mPrefabButton = _prefabButton;
            this.mInGame = _inGame;       
            this.mInGameTag = _inGameTag;
            this.mPath = _path;

            // Copies the caller's list element by element, so later changes to that list do not
            // alter the region. The argument must not be null; reloadContent always passes a list.
            this.mDaysOfWeekWhenUnlocked = new List<DayOfWeek>();
            foreach (DayOfWeek dw in _daysOfWeekWhenUnlocked)
            {
                this.mDaysOfWeekWhenUnlocked.Add(dw);
            }

            this.mLevelSkus = new List<string>();
        }

        public string Sku
        {
            get { return this.mSku; }
        }

        public string Name
        {
            get { return this.mName; }
        }
        
        public string PrefabButton
        {
            get { return this.mPrefabButton; }
        }

        public bool InGame
        {
            get { return this.mInGame; }
        }

        public int CountLevels
        {
            get { return this.mLevelSkus != null ? this.mLevelSkus.Count : 0; }
        }

        public string InGameTag
        {
            get { return this.mInGameTag; }
        }

        public string Path
        {
            get { return this.mPath; }
        }
      
        public string LastUnlocked
        {
            get { return this.mLastUnlocked; }
            set
            {
                this.mLastUnlocked = value;
            }
        }

        /// <summary>
        /// True as soon as any level resolves and is Played. Skus that do not resolve to a loaded
        /// level are ignored.
        /// </summary>
        public bool Played
        {
            get
            {
                foreach(string levelSku in this.mLevelSkus)
                {
                    TLevel level = SpecialDungeonManager.Instance.getLevel(levelSku);
                    if(level != null && level.Played)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Checks only the last sku in the list. The region must have at least one level, since an
        /// empty list makes the index -1 and the indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public bool PlayedLast
        {
            get
            {
                string levelSku = this.mLevelSkus[mLevelSkus.Count - 1];
                TLevel level = SpecialDungeonManager.Instance.getLevel(levelSku);
                if(level != null && level.Played	)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Adds each resolvable level's 0-or-1 star count. For example, 4 levels with 2 played
        /// difficulties give 2.
        /// </summary>
        public int CountStars
        {
            get
            {
                int result = 0;
                foreach(string levelSku in this.mLevelSkus)
                {
                    TLevel level = SpecialDungeonManager.Instance.getLevel(levelSku);
                    if (level != null)
                    {
                        result += level.CountStars;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// True only when the unlock days list contains the value TimeUtils.Today() returns; a
        /// region defined with no valid days is never unlocked.
        /// </summary>
        public bool IsUnlocked
        {
            get { return this.mDaysOfWeekWhenUnlocked != null && this.mDaysOfWeekWhenUnlocked.Contains(TimeUtils.Today()); }
        }

        public void addLevel(string _levelSku)
        {
            this.mLevelSkus.Add(_levelSku);
        }

        public string getLevelSkuAt(int _idx)
        {
            if(this.mLevelSkus != null && _idx >= 0 && _idx < this.mLevelSkus.Count)
            {
                return this.mLevelSkus[_idx];
            }
            return null;
        }

        public TLevel getLevelAt(int _idx)
        {
            string sku = getLevelSkuAt(_idx);
            if(sku != null && sku != string.Empty)
            {
                return SpecialDungeonManager.Instance.getLevel(sku);
            }
            return null;
        }

        /// <summary>
        /// Returns true for an empty list. Skus that do not resolve to a level are skipped instead
        /// of counting as unplayed.
        /// </summary>
        public bool hasPlayedAllLevels()
        {
            int result = 0;
            if(mLevelSkus != null)
            {
                foreach(string levelSku in this.mLevelSkus)
                {
                    TLevel level = SpecialDungeonManager.Instance.getLevel(levelSku);
                    if(level != null && !level.Played)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public bool containsLevel(string _levelSku)
        {
            return mLevelSkus != null && mLevelSkus.Contains(_levelSku);
        }

        /// <summary>
        /// Resolves each level through Instance and compares its Level field, the difficulty sku,
        /// against the argument.
        /// </summary>
        public bool containsDifficultyLevel(string _difficultyLevelSku)
        {
            if(mLevelSkus != null)
            {
                foreach(string levelSku in mLevelSkus)
                {
                    TLevel level = SpecialDungeonManager.Instance.getLevel(levelSku);
                    if(level != null && level.Level == _difficultyLevelSku)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Marks difficulties played up to and including the target, then moves LastUnlocked to the
        /// next unplayed one. For example, with levels A(d1), B(d2) and C(d3, no next),
        /// unlock("d2") marks d1 and d2. The first pass sets LastUnlocked to d2, and the second
        /// pass moves it to d3.
        /// </summary>
        public void unlock(string _difficultyLevelSku)
        {
            // Cleared first so that a stale value cannot survive when no level matches in either
            // pass.
            this.mLastUnlocked = string.Empty;
            if(this.mLevelSkus != null)
            {
                foreach(string levelSku in mLevelSkus)
                {
                    TLevel level = SpecialDungeonManager.Instance.getLevel(levelSku);
                    if(level != null)
                    {
                        TDifficultyLevel difficultyLevel = SpecialDungeonManager.Instance.getDifficultyLevel(level.Level);
                        if(difficultyLevel != null)
                        {
                            difficultyLevel.Played = true;
                        }
                        // A level with an empty NextLevel also sets the value, so when the target
                        // sku is not in this region, the pass marks every level played and ends on
                        // the last-in-chain level's difficulty.
                        if(level.Level == _difficultyLevelSku || level.NextLevel == string.Empty)
                        {
                            this.mLastUnlocked = level.Level;
                        }
                        // Stops marking at the target, so levels after it keep their current
                        // Played flags.
                        if(level.Level == _difficultyLevelSku)
                        {
                            break;
                        }
                    }
                }
            }

            // Second pass: the first level, in list order, whose difficulty is still unplayed
            // becomes LastUnlocked. If every difficulty is already played, the value from the
            // first pass stands.
            foreach(string levelSku in this.mLevelSkus)
            {
                TLevel level = SpecialDungeonManager.Instance.getLevel(levelSku);
                if(level != null)
                {
                    TDifficultyLevel difficultyLevel = SpecialDungeonManager.Instance.getDifficultyLevel(level.Level);
                    if(difficultyLevel != null && !difficultyLevel.Played)
                    {
                        this.mLastUnlocked = level.Level;
                        break;
                    }
                }
                
            }
        }

        /// <summary>
        /// Returns the same value as the LastUnlocked property.
        /// </summary>
        public string getLastUnlocked()
        {
            return this.LastUnlocked;
        }
    }

    //--------------------------------------------------------
    // IContentManager implementation
    //--------------------------------------------------------
    public override void reloadContent()
    {
        // Fresh dictionaries replace the old ones, so a reload discards every Played flag and
        // LastUnlocked value; progress has to be restored afterwards through loadPersistence.
        this.mLevels = new Dictionary<string, TLevel>();
        this.mDifficultyLevels = new Dictionary<string, TDifficultyLevel>();
        this.mWaves = new Dictionary<string, TWave>();
        this.mInGameRegions = new Dictionary<string, TRegion>();
        this.mOutOfGameRegions = new Dictionary<string, TRegion>();
        // get the info from definitions        
        Dictionary<string, DefinitionNode> regionDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_SD_REGIONS);
        if (regionDefinitions != null)
        {
            foreach (KeyValuePair<string, DefinitionNode> pair in regionDefinitions)
            {                
                // A region definition missing any of these five fields is skipped entirely. Its
                // levels then find no region and stay unattached.
                if (pair.Value.Has("name") && pair.Value.Has("prefabButton") && pair.Value.Has("inGame") && pair.Value.Has("path") && pair.Value.Has("unlock"))
                {
                    string inGameTag = string.Empty;
                    if(pair.Value.Has("inGameTag"))
                    {
                        inGameTag = pair.Value.Get("inGameTag");
                    }

                    List<DayOfWeek> daysOfWeekWhenUnlocked = new List<DayOfWeek>();
                    // Maps the tokens "1" to "7" onto Monday to Sunday. For example, "1,3,7" gives
                    // Monday, Wednesday and Sunday. Tokens with spaces, such as " 3", and any
                    // other values are ignored.
                    string[] days = pair.Value.Get("unlock").Split(',');
                    foreach (string day in days)
                    {
                        if (day == "1")
                        {
                            daysOfWeekWhenUnlocked.Add(DayOfWeek.Monday);
                        }
                        else if (day == "2")
                        {
                            daysOfWeekWhenUnlocked.Add(DayOfWeek.Tuesday);
                        }
                        else if (day == "3")
                        {
                            daysOfWeekWhenUnlocked.Add(DayOfWeek.Wednesday);
                        }
                        else if (day == "4")
                        {
                            daysOfWeekWhenUnlocked.Add(DayOfWeek.Thursday);
                        }
                        else if (day == "5")
                        {
                            daysOfWeekWhenUnlocked.Add(DayOfWeek.Friday);
                        }
                        else if (day == "6")
                        {
                            daysOfWeekWhenUnlocked.Add(DayOfWeek.Saturday);
                        }
                        else if (day == "7")
                        {
                            daysOfWeekWhenUnlocked.Add(DayOfWeek.Sunday);
                        }
                    }

                    // Falls back to false, which files the region under out-of-game.
                    bool inGame = pair.Value.GetAsBool("inGame", false);

                    
                    if (inGame)
                    {
                        // Dictionary.Add throws on a duplicate key. The keys come from a single
                        // definitions dictionary, so they are unique within this category.
                        mInGameRegions.Add(pair.Key, new TRegion(pair.Key, pair.Value.Get("name"), pair.Value.Get("prefabButton"), inGame, inGameTag, pair.Value.Get("path"), daysOfWeekWhenUnlocked));
                    }
                    else
                    {
                        mOutOfGameRegions.Add(pair.Key, new TRegion(pair.Key, pair.Value.Get("name"), pair.Value.Get("prefabButton"), inGame, inGameTag, pair.Value.Get("path"), daysOfWeekWhenUnlocked));
                    }
                }
            }
        }
        
        // Levels definitions
        Dictionary<string, DefinitionNode> levelDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_SD_LEVELS);
        if (levelDefinitions != null)
        {
            foreach (KeyValuePair<string, DefinitionNode> pair in levelDefinitions)
            {
                // Levels missing any of these fields are dropped and never attached to a region.
                if (pair.Value.Has("path") && pair.Value.Has("file") && pair.Value.Has("name") && pair.Value.Has("region") && pair.Value.Has("camera"))
                {
                    string bundleId = string.Empty;
                    if(pair.Value.Has("bundle"))
                    {
                        bundleId = pair.Value.Get("bundle");
                    }
                    string nextLevel = string.Empty;
                    if(pair.Value.Has("next"))
                    {
                        nextLevel = pair.Value.Get("next");
                    }
                    string prevLevel = string.Empty;
                    if(pair.Value.Has("prev"))
                    {
                        prevLevel = pair.Value.Get("prev");
                    }
                    string level = string.Empty;
                    if (pair.Value.Has("level"))
                    {
                        level = pair.Value.Get("level");
                    }
                    string loreTID = string.Empty;
                    if(pair.Value.Has("lore"))
                    {
                        loreTID = pair.Value.Get("lore");
                    }
                    string camera = string.Empty;
                    // Camera is already required above, so this branch always runs.
                    if (pair.Value.Has("camera"))
                    {
                        camera = pair.Value.Get("camera");
                    }
                    // The level is stored even when its region is not found below; it can then be
                    // reached by sku, but no region lists it.
                    mLevels.Add(pair.Key, new TLevel(pair.Key, pair.Value.Get("path"), pair.Value.Get("file"), bundleId, pair.Value.Get("name"), nextLevel, prevLevel, level, loreTID, camera));
                    
                    
                    // Regions must already be loaded here. The in-game map is checked first, so a
                    // region key present in both maps gets the level only in-game.
                    if(mInGameRegions.ContainsKey(pair.Value.Get("region")))
                    {
                        mInGameRegions[pair.Value.Get("region")].addLevel(pair.Key);
                    }
                    else if(mOutOfGameRegions.ContainsKey(pair.Value.Get("region")))
                    {
                        mOutOfGameRegions[pair.Value.Get("region")].addLevel(pair.Key);
                    }
                }
            }
        }

        Dictionary<string, DefinitionNode> difficultyDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_SD_DIFFICULTY_LEVELS);
        if(difficultyDefinitions != null)
        {
            foreach(KeyValuePair<string, DefinitionNode> pair in difficultyDefinitions)
            {
                // Difficulty definitions without swaps, enemyAvatar, energy and allies are
                // skipped; rewards is optional and defaults to empty.
                if (pair.Value.Has("swaps") && pair.Value.Has("enemyAvatar") && pair.Value.Has("energy") && pair.Value.Has("allies"))
                {
                    string rewards = string.Empty;
                    if(pair.Value.Has("rewards"))
                    {
                        rewards = pair.Value.Get("rewards");
                    }
                    mDifficultyLevels.Add(pair.Key, new TDifficultyLevel(pair.Key, pair.Value.GetAsInt("swaps", 0), pair.Value.GetAsInt("allies", 0), rewards, pair.Value.GetAsBool("enemyAvatar", false), pair.Value.GetAsInt("energy", 0)));
                }
            }
        }

        Dictionary<string, DefinitionNode> waveDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_SD_WAVES);
        if (waveDefinitions != null)
        {
            foreach (KeyValuePair<string, DefinitionNode> pair in waveDefinitions)
            {
                // All seven fields are required; objects is optional and defaults to empty.
                if (pair.Value.Has("incLifeAfterFinish") && pair.Value.Has("probToGiveRewardWhenEnemyKilled") && pair.Value.Has("currencyPerEnemyKill") && pair.Value.Has("numEnemies") && pair.Value.Has("enemies") && pair.Value.Has("difficultyLevel") && pair.Value.Has("decSpeedAfterAttack"))
                {
                    string objectSku = string.Empty;
                    if(pair.Value.Has("objects"))
                    {
                        objectSku = pair.Value.Get("objects");
                    }
                    // Missing numbers fall back to 0 for the integers and 1 for both floats.
                    mWaves.Add(pair.Key, new TWave(pair.Value.GetAsInt("incLifeAfterFinish", 0), pair.Value.GetAsInt("numEnemies", 0), pair.Value.GetAsFloat("probToGiveRewardWhenEnemyKilled", 1f), pair.Value.GetAsFloat("decSpeedAfterAttack", 1f), pair.Value.Get("currencyPerEnemyKill"), pair.Value.Get("enemies"), objectSku));
                    // Depends on difficulty levels having been loaded just above. A wave whose
                    // difficulty is unknown is stored but attached to no difficulty level.
                    if(mDifficultyLevels.ContainsKey(pair.Value.Get("difficultyLevel")))
                    {
                        mDifficultyLevels[pair.Value.Get("difficultyLevel")].addWave(pair.Key);
                    }                    
                }
            }
        }

        // Default progress: each region with levels points LastUnlocked at its first level's
        // difficulty. For example, a region [A(d1), B(d2)] starts with LastUnlocked = d1.
        for(int i = 0; i < this.CountRegions; ++i)
        {
            TRegion region = this.getRegionAt(i);
            if(region != null && region.CountLevels > 0)
            {
                string levelSku = region.getLevelSkuAt(0);
                TLevel level = this.getLevel(levelSku);
                if(level != null)
                {
                    region.LastUnlocked = level.Level;
                } 
            }
        }
    }

    //--------------------------------------------------------
    // UNLOCKED LEVELS MANAGEMENT
    //--------------------------------------------------------


    private void __lockAll()
    {
        // Resets only the Played flags; regions keep their LastUnlocked until an unlock call
        // recomputes it.
        if(mDifficultyLevels != null)
        {
            foreach(KeyValuePair<string, TDifficultyLevel> pair in mDifficultyLevels)
            {
                pair.Value.Played = false;
            }
        }
    }

    /// <summary>
    /// Resolves the region through the in-game search only, so a difficulty that lives only in an
    /// out-of-game region changes nothing.
    /// </summary>
    public void unlock(string _difficultyLevel)
    {
        TRegion region = Instance.getRegionWithDifficultyLevel(_difficultyLevel);
        if(region != null)
        {
            region.unlock(_difficultyLevel);
        }
        // Missions are checked even when no region matched.
        MissionsManager.Instance.checkMissions();
    }

    /// <summary>
    /// A null node leaves the current state untouched. Otherwise all flags are cleared and each
    /// saved sku is unlocked in array order. Because unlock only ever sets flags to true, earlier
    /// entries stay played.
    /// </summary>
    public void loadPersistence(JSONNode _unlockedLevels)
    {
        if (_unlockedLevels != null)
        {
            __lockAll();
            JSONArray array = _unlockedLevels.AsArray;
            for (int i = 0; i < array.Count; ++i)
            {
                // A string element's ToString includes its JSON quotes, which are stripped to get
                // the bare sku.
                string levelSku = array[i].ToString().Replace("\"", string.Empty);
                TRegion region = Instance.getRegionWithDifficultyLevel(levelSku);
                if(region != null)
                {                    
                    region.unlock(levelSku);
                }
            }
        }
    }

    /// <summary>
    /// Counts the PrevLevel hops back to the first level of the chain. For example, with C pointing
    /// back to B and B back to A, which has no prev, C gives 2. An unknown sku gives 0.
    /// </summary>
    public int playedLevelNumber(string _levelSku)
    {
        int result = 0;
        if (mLevels != null && mLevels.Count > 0)
        {
            Debug.Log(mLevels.Keys.ToList()[0]);
        }
        if (mLevels != null && mLevels.ContainsKey(_levelSku))
        {
            TLevel level = mLevels[_levelSku];
            while(level != null && !string.IsNullOrEmpty(level.PrevLevel))
            {
                ++result;
                // Each PrevLevel in the chain must be a loaded level sku, because the indexer
                // throws KeyNotFoundException for one that is not.
                level = mLevels[level.PrevLevel];
            }
        }
        return result;
    }    
}
