using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using SimpleJSON;

/// <summary>
/// Singleton content manager; reloadContent discards and rebuilds every dictionary, so any object
/// or progress flag read earlier belongs to the previous load.
/// </summary>
public class LevelManager : IContentManager
{
	/** PUBLIC TYPES **/

	public enum eDifficulty
	{
		E_EASY,
		E_NORMAL,
		E_HARD
	}

	/** PUBLIC **/

	// Level
	public class TLevel
	{
		/// <summary>
		/// Values map to indices 0, 1 and 2 through difficultyLevelFromInt, and TRegion.unlock
		/// walks difficulties in this same order.
		/// </summary>
		public enum eDifficultyLevel
		{
			E_EASY,
			E_MEDIUM,
			E_HARD
		}

		// Definition
		protected string mSku;
		protected string mPath;
		protected string mFile;
		protected string mBundle;
		protected string mName;
		/// <summary>
		/// mNextLevel and mPrevLevel hold level skus; mEasyLevel, mMediumLevel and mHardLevel hold
		/// difficulty-level skus. reloadContent passes string.Empty for any of these whose key is
		/// absent from the definition.
		/// </summary>
		protected string mNextLevel;
		protected string mPrevLevel;
		protected string mEasyLevel;
		protected string mMediumLevel;
		protected string mHardLevel;
		protected string mLoreTID;
		protected string mCamera;

		/// <summary>
		/// Transforms an int into a difficulty level
		/// </summary>
		/// <returns>The difficulty level.</returns>
		/// <param name="value">Difficulty index</param>
		public static eDifficultyLevel difficultyLevelFromInt(int value)
		{
			// Only 1 and 2 are mapped explicitly; every other value, including 0, negatives and 3
			// or more, falls back to E_EASY.
			switch (value)
			{
				case 1:
					return eDifficultyLevel.E_MEDIUM;
				case 2:
					return eDifficultyLevel.E_HARD;
				default:
					return eDifficultyLevel.E_EASY;
			}
		}

		/// <summary>
		/// The parameterless constructor is private, so every instance must be built with all of
		/// its definition values.
		/// </summary>
		private TLevel() {}

		public TLevel(string _sku, string _path, string _file, string _bundle, string _name, string _nextLevel, string _prevLevel, string _easyLevel, string _mediumLevel, string _hardLevel, string _loreTID, string _camera)
		{
			mSku = _sku;
			mPath = _path;
			mFile = _file;
			mBundle = _bundle;
			mName = _name;
			mNextLevel = _nextLevel;
			mPrevLevel = _prevLevel;
			mEasyLevel = _easyLevel;
			mMediumLevel = _mediumLevel;
			mHardLevel = _hardLevel;
			mLoreTID = _loreTID;
			mCamera = _camera;
		}

		// Properties
		public string Sku { get { return mSku; } }
		public string Name { get { return mName; } }
		public string Path { get { return mPath; } }
		public string File { get { return mFile; } }
		public string BundleID { get { return mBundle; } }
		public string NextLevel { get { return mNextLevel; } }
		public string PrevLevel { get { return mPrevLevel; } }
		public string EasyLevel { get { return mEasyLevel; } }
		public string MediumLevel { get { return mMediumLevel; } }
		public string HardLevel { get { return mHardLevel; } }
		public string LoreTID { get { return mLoreTID; } }
		public string Cam { get { return mCamera; } }
		/// <summary>
		/// True as soon as any one of the three variants is non-empty, is present in the manager's
		/// difficulty-level dictionary and is marked Played. Variants that are empty or unknown are
		/// skipped rather than counted as played.
		/// </summary>
		public bool Played
		{
			get
			{
				if(mEasyLevel != string.Empty && LevelManager.Instance.existsDifficultyLevel(mEasyLevel))
				{
					TDifficultyLevel easyLevel = LevelManager.Instance.getDifficultyLevel(mEasyLevel);
					if(easyLevel != null && easyLevel.Played)
					{
						return true;
					}
				}
				if(mMediumLevel != string.Empty && LevelManager.Instance.existsDifficultyLevel(mMediumLevel))
				{
					TDifficultyLevel mediumLevel = LevelManager.Instance.getDifficultyLevel(mMediumLevel);
					if(mediumLevel != null && mediumLevel.Played)
					{
						return true;
					}
				}
				if(mHardLevel != string.Empty && LevelManager.Instance.existsDifficultyLevel(mHardLevel))
				{
					TDifficultyLevel hardLevel = LevelManager.Instance.getDifficultyLevel(mHardLevel);
					if(hardLevel != null && hardLevel.Played)
					{
						return true;
					}
				}

				return false;
			}
		}
		/// <summary>
		/// Counts played variants by the same rules as Played, so the result ranges from 0 to 3.
		/// For example, with easy and hard played and medium unplayed, the result is 2.
		/// </summary>
		public int CountStars
		{
			get
			{
				int playedCount = 0;

				if(mEasyLevel != string.Empty && LevelManager.Instance.existsDifficultyLevel(mEasyLevel))
				{
					TDifficultyLevel easyLevel = LevelManager.Instance.getDifficultyLevel(mEasyLevel);
					if(easyLevel != null && easyLevel.Played)
					{
						playedCount++;
					}
				}
				if(mMediumLevel != string.Empty && LevelManager.Instance.existsDifficultyLevel(mMediumLevel))
				{
					TDifficultyLevel mediumLevel = LevelManager.Instance.getDifficultyLevel(mMediumLevel);
					if(mediumLevel != null && mediumLevel.Played)
					{
						playedCount++;
					}
				}
				if(mHardLevel != string.Empty && LevelManager.Instance.existsDifficultyLevel(mHardLevel))
				{
					TDifficultyLevel hardLevel = LevelManager.Instance.getDifficultyLevel(mHardLevel);
					if(hardLevel != null && hardLevel.Played)
					{
						playedCount++;
					}
				}

				return playedCount;
			}
		}

		// PUBLIC METHODS
		public bool difficultyPlayed(TLevel.eDifficultyLevel _difficultyLevel)
		{
			// Unlike Played, a variant whose sku is not a loaded difficulty level (an empty sku
			// included) counts as played. Region checks such as hasPlayedAllLevelsOnDifficulty and
			// CanBePlayed therefore do not block on levels that lack that difficulty.
			switch(_difficultyLevel)
			{
				case TLevel.eDifficultyLevel.E_EASY:
					if(LevelManager.Instance.existsDifficultyLevel(mEasyLevel))
					{
						TDifficultyLevel easyLevel = LevelManager.Instance.getDifficultyLevel(mEasyLevel);
						if(easyLevel != null && easyLevel.Played) return true;
					}
					else
					{
						// if level does not exist it can't be selected. (Used to manage local levels)
						return true;
					}
					break;								
				case TLevel.eDifficultyLevel.E_MEDIUM:
					if(LevelManager.Instance.existsDifficultyLevel(mMediumLevel))
					{
						TDifficultyLevel mediumLevel = LevelManager.Instance.getDifficultyLevel(mMediumLevel);
						if(mediumLevel != null && mediumLevel.Played) return true;
					}
					else
					{
						// if level does not exist it can't be selected. (Used to manage local levels)
						return true;
					}
					break;
				case TLevel.eDifficultyLevel.E_HARD:
					if(LevelManager.Instance.existsDifficultyLevel(mHardLevel))
					{
						TDifficultyLevel hardLevel = LevelManager.Instance.getDifficultyLevel(mHardLevel);
						if(hardLevel != null && hardLevel.Played) return true;
					}
					else
					{
						// if level does not exist it can't be selected. (Used to manage local levels)
						return true;
					}
					break;
			}

			// Reached when the variant exists but is not marked Played.
			return false;
		}
	}

	// Tutorial Difficulty Level
	public class TTutorialDifficultyLevel
	{		
		// Definition
		protected string mSku;		
		protected string mRewards;
		/// <summary>
		/// Sku of the regular TDifficultyLevel that this entry overrides. TDifficultyLevel finds
		/// its tutorial entry by comparing against this value, not against mSku.
		/// </summary>
		protected string mDifficultyLevelSku;
		protected int mAllies;
		/// <summary>
		/// Filled from the definition's overrideEnergy key.
		/// </summary>
		protected int mEnergy;

		// Logic				
		protected List<string> mWaveSkus;

		private TTutorialDifficultyLevel() {}

		public TTutorialDifficultyLevel(string _sku, int _allies, string _rewards, string _dlSku, int _energy)
		{
			mSku = _sku;			
			mRewards = _rewards;
			mAllies = _allies;
			mDifficultyLevelSku = _dlSku;
			mEnergy = _energy;

			// Waves are appended later by reloadContent when a wave's difficultyLevel key names
			// this entry and does not name a regular difficulty level.
			mWaveSkus = new List<string>();
		}

		// Properties
		public string Sku{ get { return mSku; } }
		public string Rewards{ get { return mRewards; } }
		public string DifficultyLevelSku{ get { return mDifficultyLevelSku; } }		
		public int Allies { get { return mAllies; } }
		public int Energy { get { return mEnergy; } }
		public int CountWaves{ get { return mWaveSkus != null ? mWaveSkus.Count : 0; } }
		
		// METHODS
		public void addWave(string _waveSku)
		{
			mWaveSkus.Add(_waveSku);
		}
		
		/// <summary>
		/// Returns null for any index outside 0..count-1.
		/// </summary>
		public string getWaveSkuAt(int _idx)
		{
			if(mWaveSkus != null)
			{
				if(_idx >=0 && _idx < mWaveSkus.Count)
				{
					return mWaveSkus[_idx];
				}
			}
			
			return null;
		}
	}
	
	// Difficulty Level
	public class TDifficultyLevel
	{
		// Definition
		protected string mSku;
		protected int mNumSwaps;
		protected string mRewards;
		protected string mRewardsInstant;
		protected bool mEnemyAvatar;
		protected int mEnergy;
		/// <summary>
		/// The only progress state in the manager. It starts false, is set by TRegion.unlock and is
		/// cleared by __lockAll.
		/// </summary>
		protected bool mPlayed;
		protected int mAllies;
				
		// Logic				
		protected List<string> mWaveSkus;

		private TDifficultyLevel() {}

		public TDifficultyLevel(string _sku, int _numSwaps, int _allies, string _rewards, string _rewardsInstant, bool _enemyAvatar, int _energy)
		{
			mSku = _sku;
			mNumSwaps = _numSwaps;			
			mRewards = _rewards;
			mRewardsInstant = _rewardsInstant;
			mEnemyAvatar = _enemyAvatar;
			mEnergy = _energy;
			mPlayed = false;
			mAllies = _allies;

			mWaveSkus = new List<string>();
		}
		
		// Properties
		public string Sku{ get { return mSku; } }
		public int NumSwaps{ get { return mNumSwaps; } }
		public string RewardsInstant{ get { return mRewardsInstant; } }
		public bool UseEnemyAvatar{ get { return mEnemyAvatar; } }
		/// <summary>
		/// True only while tutorial dungeons are enabled and some tutorial entry links to this sku.
		/// The lookup is a linear scan over all tutorial entries.
		/// </summary>
		public bool HasValidTutorial
		{ 
			get 
			{
				return TutorialManager.Instance.AreTutorialDungeonsEnabled &&
					   LevelManager.Instance.getTutorialDifficultyLevelByLinkedSku(mSku) != null; 
			}
		}
		/// <summary>
		/// The four properties below share one rule: while tutorial dungeons are enabled and a
		/// tutorial entry links to this sku, that entry's value replaces this level's own value.
		/// </summary>
		public int CountWaves
		{
			get
			{
				if(TutorialManager.Instance.AreTutorialDungeonsEnabled)
				{
					LevelManager.TTutorialDifficultyLevel tutorial = LevelManager.Instance.getTutorialDifficultyLevelByLinkedSku(mSku);
					if(tutorial != null)
					{
						return tutorial.CountWaves;
					}
				}
				return mWaveSkus != null? mWaveSkus.Count : 0;	
			}
		}
		public int Energy
		{
			get
			{
				if(TutorialManager.Instance.AreTutorialDungeonsEnabled)
				{
					LevelManager.TTutorialDifficultyLevel tutorial = LevelManager.Instance.getTutorialDifficultyLevelByLinkedSku(mSku);
					if(tutorial != null)
					{
						return tutorial.Energy;
					}
				}
				return mEnergy;
			}
		}
		public string Rewards
		{
			get
			{
				if(TutorialManager.Instance.AreTutorialDungeonsEnabled)
				{
					LevelManager.TTutorialDifficultyLevel tutorial = LevelManager.Instance.getTutorialDifficultyLevelByLinkedSku(mSku);
					if(tutorial != null)
					{
						return tutorial.Rewards;
					}
				}
				return mRewards;	
			}
		}
		public int Allies
		{
			get
			{
				if(TutorialManager.Instance.AreTutorialDungeonsEnabled)
				{
					LevelManager.TTutorialDifficultyLevel tutorial = LevelManager.Instance.getTutorialDifficultyLevelByLinkedSku(mSku);
					if(tutorial != null)
					{
						return tutorial.Allies;
					}
				}
				return mAllies;	
			}
		}
		public bool Played { set{ mPlayed = value; } get { return mPlayed; } }

		
		// METHODS
		public void addWave(string _waveSku)
		{
			mWaveSkus.Add(_waveSku);
		}
		
		/// <summary>
		/// Scans the tutorial entries itself and uses the first one that links to this sku. Once
		/// such an entry is found, its answer is returned even when it is null for an out-of-range
		/// index; this level's own waves are not tried in that case.
		/// </summary>
		public string getWaveSkuAt(int _idx)
		{
			if(TutorialManager.Instance.AreTutorialDungeonsEnabled)
			{
				for(int i = 0, count = LevelManager.Instance.CountTutorialDifficultyLevels; i < count; ++i)
				{
					LevelManager.TTutorialDifficultyLevel tutorial = LevelManager.Instance.getTutorialDifficultyLevelAt(i);
					if(tutorial != null && tutorial.DifficultyLevelSku == mSku)
					{
						return tutorial.getWaveSkuAt(_idx);
					}
				}
			}

			// Own wave list; null for an out-of-range index.
			if(mWaveSkus != null)
			{
				if(_idx >=0 && _idx < mWaveSkus.Count)
				{
					return mWaveSkus[_idx];
				}
			}
			
			return null;
		}
	}
	
	// Wave
	public class TWave
	{		
		// Definition
		protected int mIncLife;
		protected int mNumEnemies;		
		protected float mProbToGiveRewardWhenEnemyKilled;
		protected float mDecSpeedAfterAttack;
		protected string mCurrencyPerEnemyKill;
		/// <summary>
		/// Raw enemy description: entries separated by ';', each made of ','-separated key:value
		/// fields. EnemiesSkus extracts the sku fields from it.
		/// </summary>
		protected string mEnemies;
		protected string mObjectSku;
		
		private TWave() {}

		public TWave(int _incLife, int _numEnemies, float _probToGiveRewardWhenEnemyKilled, float _decSpeedAfterAttack, string _currencyPerEnemyKill, string _enemies, string _objectSku)
		{
			mIncLife = _incLife;
			mNumEnemies = _numEnemies;			
			mProbToGiveRewardWhenEnemyKilled = _probToGiveRewardWhenEnemyKilled;
			mDecSpeedAfterAttack = _decSpeedAfterAttack;
			mCurrencyPerEnemyKill = string.Empty; // Deactivated
			mEnemies = _enemies;
			mObjectSku = _objectSku;
		}
		
		// Properties
		public int IncLife{ get { return mIncLife; } }
		public int NumEnemies{ get { return mNumEnemies; } }		
		public float ProbToGiveRewardWhenEnemyKilled{ get { return mProbToGiveRewardWhenEnemyKilled; } }
		public float DecSpeedAfterAttack{ get { return mDecSpeedAfterAttack; } }
		public string CurrencyPerEnemyKill{ get { return mCurrencyPerEnemyKill; } }
		public string Enemies{ get { return mEnemies; } }
		public string ObjectSku{ get { return mObjectSku; } }
		/// <summary>
		/// Parses mEnemies into a fresh list on every read. For example, "sku:orc,n:2;sku:elf,n:1"
		/// yields ["orc", "elf"]. An entry with only one comma field, such as "sku:orc" on its own,
		/// is skipped. Fields that do not split into exactly two parts on ':' are ignored. If an
		/// entry has several sku fields, the last one wins.
		/// </summary>
		public List<string> EnemiesSkus
		{
			get
			{
				List<string> result = new List<string>();
				// Null and empty descriptions both yield an empty list.
				if(mEnemies != string.Empty && mEnemies != null)
				{
					// Parse enemies
					string[] enemiesSkus = mEnemies.Split(';');
					for(int i = 0; i < enemiesSkus.Length; ++i)
					{
						string[] enemyData = enemiesSkus[i].Split(',');
						if(enemyData.Length > 1)
						{
							string enemySku = string.Empty;
							foreach(string elem in enemyData)
							{
								string[] enemyTuple = elem.Split(':');
								if(enemyTuple.Length == 2)
								{
									if(enemyTuple[0] == "sku")
									{
										enemySku = enemyTuple[1];                                
									}
								}                                
							}
							
							// Entries without any sku field add nothing.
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

	// Region
	public class TRegion
	{
		/// <summary>
		/// Selects which of the three reward strings nilReward clears.
		/// </summary>
		public enum eRewardType
		{
			E_FIRST_REWARD,
			E_SECOND_REWARD,
			E_THIRD_REWARD
		}

		// Definition
		protected string mSku;
		protected string mName;
		protected string mPrefabButton;
		protected string mNextSku;
		protected string mPrevSku;
		protected bool mInGame;
		/// <summary>
		/// Level skus in the order reloadContent attached them, which is the enumeration order of
		/// the level definitions. unlock, PlayedLast and the last-unlocked markers all depend on
		/// this order.
		/// </summary>
		protected List<string> mLevelSkus;
		protected string m1stReward;
		protected string m2ndReward;
		protected string m3rdReward;		
		protected string mInGameTag;
		protected string mPath;
		protected bool mEnabled;

		// On loading, we tag the last level unlocked at the moment.
		protected string mLastUnlockedEasy;
		protected string mLastUnlockedMedium;
		protected string mLastUnlockedHard;
		/// <summary>
		/// Seeded by reloadContent to the first level's easy variant and recomputed by unlock.
		/// getLastUnlocked reads them by difficulty.
		/// </summary>
		public string LastUnlockedEasy
		{
			get { return mLastUnlockedEasy; }
			set { mLastUnlockedEasy = value; }
		}
		public string LastUnlockedMedium
		{
			get { return mLastUnlockedMedium; }
			set { mLastUnlockedMedium = value; }
		}
		public string LastUnlockedHard
		{
			get { return mLastUnlockedHard; }
			set { mLastUnlockedHard = value; }
		}
							
		private TRegion() {}

		public TRegion(string _sku, string _name, string _prefabButton, string _nextSku, string _prevSku, bool _inGame, string _1stReward, string _2ndReward, string _3rdReward, string _inGameTag, string _path, bool _enabled)
		{
			mSku = _sku;
			mName = _name;
			mPrefabButton = _prefabButton;
			mNextSku = _nextSku;
			mPrevSku = _prevSku;
			mInGame = _inGame;
			m1stReward = _1stReward;
			m2ndReward = _2ndReward;
			m3rdReward = _3rdReward;
			mInGameTag = _inGameTag;
			mPath = _path;
			mEnabled = _enabled;

			mLevelSkus = new List<string>();			
		}
	
		// Properties
		public string Sku{ get { return mSku; } }
		public string Name{ get { return mName; } }
		public string PrefabButton{ get { return mPrefabButton; } }
		public string NextSku{ get { return mNextSku; } }
		public string PrevSku{ get { return mPrevSku; } }
		public bool InGame{ get { return mInGame; } }
		public int CountLevels{ get { return mLevelSkus != null ? mLevelSkus.Count : 0; } }
		public string FirstReward{ get { return m1stReward; } }
		public string SecondReward{ get { return m2ndReward; } }
		public string ThirdReward{ get { return m3rdReward; } }		
		public string InGameTag{ get { return mInGameTag; } }
		public string Path { get { return mPath; } }
		public bool Enabled { get { return mEnabled; } }
		/// <summary>
		/// True if any level in the region has any played variant; skus not found as levels are
		/// ignored.
		/// </summary>
		public bool Played
		{
			get
			{
				foreach(string levelSku in mLevelSkus)
				{
					TLevel level = LevelManager.Instance.getLevel(levelSku);	
					if(level != null && level.Played)	
					{
						return true;
					}
				}
				return false;
			}		
		}
		/// <summary>
		/// Looks only at the last level sku in the list and reports whether that level has any
		/// played variant.
		/// </summary>
		public bool PlayedLast
		{
			get
			{
				string levelSku = mLevelSkus[mLevelSkus.Count-1];
				TLevel level = LevelManager.Instance.getLevel(levelSku);	
				if(level != null && level.Played)	
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Sum of the per-level star counts. For example, three levels with 3, 1 and 0 played
		/// variants give 4.
		/// </summary>
		public int CountStars
		{
			get
			{
				int playedCount = 0;
				foreach(string levelSku in mLevelSkus)
				{
					TLevel level = LevelManager.Instance.getLevel(levelSku);	
					if(level != null)
					{
						playedCount += level.CountStars;
					}
				}

				return playedCount;
			}
		}
		/// <summary>
		/// Counts levels whose easy variant sku resolves to a loaded difficulty level. The Played
		/// flag is not consulted, so the result is how many levels offer easy. The medium and hard
		/// versions below follow the same rule.
		/// </summary>
		public int CountEasyLevels
		{
			get
			{
				int playedCount = 0;
				if(mLevelSkus != null)
				{
					foreach(string levelSku in mLevelSkus)
					{
						TLevel level = LevelManager.Instance.getLevel(levelSku);	
						if(level != null)
						{
							string sku = level.EasyLevel;
							if(sku != null && sku != string.Empty)
							{
								TDifficultyLevel easy = LevelManager.Instance.getDifficultyLevel(sku);
								if(easy != null)
								{
									playedCount++;
								}
							}
						}
					}
				}

				return playedCount;
			}
		}
		public int CountMediumLevels
		{
			get
			{
				int playedCount = 0;
				if(mLevelSkus != null)
				{
					foreach(string levelSku in mLevelSkus)
					{
						TLevel level = LevelManager.Instance.getLevel(levelSku);	
						if(level != null)
						{
							string sku = level.MediumLevel;
							if(sku != null && sku != string.Empty)
							{
								TDifficultyLevel medium = LevelManager.Instance.getDifficultyLevel(sku);
								if(medium != null)
								{
									playedCount++;
								}
							}
						}
					}
				}
				
				return playedCount;
			}
		}
		public int CountHardLevels
		{
			get
			{
				int playedCount = 0;
				if(mLevelSkus != null)
				{
					foreach(string levelSku in mLevelSkus)
					{
						TLevel level = LevelManager.Instance.getLevel(levelSku);	
						if(level != null)
						{
							string sku = level.HardLevel;
							if(sku != null && sku != string.Empty)
							{
								TDifficultyLevel hard = LevelManager.Instance.getDifficultyLevel(sku);
								if(hard != null)
								{
									playedCount++;
								}
							}
						}
					}
				}
				
				return playedCount;
			}
		}
		/// <summary>
		/// The region at index 0 of the in-game dictionary's key order can always be played. Any
		/// other region needs its previous region (in-game or out-of-game) to have every level done
		/// on easy. An unknown or empty previous sku yields false.
		/// </summary>
		public bool CanBePlayed
		{
			get
			{
				if(this == LevelManager.Instance.getInGameRegionAt(0))
				{
					return true;
				}

				TRegion prevRegion = LevelManager.Instance.getRegion(mPrevSku);
				if(prevRegion != null)
				{
					return prevRegion.hasPlayedAllLevelsOnDifficulty(TLevel.eDifficultyLevel.E_EASY);
				}

				return false;
			}
		}
		/// <summary>
		/// Number of resolvable levels that have at least one played variant.
		/// </summary>
		public int CountPlayed
		{
			get
			{
				int playedCount = 0;
				if(mLevelSkus != null)
				{
					foreach(string levelSku in mLevelSkus)
					{
						TLevel level = LevelManager.Instance.getLevel(levelSku);	
						if(level != null)
						{
							if(level.Played)
								playedCount++;
						}
					}
				}

				return playedCount;
			}
		}
		
		// METHODS
		public void addLevel(string _levelSku)
		{
			mLevelSkus.Add(_levelSku);
		}
		
		public string getLevelSkuAt(int _idx)
		{
			if(mLevelSkus != null)
			{
				if(_idx >=0 && _idx < mLevelSkus.Count)
				{
					return mLevelSkus[_idx];
				}
			}
			
			return null;
		}

		/// <summary>
		/// Resolves through LevelManager.Instance, so a valid index whose sku is not a loaded level
		/// still returns null.
		/// </summary>
		public TLevel getLevelAt(int _idx)
		{
			string levelSku = getLevelSkuAt(_idx);
			if(levelSku != null && levelSku != string.Empty)
			{
				return LevelManager.Instance.getLevel(levelSku);
			}

			return null;
		}

		/// <summary>
		/// Clears the chosen reward to string.Empty in this loaded object only; the next
		/// reloadContent restores it from the definition.
		/// </summary>
		public void nilReward(eRewardType _type)
		{
			switch(_type)
			{
				case eRewardType.E_FIRST_REWARD:
					m1stReward = string.Empty;
					break;
				case eRewardType.E_SECOND_REWARD:
					m2ndReward = string.Empty;
					break;
				case eRewardType.E_THIRD_REWARD:
					m3rdReward = string.Empty;
					break;
			}
		}

		/// <summary>
		/// Levels that cannot be resolved are skipped. An empty region returns true, and so do
		/// levels lacking that difficulty, because difficultyPlayed counts them as played.
		/// </summary>
		public bool hasPlayedAllLevelsOnDifficulty(TLevel.eDifficultyLevel _difficultyLevel)
		{
			if(mLevelSkus != null)
			{
				foreach(string levelSku in mLevelSkus)
				{
					TLevel level = LevelManager.Instance.getLevel(levelSku);	
					if(level != null)
					{
						if(!level.difficultyPlayed(_difficultyLevel))
						{
							return false;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Counts with the same difficultyPlayed rule, so levels lacking the difficulty are
		/// included in the count.
		/// </summary>
		public int countPlayedOnDifficulty(TLevel.eDifficultyLevel _difficultyLevel)
		{
			int playedCount = 0;
			if(mLevelSkus != null)
			{
				foreach(string levelSku in mLevelSkus)
				{
					TLevel level = LevelManager.Instance.getLevel(levelSku);	
					if(level != null)
					{
						if(level.difficultyPlayed(_difficultyLevel))
						{
							playedCount++;
						}
					}
				}
			}

			return playedCount;
		}

		public bool containsLevel(string _levelSku)
		{
			if(mLevelSkus != null)
			{
				return mLevelSkus.Contains(_levelSku);
			}

			return false;
		}

		/// <summary>
		/// Matches the sku against all three variants of each level. An empty argument matches any
		/// level that has an empty variant slot.
		/// </summary>
		public bool containsDifficultyLevel(string _difficultyLevelSku)
		{
			if(mLevelSkus != null)
			{
				foreach(string levelSku in mLevelSkus)
				{
					TLevel level = LevelManager.Instance.getLevel(levelSku);	
					if(level != null)
					{
						if(level.EasyLevel == _difficultyLevelSku || level.MediumLevel == _difficultyLevelSku || level.HardLevel == _difficultyLevelSku)
						{
							return true;
						}
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Checks easy, then medium, then hard within each level, and the first level in list order
		/// that matches wins. _difficultyLevel is left unchanged when nothing matches.
		/// </summary>
		public bool containsDifficultyLevel(string _difficultyLevelSku, ref TLevel.eDifficultyLevel _difficultyLevel)
		{
			if(mLevelSkus != null)
			{
				foreach(string levelSku in mLevelSkus)
				{
					TLevel level = LevelManager.Instance.getLevel(levelSku);	
					if(level != null)
					{
						if(level.EasyLevel == _difficultyLevelSku)
						{
							_difficultyLevel = TLevel.eDifficultyLevel.E_EASY;
							return true;
						}
						else if(level.MediumLevel == _difficultyLevelSku)
						{
							_difficultyLevel = TLevel.eDifficultyLevel.E_MEDIUM;
							return true;
						}
						else if(level.HardLevel == _difficultyLevelSku)
						{
							_difficultyLevel = TLevel.eDifficultyLevel.E_HARD;
							return true;
						}
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Marks progress up to the given variant and recomputes the three last-unlocked markers.
		/// The first pass walks difficulties in order and, within each, levels in list order. It
		/// marks every variant it passes as Played, the target included, until the target is met. A
		/// variant is recorded as last unlocked when it is the target or when its level has no next
		/// level.
		/// </summary>
		public void unlock(string _difficultyLevelSku)
		{
			mLastUnlockedEasy = mLastUnlockedMedium = mLastUnlockedHard = string.Empty;
			bool unlockedFound = false;
			if(mLevelSkus != null)
			{
				// Example with levels L1, L2, L3 (L3 has no next) and unlock(L2 medium): the easy
				// pass marks all three easy variants and records L3's easy variant; the medium
				// pass marks L1 and L2 medium, records L2's medium variant and stops. Hard is
				// untouched. A sku not found here marks all three difficulties of the whole
				// region.
				for(int eDifficulty = 0; eDifficulty <= 2 && !unlockedFound; ++eDifficulty)
				{
					foreach(string levelSku in mLevelSkus)
					{
						TLevel level = LevelManager.Instance.getLevel(levelSku);	
						if(level != null)
						{						
							if(eDifficulty == 0)
							{
								TDifficultyLevel easyLevel = LevelManager.Instance.getDifficultyLevel(level.EasyLevel);
								if(easyLevel != null)
								{
									easyLevel.Played = true;
								}

								if(level.EasyLevel == _difficultyLevelSku || level.NextLevel == string.Empty)
								{
									mLastUnlockedEasy = level.EasyLevel;
								}
								
								if(level.EasyLevel == _difficultyLevelSku)
								{
									unlockedFound = true;
									break;
								}
							}
							else if(eDifficulty == 1)
							{
								TDifficultyLevel mediumLevel = LevelManager.Instance.getDifficultyLevel(level.MediumLevel);
								if(mediumLevel != null)
								{
									mediumLevel.Played = true;
								}
								
								if(level.MediumLevel == _difficultyLevelSku || level.NextLevel == string.Empty)
								{
									mLastUnlockedMedium = level.MediumLevel;
								}
								
								if(level.MediumLevel == _difficultyLevelSku)
								{
									unlockedFound = true;
									break;
								}
							}
							else if(eDifficulty == 2)
							{
								TDifficultyLevel hardLevel = LevelManager.Instance.getDifficultyLevel(level.HardLevel);
								if(hardLevel != null)
								{
									hardLevel.Played = true;
								}
								
								if(level.HardLevel == _difficultyLevelSku || level.NextLevel == string.Empty)
								{
									mLastUnlockedHard = level.HardLevel;
								}

								if(level.HardLevel == _difficultyLevelSku)
								{
									unlockedFound = true;
									break;
								}
							}
						}
					}
				}
			}

			// Search for the first not-played difficulty level and mark it as the last item unlocked
			for(int eDifficulty = 0; eDifficulty <= 2; ++eDifficulty)
			{
				// The second pass looks for the first loaded variant that is not played, checking
				// easy across all levels first and then medium and hard. It makes that variant its
				// difficulty's last-unlocked marker and returns. In the example above every easy
				// variant is played, so L3's medium variant becomes the medium marker and the hard
				// marker stays empty.
				foreach(string levelSku in mLevelSkus)
				{
					TLevel level = LevelManager.Instance.getLevel(levelSku);	
					if(level != null)
					{						
						if(eDifficulty == 0)
						{
							TDifficultyLevel easyLevel = LevelManager.Instance.getDifficultyLevel(level.EasyLevel);
							if(easyLevel != null && !easyLevel.Played)
							{
								// Unlocked
								mLastUnlockedEasy = level.EasyLevel;

								// This is the last level unlocked
								return;
							}
						}
						else if(eDifficulty == 1)
						{
							TDifficultyLevel mediumLevel = LevelManager.Instance.getDifficultyLevel(level.MediumLevel);
							if(mediumLevel != null && !mediumLevel.Played)
							{
								// Unlocked
								mLastUnlockedMedium = level.MediumLevel;
								
								// This is the last level unlocked
								return;
							}
						}
						else if(eDifficulty == 2)
						{
							TDifficultyLevel hardLevel = LevelManager.Instance.getDifficultyLevel(level.HardLevel);
							if(hardLevel != null && !hardLevel.Played)
							{
								// Unlocked
								mLastUnlockedHard = level.HardLevel;

								// This is the last level unlocked
								return;
							}
						}
					}
				}
			}
		}
			
		/// <summary>
		/// Any value outside the three enum members returns string.Empty.
		/// </summary>
		public string getLastUnlocked(TLevel.eDifficultyLevel _difficultyLevel)
		{
			switch(_difficultyLevel)
			{
				case TLevel.eDifficultyLevel.E_EASY:
					return LastUnlockedEasy;
				case TLevel.eDifficultyLevel.E_MEDIUM:
					return LastUnlockedMedium;
				case TLevel.eDifficultyLevel.E_HARD:
					return LastUnlockedHard;
			}
			
			return string.Empty;
		}
	}
						
	// Count
	public int CountInGameRegions { get { return mInGameRegions != null? mInGameRegions.Count : 0; } }
	public int CountOutOfGameRegions { get { return mOutOfGameRegions != null? mOutOfGameRegions.Count : 0; } }
	public int CountLevels { get { return mLevels != null? mLevels.Count : 0; } }
	public int CountDifficultyLevels { get { return mDifficultyLevels != null? mDifficultyLevels.Count : 0; } }
	/// <summary>
	/// Counts tutorial replacement entries, which are stored in mDLReplacements.
	/// </summary>
	public int CountTutorialDifficultyLevels { get { return mDLReplacements != null? mDLReplacements.Count : 0; } }
	/// <summary>
	/// Adds in-game and out-of-game counts in the same order that getRegionAt uses for its combined
	/// index.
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

	/// <summary>
	/// Set only by setLastPlayed; string.Empty until then.
	/// </summary>
	public string LastPlayed { get { return mLastPlayed; } }

	// Played Properties
	public bool PlayedAllLevels
	{
		// True only when every level sku listed by every in-game region is loaded and has some
		// played variant. A missing level or a null region makes it false. With no in-game regions
		// at all the loop does nothing and the result is true.
		get
		{
			if(mInGameRegions != null && mLevels != null)
			{
				foreach(KeyValuePair<string, TRegion> pair in mInGameRegions)
				{
					TRegion region = pair.Value;
					if(region != null)
					{
						for(int i = 0, count = region.CountLevels; i < count; ++i)
						{
							string levelSku = region.getLevelSkuAt(i);
							if(mLevels.ContainsKey(levelSku))
							{
								if(!mLevels[levelSku].Played)
								{
									return false;
								}
							}
							else
							{
								return false;
							}
						}
					}
					else
					{
						return false;
					}
				}	
			}
			else
			{
				return false;
			}
			
			return true;
		}
	}
    public string HighestPlayedLevel
    {
        // Returns the last played level met while walking in-game regions in dictionary order and
        // their levels in list order. This is the latest by position, not by any numeric value.
        // The result is string.Empty if no level is played.
        get
        {
            string result = string.Empty;

            if (mInGameRegions != null && mLevels != null)
            {
                foreach (KeyValuePair<string, TRegion> pair in mInGameRegions)
                {
                    TRegion region = pair.Value;
                    if (region != null)
                    {
                        for (int i = 0, count = region.CountLevels; i < count; ++i)
                        {
                            string levelSku = region.getLevelSkuAt(i);
                            if (mLevels.ContainsKey(levelSku))
                            {
                                if (mLevels[levelSku].Played)
                                {
                                    result = levelSku;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
	public int PlayedWaves
	{
		// Sums CountWaves over each in-game level's variants that difficultyPlayed reports. Absent
		// variants pass that check but fail the ContainsKey test, so they add 0. For example, easy
		// played with 5 waves, medium unplayed and hard absent adds 5. CountWaves may come from a
		// tutorial override.
		get
		{
			int playedWaves = 0;

			if(mInGameRegions != null && mLevels != null)
			{
				foreach(KeyValuePair<string, TRegion> pair in mInGameRegions)
				{
					TRegion region = pair.Value;
					if(region != null)
					{
						for(int i = 0, count = region.CountLevels; i < count; ++i)
						{
							string levelSku = region.getLevelSkuAt(i);
							if(mLevels.ContainsKey(levelSku))
							{
								if(mLevels[levelSku].difficultyPlayed(TLevel.eDifficultyLevel.E_EASY))
								{
									string easy = mLevels[levelSku].EasyLevel;
									if(mDifficultyLevels.ContainsKey(easy) && mDifficultyLevels[easy] != null)
									{							
										playedWaves += mDifficultyLevels[easy].CountWaves;
									}
								}
								if(mLevels[levelSku].difficultyPlayed(TLevel.eDifficultyLevel.E_MEDIUM))
								{
									string medium = mLevels[levelSku].MediumLevel;
									if(mDifficultyLevels.ContainsKey(medium) && mDifficultyLevels[medium] != null)
									{							
										playedWaves += mDifficultyLevels[medium].CountWaves;
									}
								}
								if(mLevels[levelSku].difficultyPlayed(TLevel.eDifficultyLevel.E_HARD))
								{
									string hard = mLevels[levelSku].HardLevel;
									if(mDifficultyLevels.ContainsKey(hard) && mDifficultyLevels[hard] != null)
									{							
										playedWaves += mDifficultyLevels[hard].CountWaves;
									}										
								}
							}
						}
					}
				}
			}
			
			return playedWaves;
		}
	}		

	public bool existsLevel(string _levelSku)
	{
		if(mLevels != null)
		{
			if(mLevels.ContainsKey(_levelSku))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Like the other sku lookups, this relies on the caller passing a non-null key, because
	/// Dictionary.ContainsKey throws on null. Absent skus are stored as string.Empty.
	/// </summary>
	public bool existsDifficultyLevel(string _difficultyLevel)
	{
		if(mDifficultyLevels != null)
		{
			if(mDifficultyLevels.ContainsKey(_difficultyLevel))
			{
				return true;
			}
		}
		
		return false;		
	}
		
	public TLevel getLevel(string _levelSku)
	{
		if(mLevels != null)
		{
			if(mLevels.ContainsKey(_levelSku))
			{
				return mLevels[_levelSku];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Searches in-game regions only and returns the first match in dictionary order.
	/// </summary>
	public TRegion getRegionWithLevel(string _levelSku)
	{
		if(mInGameRegions != null)
		{
			foreach(KeyValuePair<string, TRegion> pair in mInGameRegions)
			{
				if(pair.Value.containsLevel(_levelSku))
				{
					return pair.Value;
				}
			}
		}
		
		return null;		
	}

	/// <summary>
	/// Searches in-game regions only. Skus that belong to out-of-game regions therefore get null,
	/// which loadPersistence and unlock treat as nothing to do.
	/// </summary>
	public TRegion getRegionWithDifficultyLevel(string _difficultyLevelSku)
	{
		if(mInGameRegions != null)
		{
			foreach(KeyValuePair<string, TRegion> pair in mInGameRegions)
			{
				if(pair.Value.containsDifficultyLevel(_difficultyLevelSku))
				{
					return pair.Value;
				}
			}
		}

		return null;		
	}

	/// <summary>
	/// Sets _region to null when no in-game region holds the sku; _difficultyLevel is then left as
	/// the caller passed it.
	/// </summary>
	public void getRegionAndDifficultyLevelWithDifficultyLevel(string _difficultyLevelSku, ref TRegion _region, ref TLevel.eDifficultyLevel _difficultyLevel)
	{
		if(mInGameRegions != null)
		{
			foreach(KeyValuePair<string, TRegion> pair in mInGameRegions)
			{
				if(pair.Value.containsDifficultyLevel(_difficultyLevelSku, ref _difficultyLevel))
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
		if(mDifficultyLevels != null)
		{
			if(mDifficultyLevels.ContainsKey(_difficultyLevel))
			{
				return mDifficultyLevels[_difficultyLevel];
			}
		}
		
		return null;		
	}

	/// <summary>
	/// Copies the key list on each call and indexes it, so positions follow the dictionary's key
	/// enumeration order. getTutorialDifficultyLevelByLinkedSku calls this once per index.
	/// </summary>
	public TTutorialDifficultyLevel getTutorialDifficultyLevelAt(int _idx)
	{
		if(mDLReplacements != null)
		{
			List<string> list = mDLReplacements.Keys.ToList();
			if(_idx >= 0 && _idx < mDLReplacements.Count)
			{
				return mDLReplacements[list[_idx]];
			}
		}

		return null;
	}
		
	public TWave getWave(string _waveSku)
	{
		if(mWaves != null)
		{
			if(mWaves.ContainsKey(_waveSku))
			{
				return mWaves[_waveSku];
			}
		}
		
		return null;
	}
	
	public TRegion getInGameRegion(string _regionSku)
	{
		if(mInGameRegions != null)
		{
			if(mInGameRegions.ContainsKey(_regionSku))
			{
				return mInGameRegions[_regionSku];
			}
		}
		
		return null;
	}

	public TRegion getOutOfGameRegion(string _regionSku)
	{
		if(mOutOfGameRegions != null)
		{
			if(mOutOfGameRegions.ContainsKey(_regionSku))
			{
				return mOutOfGameRegions[_regionSku];
			}
		}
		
		return null;
	}

	public TRegion getRegion(string _regionSku)
	{
		if(mInGameRegions != null)
		{
			if(mInGameRegions.ContainsKey(_regionSku))
			{
				return mInGameRegions[_regionSku];
			}
		}

		if(mOutOfGameRegions != null)
		{
			if(mOutOfGameRegions.ContainsKey(_regionSku))
			{
				return mOutOfGameRegions[_regionSku];
			}
		}
		
		return null;
	}
			
	/// <summary>
	/// Position is taken from the dictionary's key enumeration order. Index 0 here is what
	/// TRegion.CanBePlayed treats as the always-open region.
	/// </summary>
	public TRegion getInGameRegionAt(int _idx)
	{
		if(mInGameRegions != null)
		{
			string[] regionsKeys = mInGameRegions.Keys.ToArray();
			if(_idx >= 0 && _idx < regionsKeys.Length)
			{
				return mInGameRegions[regionsKeys[_idx]];
			}
		}

		return null;
	}

	public TRegion getOutOfGameRegionAt(int _idx)
	{
		if(mOutOfGameRegions != null)
		{
			string[] regionsKeys = mOutOfGameRegions.Keys.ToArray();
			if(_idx >= 0 && _idx < regionsKeys.Length)
			{
				return mOutOfGameRegions[regionsKeys[_idx]];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Uses one combined index: in-game regions come first, then out-of-game ones. For example,
	/// with 5 in-game and 2 out-of-game regions, index 6 becomes 6 - 5 = 1 and returns the second
	/// out-of-game region. Negative indices stay negative and return null.
	/// </summary>
	public TRegion getRegionAt(int _idx)
	{
		if(mInGameRegions != null)
		{
			string[] regionsKeys = mInGameRegions.Keys.ToArray();
			if(_idx >= 0 && _idx < regionsKeys.Length)
			{
				return mInGameRegions[regionsKeys[_idx]];
			}
			else
            {
				_idx -= mInGameRegions.Count;
			}
		}
		
		if(mOutOfGameRegions != null)
		{
			string[] regionsKeys = mOutOfGameRegions.Keys.ToArray();
			if(_idx >= 0 && _idx < regionsKeys.Length)
			{
				return mOutOfGameRegions[regionsKeys[_idx]];
			}
		}

		return null;
	}
	
	public TLevel getLevelAt(int _idx)
	{
		if(mLevels != null)
		{
			string[] levelsKeys = mLevels.Keys.ToArray();
			if(_idx >= 0 && _idx < levelsKeys.Length)
			{
				return mLevels[levelsKeys[_idx]];
			}
		}
		
		return null;
	}
	
	public TDifficultyLevel getDifficultyLevelAt(int _idx)
	{
		if(mDifficultyLevels != null)
		{
			string[] difficultyLevelsKeys = mDifficultyLevels.Keys.ToArray();
			if(_idx >= 0 && _idx < difficultyLevelsKeys.Length)
			{
				return mDifficultyLevels[difficultyLevelsKeys[_idx]];
			}
		}
		
		return null;
	}

	// Singleton
	private static LevelManager sInstance;
	/// <summary>
	/// Created on first access and registered with SingletonManager. The constructor runs
	/// reloadContent before sInstance is assigned, so code reached from reloadContent must use this
	/// rather than Instance.
	/// </summary>
	public static LevelManager Instance
	{
		get
		{
			if(sInstance == null)
			{
				sInstance = new LevelManager();
				SingletonManager.Instance.addSingleton(sInstance);
			}
			return sInstance;
		}
	}
			
	// IContentManager
	public override void reloadContent()
	{
		// Clear current content
		mLevels = new Dictionary<string,TLevel>();		
		// Fresh dictionaries drop every Played flag and last-unlocked marker, so saved progress
		// has to be applied again with loadPersistence after a reload.
		mDifficultyLevels = new Dictionary<string,TDifficultyLevel>();
		mWaves = new Dictionary<string,TWave>();
		mInGameRegions = new Dictionary<string, TRegion>();
		mOutOfGameRegions = new Dictionary<string, TRegion>();
		mDLReplacements = new Dictionary<string, TTutorialDifficultyLevel>();

		// Load regions
		Dictionary<string, DefinitionNode> regions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_REGIONS);
		// A region definition missing any of name, prefabButton, inGame, path or enabled is
		// skipped without notice. Regions load first because levels attach to them by sku.
		if(regions != null)
		{
			foreach(KeyValuePair<string, DefinitionNode> pair in regions)
			{
				if(pair.Value.Has("name") && pair.Value.Has("prefabButton") && pair.Value.Has("inGame") && pair.Value.Has("path") && pair.Value.Has("enabled"))
				{
					string next = string.Empty;
					if(pair.Value.Has("next"))
					{
						next = pair.Value.Get("next");
					}

					string prev = string.Empty;
					if(pair.Value.Has("prev"))
					{
						prev = pair.Value.Get("prev");
					}

					string firstReward = string.Empty;
					if(pair.Value.Has("firstReward"))
					{
						firstReward = pair.Value.Get("firstReward");
					}

					string secondReward = string.Empty;
					if(pair.Value.Has("secondReward"))
					{
						secondReward = pair.Value.Get("secondReward");
					}

					string thirdReward = string.Empty;
					if(pair.Value.Has("thirdReward"))
					{
						thirdReward = pair.Value.Get("thirdReward");
					}

					string inGameTag = string.Empty;
					if(pair.Value.Has("inGameTag"))
					{
						inGameTag = pair.Value.Get("inGameTag");
					}

					// The inGame flag decides which of the two region dictionaries receives the
					// region, so a sku never appears in both.
					bool inGame = pair.Value.GetAsBool("inGame", false);
					if(inGame)
					{
						mInGameRegions.Add(pair.Key, new TRegion(pair.Key, pair.Value.Get("name"), pair.Value.Get("prefabButton"), next, prev, inGame, firstReward, secondReward, thirdReward, inGameTag, pair.Value.Get("path"), pair.Value.GetAsBool("enabled", false)));
					}
					else
					{
						mOutOfGameRegions.Add(pair.Key, new TRegion(pair.Key, pair.Value.Get("name"), pair.Value.Get("prefabButton"), next, prev, inGame, firstReward, secondReward, thirdReward, inGameTag, pair.Value.Get("path"), pair.Value.GetAsBool("enabled", false)));
					}
				}
			}
		}

		// Load levels
		Dictionary<string, DefinitionNode> levels = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_LEVELS);
		if(levels != null)
		{						
			foreach(KeyValuePair<string, DefinitionNode> pair in levels)
			{
				// A level definition needs path, file, region and camera; other keys are optional
				// and default to string.Empty.
				if(pair.Value.Has("path") && pair.Value.Has("file") && pair.Value.Has("region") && pair.Value.Has("camera"))
				{
					string bundle = string.Empty;
					if(pair.Value.Has("bundle"))
					{
						bundle = pair.Value.Get("bundle");
					}

					string next = string.Empty;
					if(pair.Value.Has("next"))
					{
						next = pair.Value.Get("next");
					}
					
					string prev = string.Empty;
					if(pair.Value.Has("prev"))
					{
						prev = pair.Value.Get("prev");
					}

					string easy = string.Empty;
					if(pair.Value.Has("easyLevel"))
					{
						easy = pair.Value.Get("easyLevel");
					}

					string medium = string.Empty;
					if(pair.Value.Has("mediumLevel"))
					{
						medium = pair.Value.Get("mediumLevel");
					}

					string hard = string.Empty;
					if(pair.Value.Has("hardLevel"))
					{
						hard = pair.Value.Get("hardLevel");
					}

					string lore = string.Empty;
					if(pair.Value.Has("lore"))
					{
						lore = pair.Value.Get("lore");
					}

					string name = string.Empty;
					if(pair.Value.Has("name"))
					{
						name = pair.Value.Get("name");
					}

					string cam = string.Empty;
					if( pair.Value.Has("camera"))
					{
						cam = pair.Value.Get("camera");
					}

					mLevels.Add(pair.Key, new TLevel(pair.Key, pair.Value.Get("path"), pair.Value.Get("file"), bundle, name, next, prev, easy, medium, hard, lore, cam));
					// The level is appended to its region in definition enumeration order. If the
					// region sku matches neither dictionary, the level stays loaded but belongs to
					// no region, and region-based queries never see it.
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

		// Load difficulty Levels
		Dictionary<string, DefinitionNode> difficultyLevels = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_DIFFICULTY_LEVELS);
		if(difficultyLevels != null)
		{						
			foreach(KeyValuePair<string, DefinitionNode> pair in difficultyLevels)
			{
				// Requires swaps, enemyAvatar, energy and allies. These must be loaded before
				// waves, which attach to them by sku.
				if(pair.Value.Has("swaps") && pair.Value.Has("enemyAvatar") && pair.Value.Has("energy") && pair.Value.Has("allies"))
				{
					string rewards = string.Empty;
					if(pair.Value.Has("rewards"))
					{
						rewards = pair.Value.Get("rewards");
					}
					
					string rewardsInstant = string.Empty;
					if(pair.Value.Has("rewardsInstant"))
					{
						rewardsInstant = pair.Value.Get("rewardsInstant");
					}

					mDifficultyLevels.Add(pair.Key, new TDifficultyLevel(pair.Key, pair.Value.GetAsInt("swaps", 0), pair.Value.GetAsInt("allies", 0), rewards, rewardsInstant, pair.Value.GetAsBool("enemyAvatar", false), pair.Value.GetAsInt("energy", 0)));
				}
			}
		}

		// Load Tutorial difficulty Levels
		Dictionary<string, DefinitionNode> tutorialDifficultyLevels = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_TUTORIAL_DIFFICULTY_LEVELS);
		if(tutorialDifficultyLevels != null)
		{						
			foreach(KeyValuePair<string, DefinitionNode> pair in tutorialDifficultyLevels)
			{
				// dlReplacement is the sku of the regular difficulty level that this tutorial
				// entry overrides; it is stored as the link, not as the key.
				if(pair.Value.Has("allies") && pair.Value.Has("dlReplacement")  && pair.Value.Has("overrideEnergy"))
				{
					string rewards = string.Empty;
					if(pair.Value.Has("rewards"))
					{
						rewards = pair.Value.Get("rewards");
					}

					mDLReplacements.Add(pair.Key, new TTutorialDifficultyLevel(pair.Key, pair.Value.GetAsInt("allies", 0), rewards, pair.Value.Get("dlReplacement"), pair.Value.GetAsInt("overrideEnergy", 0)));
				}
			}
		}

		// Load waves
		Dictionary<string, DefinitionNode> waves = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_WAVES);
		if(waves != null)
		{						
			foreach(KeyValuePair<string, DefinitionNode> pair in waves)
			{
				// Skipped unless all six keys are present. GetAsFloat falls back to 1.0 for both
				// float fields.
				if(pair.Value.Has("incLifeAfterFinish") && pair.Value.Has("probToGiveRewardWhenEnemyKilled") && pair.Value.Has("numEnemies") && pair.Value.Has("enemies") && pair.Value.Has("difficultyLevel") && pair.Value.Has("decSpeedAfterAttack"))
				{
					string objectSku = string.Empty;
					if(pair.Value.Has("objects"))
					{
						objectSku = pair.Value.Get("objects");
					}
                    
                    string currencyPerEnemyKill = string.Empty;
                    if (pair.Value.Has("currencyPerEnemyKill"))
                    {
                        currencyPerEnemyKill = pair.Value.Get("currencyPerEnemyKill");
                    }

					mWaves.Add(pair.Key, new TWave(pair.Value.GetAsInt("incLifeAfterFinish", 0), pair.Value.GetAsInt("numEnemies", 0), pair.Value.GetAsFloat("probToGiveRewardWhenEnemyKilled", 1.0f), pair.Value.GetAsFloat("decSpeedAfterAttack", 1.0f), currencyPerEnemyKill, pair.Value.Get("enemies"), objectSku));
					// When a sku names both a regular and a tutorial difficulty level, the regular
					// one gets the wave. A wave naming neither is still stored in mWaves but is
					// reachable only by its own sku.
					if(mDifficultyLevels.ContainsKey(pair.Value.Get("difficultyLevel")))
					{
						mDifficultyLevels[pair.Value.Get("difficultyLevel")].addWave(pair.Key);
					}
					else if(mDLReplacements.ContainsKey(pair.Value.Get("difficultyLevel")))
					{
						mDLReplacements[pair.Value.Get("difficultyLevel")].addWave(pair.Key);
					}
				}
			}
		}

		// Mark default values as the first level of all regions
		for(int i = 0, count = CountRegions; i < count; ++i)
		{
			// Default progress per region: the first level's easy variant is the easy marker and
			// the medium and hard markers are empty. This runs before any save data is applied; it
			// uses this, not Instance, per the singleton note.
			TRegion region = this.getRegionAt(i);
			if(region != null && region.CountLevels > 0)
			{
				string levelSku = region.getLevelSkuAt(0);
				TLevel level = getLevel(levelSku);
				if(level != null)
				{
					region.LastUnlockedEasy = level.EasyLevel;
					region.LastUnlockedMedium = string.Empty;
					region.LastUnlockedHard = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Builds a standalone difficulty level with one wave for simulations and returns its key. The
	/// key is a fixed prefix plus _creatures, and it names both the difficulty level and its wave.
	/// Calling again with the same creatures replaces both entries. The level is not attached to
	/// any region.
	/// </summary>
	public string addFakeDifficultyLevelForSimulation(bool _avatars, int _iterations, string _creatures)
	{
		string DIFFICULTY_LEVEL = "___SIMULATION_DIFFICULTY_LEVEL___" + _creatures;
		// Removes the earlier entries first, because Dictionary.Add throws on a duplicate key.
		if(mDifficultyLevels.ContainsKey(DIFFICULTY_LEVEL))
		{
			mDifficultyLevels.Remove(DIFFICULTY_LEVEL);
			mWaves.Remove(DIFFICULTY_LEVEL);
		}

		// Creatures
		string[] creatures = _creatures.Split(';');

		// Difficulty level
		mDifficultyLevels.Add(DIFFICULTY_LEVEL, new TDifficultyLevel(DIFFICULTY_LEVEL, 0, creatures.Count(), string.Empty, string.Empty, _avatars, 0));

		// Waves
		for(int i = 0; i < creatures.Count(); ++i) 
		{
			// For example, "a;b" gives allies 2, enemies "sku:a;sku:b" and numEnemies 2. An empty
			// _creatures still splits into one empty entry, giving a count of 1.
			creatures[i] = "sku:" + creatures[i];
		}
		_creatures = string.Join(";", creatures);
        // The wave is stored under the difficulty sku.
        mWaves.Add(DIFFICULTY_LEVEL, new TWave( 0, creatures.Count(), 0, 0, string.Empty, _creatures, string.Empty));
		// Attaches the wave to the difficulty level by the shared key.
		mDifficultyLevels [DIFFICULTY_LEVEL].addWave (DIFFICULTY_LEVEL);

		return DIFFICULTY_LEVEL;
	}
	
	/// <summary>
	/// Clears every Played flag; the regions' last-unlocked markers are not touched here.
	/// </summary>
	private void __lockAll()
	{
		if(mDifficultyLevels != null)
		{
			foreach(KeyValuePair<string, TDifficultyLevel> pair in mDifficultyLevels)
			{
				pair.Value.Played = false;				
			}
		}
	}

	/// <summary>
	/// Expects a JSON array of difficulty-level skus. Locking everything first makes the flags
	/// reflect only the saved list. Each saved sku then replays its region's unlock, which also
	/// marks every earlier variant and recomputes that region's markers. Skus not found in an
	/// in-game region are ignored. A null argument skips both steps, but achievements are still
	/// checked.
	/// </summary>
	public void loadPersistence(JSONNode _unlockedLevels)
	{
		if(_unlockedLevels != null)
		{
			// Lock them all in order to keep consistence
			__lockAll();

			// Then unlock those that the player unlocked
			JSONArray array = _unlockedLevels.AsArray;
			for(int i = 0; i < array.Count; ++i)
			{
				// A JSON string node's ToString includes its quotes, so every '"' is removed to
				// leave the bare sku.
				string unlockedDifficultyLevel = array[i].ToString().Replace("\"", string.Empty);
				TRegion region = Instance.getRegionWithDifficultyLevel(unlockedDifficultyLevel);
				if(region != null)
				{
					region.unlock(unlockedDifficultyLevel);
				}
			}
		}

		// After loading from persistance data, check aso achievements
		__checkAchievements();
	}

	/// <summary>
	/// Applies a single unlock to the in-game region holding the sku. Missions and achievements are
	/// checked even when no region matched.
	/// </summary>
	public void unlock(string _difficultyLevel)
	{
		TRegion region = Instance.getRegionWithDifficultyLevel(_difficultyLevel);
		if(region != null)
		{
			region.unlock(_difficultyLevel);
		}
		
		MissionsManager.Instance.checkMissions ();

		// After unlock, check aso achievements
		__checkAchievements();
	}

	/// <summary>
	/// Checks five fixed in-game region skus. Each reports its achievement when every level is done
	/// on easy, with levels lacking easy counted as done. This runs after every load and unlock, so
	/// an achievement already earned is reported again each time.
	/// </summary>
	private void __checkAchievements()
	{
		// Complete floating islands (achievement)
		TRegion openingRegion = this.getInGameRegion("region_0000");
		if(openingRegion != null)
		{
			if(openingRegion.hasPlayedAllLevelsOnDifficulty(TLevel.eDifficultyLevel.E_EASY))
			{
				GameManager.achievementFinished(GameManager.COMPLETE_FLOATING_ISLANDS);
			}
		}

		// Complete ice caves (achievement)
		openingRegion = this.getInGameRegion("region_0001");
		if(openingRegion != null)
		{
			if(openingRegion.hasPlayedAllLevelsOnDifficulty(TLevel.eDifficultyLevel.E_EASY))
			{
				GameManager.achievementFinished(GameManager.COMPLETE_ICE_CAVES);
			}
		}

		// Complete volcano (achievement)
		openingRegion = this.getInGameRegion("region_0002");
		if(openingRegion != null)
		{
			if(openingRegion.hasPlayedAllLevelsOnDifficulty(TLevel.eDifficultyLevel.E_EASY))
			{
				GameManager.achievementFinished(GameManager.COMPLETE_VOLCANO);
			}
		}

		// Complete mystic forest (achievement)
		openingRegion = this.getInGameRegion("region_0003");
		if(openingRegion != null)
		{
			if(openingRegion.hasPlayedAllLevelsOnDifficulty(TLevel.eDifficultyLevel.E_EASY))
			{
				GameManager.achievementFinished(GameManager.COMPLETE_MYSTIC_FOREST);
			}
		}

		// Complete sunken city (achievement)
		openingRegion = this.getInGameRegion("region_0004");
		if(openingRegion != null)
		{
			if(openingRegion.hasPlayedAllLevelsOnDifficulty(TLevel.eDifficultyLevel.E_EASY))
			{
				GameManager.achievementFinished(GameManager.COMPLETE_SUNKEN_CITY);
			}
		}
	}

	public void setLastPlayed(JSONNode _lastPlayedSku)
	{
		// Stored without quotes for the same reason as in loadPersistence.
		mLastPlayed = _lastPlayedSku.ToString().Replace("\"", string.Empty);
	}

	public bool difficultyLevelUnlocked(string _sku, TLevel.eDifficultyLevel _difficulty)
	{
		// _sku only selects the in-game region. The answer covers the whole region: true when
		// every level in it has _difficulty done by the difficultyPlayed rule. Unlike
		// hasPlayedAllLevelsOnDifficulty, an unresolvable level sku gives false here.
		TRegion region = getRegionWithDifficultyLevel(_sku);
		if(region != null)
		{
			for(int i = 0, count = region.CountLevels; i < count; ++i)
			{
				string levelSku = region.getLevelSkuAt(i);
				TLevel level = getLevel(levelSku);
				if(level != null)
				{
					if(!level.difficultyPlayed(_difficulty))
					{
						return false;
					}
				}
				else
				{					
					return false;
				}
			}
			
			return true;
		}
		
		return false;
	}

	public bool hasPlayedLevel(int _level)
	{
		// Counts played levels across in-game regions but returns false at the first unplayed one.
		// A true result therefore needs every in-game level played and _level below that count.
		// For example, with 10 levels all played, 9 gives true and 10 gives false.
		int playedLevel = 0;
		foreach(KeyValuePair<string, TRegion> pair in mInGameRegions)
		{
			for(int i = 0, count = pair.Value.CountLevels; i < count; ++i)
			{
				string levelSku = pair.Value.getLevelSkuAt(i);
				TLevel level = getLevel(levelSku);
				if(level != null)
				{
					if(level.Played)
					{
						playedLevel++;						
					}
					else
					{
						// There is a region with a level not played
						return false;
					}
				}
			}
		}

		return _level < playedLevel;
	}
	
	public int playedLevelNumber(string _levelSku)
	{
		// Counts steps back along the PrevLevel chain: a level with an empty PrevLevel is 0, and
		// L3 to L2 to L1 gives 2. An unknown sku gives 0. Every PrevLevel in the chain must be a
		// loaded level, since the indexer throws otherwise, and the chain must end.
		int number = 0;
		if(mLevels != null)
		{
			if(mLevels.ContainsKey(_levelSku))
			{
				TLevel level = mLevels[_levelSku];
				while(level != null && !string.IsNullOrEmpty(level.PrevLevel))
				{
					number++;
					level = mLevels[level.PrevLevel];
				}
			}
		}

		return number;
	}

	public TTutorialDifficultyLevel getTutorialDifficultyLevelByLinkedSku(string _sku)
	{
		// Linear scan in dictionary key order; returns the first entry whose linked sku matches,
		// or null.
		for(int i = 0, count = this.CountTutorialDifficultyLevels; i < count; ++i)
		{
			TTutorialDifficultyLevel tutorial = getTutorialDifficultyLevelAt(i);
			if(tutorial != null && tutorial.DifficultyLevelSku == _sku)
			{
				return tutorial;
			}
		}

		return null;
	}
			
	/** PRIVATE **/
	
	// Waves
	private Dictionary<string, TWave> mWaves;	

	// Levels
	private Dictionary<string, TDifficultyLevel> mDifficultyLevels;
	/// <summary>
	/// Level definitions keyed by level sku; TLevel.Played and the region queries read the variants
	/// through mDifficultyLevels.
	/// </summary>
	private Dictionary<string, TLevel> mLevels;
	/// <summary>
	/// The two region dictionaries are disjoint, split by the definition's inGame flag.
	/// </summary>
	private Dictionary<string, TRegion> mInGameRegions;	
	private Dictionary<string, TRegion> mOutOfGameRegions;	
	/// <summary>
	/// Keyed by the tutorial entry's own sku, so finding the entry for a difficulty level means
	/// scanning for the linked sku.
	/// </summary>
	private Dictionary<string, TTutorialDifficultyLevel> mDLReplacements;
	/// <summary>
	/// Starts empty and only changes through setLastPlayed; reloadContent does not reset it.
	/// </summary>
	private string mLastPlayed = string.Empty;
	
	// Private constructor (singleton)
	private LevelManager()
	{
		// Content is loaded here, so the first access to Instance pays for the full load.
		reloadContent();
	}
}
