/*
 * Loads rune content from DefinitionsManager into lookup tables for shapes, rarities, types, main
 * and secondary stats, upgrades, level-up odds, sell prices and main-stat multipliers, then builds
 * base runes from those tables. The player's owned runes are clones of base runes, keyed by
 * instance id, and come from content or from saved JSON. When a save is restored, the saved level
 * is replayed and the saved secondary stats replace the generated ones. TRune reads the tables
 * back through RuneManager.Instance whenever it is built, levelled or cloned, so the stat tables
 * must be loaded before any rune is created. TRune also draws rune icons as named child layers
 * under a RawImage GameObject and shows or hides those layers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using UnityEngine.UI;

public class RuneManager : IContentManager
{
	/// <summary>
	/// Display data for one rune shape, taken from a content definition. Path is appended to the
	/// hole and base image names in buildIcon, and SortingOrder is the key used by shapeSort.
	/// </summary>
	public class TRuneShape
	{    
		string mName;
		string mPath;
		string mSku;
		int mSortingOrder;
        string mGlowFile;
        float mEngravedScale;
        float mEngravedXOffset;
        float mEngravedYOffset;

        /// <summary>
        /// Private, so outside the class a shape can only be made with every value supplied.
        /// </summary>
        TRuneShape() { }
        public TRuneShape(string _sku, string _name, string _path, int _sortingOrder, string _glowFile, float _engravedScale, float _engravedXOffset, float _engravedYOffset)
        {
            mSku = _sku;
            mName = _name;
            mPath = _path;
            mSortingOrder = _sortingOrder;
            mGlowFile = _glowFile;
            mEngravedScale = _engravedScale;
            mEngravedXOffset = _engravedXOffset;
            mEngravedYOffset = _engravedYOffset;
        }

		public string Name { get{ return mName; } }
		public string Path { get{ return mPath; } }
		public string Sku { get{ return mSku; } }
		public int SortingOrder { get{ return mSortingOrder; } }
        public string GlowFile { get{ return mGlowFile; } }
        public float EngravedScale { get{ return mEngravedScale; } }
        public float EngravedXOffset { get{ return mEngravedXOffset; } }
        public float EngravedYOffset { get{ return mEngravedYOffset; } }
	};

	/// <summary>
	/// Rarity definition. Path is appended after "-R" in the icon image name, SortingOrder orders
	/// rarities in sortToShowOnList, and UngraveSC is the price returned by
	/// getSCPriceForUngravingRune.
	/// </summary>
	public class TRuneRarity
	{    
		string mName;
		string mPath;
		string mSku;
        int mSortingOrder;
        int mUngraveSC;

        TRuneRarity() { }
		public TRuneRarity(string _sku, string _name, string _path, int _sortingOrder, int _ungraveSC)
		{
			mSku = _sku;
			mName = _name;
			mPath = _path;
            mSortingOrder = _sortingOrder;
            mUngraveSC = _ungraveSC;
		}

		public string Name { get{ return mName; } }
		public string Path { get{ return mPath; } }
		public string Sku { get{ return mSku; } }
        public int SortingOrder { get{ return mSortingOrder; } }
        public int UngraveSC { get{ return mUngraveSC; } }
	};

	/// <summary>
	/// Pairs a name with a path. getStatByName finds one by scanning for a matching Name, not by
	/// dictionary key.
	/// </summary>
	public class TRuneStatConfiguration
	{
		string mPath;
		string mName;

        TRuneStatConfiguration() { }
		public TRuneStatConfiguration(string _path, string _name)
		{
			mPath = _path;
			mName = _name;
		}

		public string Path { get{ return mPath; } }
		public string Name { get{ return mName; } }
	};

	/// <summary>
	/// Main stat definition. It holds a starting value and a flat per-level increment for each
	/// rarity, and both are parsed from strings of rarity:value pairs separated by ';'.
	/// </summary>
	public class TRuneMainStat
	{
		Dictionary<string, float> mInitialValueBySku;
		Dictionary<string, float> mProgressionValue;
		string mStatName;

        TRuneMainStat() { }
		public TRuneMainStat(string _statName, string _initialValue, string _progressionValue)
		{
			mStatName = _statName;

            // Initial value
			mInitialValueBySku = new Dictionary<string, float>();
			// Example: "r1:10;r2:12.5" splits into two pairs, giving r1 → 10 and r2 → 12.5. A
			// piece without exactly one ':' is skipped. A value that is not a number throws from
			// float.Parse, and a rarity repeated in the string throws from Dictionary.Add.
			string[] rarityAndValues = _initialValue.Split(new char[] { ';' });
			foreach(string rv in rarityAndValues)
			{
				string[] separated = rv.Split(new char[] { ':' });
				if(separated.Length == 2)
				{
					// Invariant culture makes '.' the decimal separator whatever the device
					// locale, so "12.5" reads the same on every device.
					mInitialValueBySku.Add(separated[0], float.Parse(separated[1], System.Globalization.CultureInfo.InvariantCulture));
				}
			}

            // Progression value
			mProgressionValue = new Dictionary<string, float>();
			// Same format and rules as the initial values. These are the amounts incLevel adds on
			// levels that do not use a multiplier.
			string[] rarityAndValues_prog = _progressionValue.Split(new char[] { ';' });
			foreach(string rv in rarityAndValues_prog)
			{
				string[] separated = rv.Split(new char[] { ':' });
				if(separated.Length == 2)
				{
					mProgressionValue.Add(separated[0], float.Parse(separated[1], System.Globalization.CultureInfo.InvariantCulture));
				}
			}
		}

		public string StatName { get{ return mStatName; } }

		/// <summary>
		/// A rarity missing from the string yields 0, so a rune of that rarity starts with a zero
		/// main stat instead of failing.
		/// </summary>
		public float getInitialValueByRaritySku(string _raritySku)
		{
			if(mInitialValueBySku != null && mInitialValueBySku.ContainsKey(_raritySku))
				return mInitialValueBySku[_raritySku];
			
			return 0.0f;
		}

		/// <summary>
		/// A missing rarity gives 0, so incLevel then adds nothing on flat-increment levels.
		/// </summary>
		public float getProgressionValueByRaritySku(string _raritySku)
		{
			if(mProgressionValue != null && mProgressionValue.ContainsKey(_raritySku))
				return mProgressionValue[_raritySku];

			return 0.0f;
		}
	};

	/// <summary>
	/// Secondary stat definition holding a min-max range per rarity for each rank. The constructor
	/// takes one string per rank, in rank order, each shaped like rarity:min,max;rarity:min,max.
	/// </summary>
	public class TRuneSecondaryStat
	{
		List<Dictionary<string, double[]> > mStatValuePerRank;
		string mStatName;

        TRuneSecondaryStat() { }
		public TRuneSecondaryStat(string _statName, List<string> _statValuePerRank)
		{
			mStatName = _statName;
			mStatValuePerRank = new List<Dictionary<string, double[]> >();
			foreach(string s in _statValuePerRank)
			{
				// A dictionary is added for every rank string, even one that yields no pairs, so
				// list index i always holds rank i+1.
				mStatValuePerRank.Add(new Dictionary<string, double[]>());

				string[] rarityAndValues = s.Split(new char[] { ';' });
				foreach(string sRarityAndValue in rarityAndValues)
				{
					string[] separated = sRarityAndValue.Split(new char[] { ':' });
					if(separated.Length == 2)
					{
						// Minimum and Maximum values
						string[] minAndMax = separated[1].Split(new char[] { ',' });
						if(minAndMax.Length == 2)
						{
							// Example: "r1:0.05,0.2" stores r1 → {0.05, 0.2}. A piece without
							// exactly two comma-separated numbers is dropped, and a rarity
							// repeated within one rank throws from Dictionary.Add.
							mStatValuePerRank[mStatValuePerRank.Count - 1].Add(separated[0], new double[] { double.Parse(minAndMax[0], System.Globalization.CultureInfo.InvariantCulture), double.Parse(minAndMax[1], System.Globalization.CultureInfo.InvariantCulture) } );
						}
					}
				}
			}
		}

		public string StatName { get{ return mStatName; } }

		/// <summary>
		/// With _fast the result is the midpoint of the scaled integer range instead of a random
		/// roll. Constructors, clones and __getMaxStatByName use this, so they get repeatable
		/// values.
		/// </summary>
		public float getValueAtRankAndRarity(int _rank, string _raritySku, bool _fast = false)
		{
			// Rank is 1-based for callers; the per-rank list is 0-based, so rank 1 reads the first
			// entry. Ranks outside 1..5 (as loaded) return 0.
			_rank--;

			if(_rank >= 0 && _rank < mStatValuePerRank.Count)
			{
				if(mStatValuePerRank[_rank] != null)
				{
					if(mStatValuePerRank[_rank].ContainsKey(_raritySku))
					{
						if(mStatValuePerRank[_rank][_raritySku].Length == 2)
						{
                            double m = mStatValuePerRank[_rank][_raritySku][0];
                            double M = mStatValuePerRank[_rank][_raritySku][1];
                            double mult = 1.0;
                            // Scales min and max by ten until each positive bound is at least 1, so
                            // a fractional range can be rolled with integers. Example: min 0.05, max
                            // 0.2 gives mult 100, so the roll is over 5..20 and the result is divided
                            // back by 100. A zero or negative bound never reaches 1, so it does not
                            // keep the loop going.
                            while((m > 0.0 && m < 1.0) || (M > 0.0 && M < 1.0))
                            {
                                mult *= 10.0;
                                m *= 10.0;
                                M *= 10.0;
                            }

							// Reads the unscaled stored bounds again and multiplies by mult; the
							// scaled copies m and M only serve to find mult.
							int minValue = (int)(mStatValuePerRank[_rank][_raritySku][0] * mult);
							// The (int) cast truncates. Bounds 1.5 and 3.0 need no scaling, so
							// mult stays 1, the minimum becomes 1 and its fraction is lost.
							int maxValue = (int)(mStatValuePerRank[_rank][_raritySku][1] * mult);
							int value = 0;

							if(!_fast)
                            {
								// Random offset over the integer span, added to the minimum below.
								// A zero span (min equals max) passes zero to nextInt.
								value = RandomMD5.Instance.nextInt(maxValue - minValue);
                            }
							else
								value = (maxValue - minValue) / 2;

							// Worked fast case with min 0.05 and max 0.2: minValue 5, maxValue 20,
							// offset (20 - 5) / 2 = 7 by integer division, value 12, and the
							// result is 12 / 100 = 0.12, slightly below the exact midpoint 0.125.
							value += minValue;

                            double res = (double) value / mult;

							return (float)res;
						}
					}
				}
			}

			return 0;
		}
	};

	/// <summary>
	/// Rune type definition. It holds a combo bonus stat name and value, an icon name used by
	/// buildIcon, and two comma-separated lists, upgrade stats and creature classes, which the
	/// constructor splits.
	/// </summary>
	public class TRuneType
    {
		float mComboBonusValue;
        string mName;
		string mComboBonus;
		string mSku;
		public string mIconName;
		List<string> mUpgradeStats;
		List<string> mCreatureClasses;

        TRuneType() { }
        public TRuneType(string _sku, string _name, string _upgradeStats, string _comboBonus, float _comboBonusValue, string _creatureClasses, string _iconName)
		{
            mName = _name;
			mComboBonus = _comboBonus;
			mComboBonusValue = _comboBonusValue;
			mSku = _sku;
			mIconName = _iconName;

			mUpgradeStats = new List<string>();
			mCreatureClasses = new List<string>();

			string[] splitStats = _upgradeStats.Split(new char[] { ',' });
			string[] splitCClasses = _creatureClasses.Split(new char[] { ',' });

			// Empty pieces are skipped, so a trailing comma or an empty field adds no blank
			// entries. For example, "a,,b," yields two items.
			foreach(string s in splitStats)
			{
				if(s.Length > 0)
					mUpgradeStats.Add(s);
			}

			foreach(string s in splitCClasses)
			{
				if(s.Length > 0)
					mCreatureClasses.Add(s);
			}
        }

		public float ComboBonusValue { get{ return mComboBonusValue; } }
        public string Name { get{ return mName; } }
		public string ComboBonus { get{ return mComboBonus; } }
		public string Sku { get{ return mSku; } }
		public string IconName { get{ return mIconName; } }
		public int CountUpgradeStats { get{ return mUpgradeStats != null ? mUpgradeStats.Count : 0; } }
		public int CountCreatureClasses { get{ return mCreatureClasses != null ? mCreatureClasses.Count : 0; } }

		/// <summary>
		/// Looks up the combo bonus stat through StatsManager. The text is the translated
		/// TID_BONUS_TO, a space, and the stat's translated name. An unknown stat gives an empty
		/// string.
		/// </summary>
		public string BonusAsText
		{
			get
			{
				StatsManager.UIData data = StatsManager.Instance.getRuneStatByName(ComboBonus);
				if(data != null)
				{
					// value, sufix and prefix are computed but not used in the returned text.
					float value = ComboBonusValue * data.Multiplier;
					string sufix = data.Suffix;
					string prefix = value > 0.0f ? "+" : string.Empty;
					return TranslationsManager.Instance.get("TID_BONUS_TO", string.Empty) + " " + TranslationsManager.Instance.get(data.TID, string.Empty);
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// A negative or out-of-range index returns an empty string instead of throwing.
		/// getCreatureClassAt behaves the same way.
		/// </summary>
		public string getUpgradeStatsAt(int _idx)
		{
			if(mUpgradeStats != null)
			{
				if(_idx >= 0 && mUpgradeStats.Count > _idx)
				{
					return mUpgradeStats[_idx];
				}
			}

			return string.Empty;
		}

		public string getCreatureClassAt(int _idx)
		{
			if(mCreatureClasses != null)
			{
				if(_idx >= 0 && mCreatureClasses.Count > _idx)
				{
					return mCreatureClasses[_idx];
				}
			}

			return string.Empty;
		}
	};

	/// <summary>
	/// One rune, either a base definition held in mRunes or an owned copy held in mObtainedRunes.
	/// Level starts at 1 and rank is derived from it. Secondary stats form a list that may repeat a
	/// name, and its first mNumInitialSecondaryStats entries come from the definition.
	/// </summary>
	public class TRune
	{
		int mLevel;
		int mRank;
		string mTypeSku;
		string mShapeSku;
		string mRaritySku;
		TStatNameValue mMainStat;
		List<TStatNameValue> mSecondaryStats;
		int mNumInitialSecondaryStats;
		string mSku;
		string mTrackingName;
		
		/// <summary>
		/// Name-value pair for a rune stat. Value is writable so incLevel can change the main stat
		/// in place.
		/// </summary>
		public class TStatNameValue
		{
			string mStatName;
			float mValue;

			TStatNameValue() {}
			public TStatNameValue(string _statName, float _value)
			{
				mStatName = _statName;
				mValue = _value;
			}

			public string StatName { get{ return mStatName; } }
			public float Value { get{ return mValue; } set { mValue = value; } }

			/// <summary>
			/// Copies the name and current value into a new pair, so later changes to one do not
			/// reach the other.
			/// </summary>
			public TStatNameValue clone()
			{
				TStatNameValue res = new TStatNameValue(mStatName, mValue);
				return res;
			}
		};

		TRune() {}
		/// <summary>
		/// Every rune starts at level 1, rank 1. The main stat starts at its initial value for the
		/// rarity. The listed secondary stats get their rank 1 midpoint value. getMainStatByName
		/// must find _mainSku, because its result is used without a null check.
		/// </summary>
		public TRune(string _sku, string _typeSku, string _shapeSku, string _raritySku, string _mainSku, string _initialSecondatyStats, string _trackingName)
		{
			mTypeSku = _typeSku;
			mShapeSku = _shapeSku;
			mRaritySku = _raritySku;
			mSku = _sku;
			mTrackingName = _trackingName;

			// Set level and rank
			mLevel = 1;
			mRank = 1;

			// Set main stat
			TRuneMainStat tMainStat = RuneManager.Instance.getMainStatByName(_mainSku);
			// _mainSku is kept as the stat's name and must equal a main stat's StatName, not its
			// definition key, because getMainStatByName searches by StatName.
			mMainStat = new TStatNameValue(_mainSku, tMainStat.getInitialValueByRaritySku(_raritySku));

			// Set secondary stats
			mSecondaryStats = new List<TStatNameValue>();
			// With no initial secondary stats, mNumInitialSecondaryStats stays 0. Selling price
			// lookups then match the zero row.
			if(_initialSecondatyStats != string.Empty)
			{
				string[] splitSt = _initialSecondatyStats.Split(new char[] { ',' });
				// Records how many of the secondary stats came with the rune's definition. clone
				// and sell pricing depend on this count. Stats added later are appended after
				// these.
				mNumInitialSecondaryStats = splitSt.Length;
				foreach(string s in splitSt)
				{
					TRuneSecondaryStat sts = RuneManager.Instance.getSecondaryStatByName(s);
					// Each listed name must match a loaded secondary stat's StatName, since sts is
					// used without a null check. A name listed twice adds two entries.
					mSecondaryStats.Add(new TStatNameValue(s, sts.getValueAtRankAndRarity(1, mRaritySku, true)));
				}
			}
		}

		public string TypeSku { get{return mTypeSku; } }
		public string ShapeSku { get{return mShapeSku; } }
		public string RaritySku { get{return mRaritySku; } }
		public string Sku { get{return mSku; } }
		public string MainStatName { get{ return mMainStat.StatName; } }
		public int CountInitialSecondaryStats{ get{ return mNumInitialSecondaryStats; } }
		public int CountSecondaryStats { get{ return mSecondaryStats != null ? mSecondaryStats.Count : 0; } }
		public string TrackingName { get{ return mTrackingName; } }

		public int Rank { get{ return mRank; } }
		public int Level { get{ return mLevel; } }

		/// <summary>
		/// Levels up one step at a time so each step applies its own main-stat change. 15 is the
		/// cap that gives rank 5.
		/// </summary>
		public void incToMaxLevel()
		{
			while(mLevel < 15)
			{
				incLevel();
			}
		}

		/// <summary>
		/// Levels below or equal to the current level do nothing; levels are never lowered.
		/// </summary>
		public void incToLevel(int _level)
		{
			while(mLevel < _level)
			{
				incLevel();
			}
		}

		/// <summary>
		/// Adds one level, changes the main stat for the new level, then recomputes rank as 1 +
		/// (level - 1) / 3 with integer division. Levels 1 to 3 give rank 1, 4 to 6 give rank 2,
		/// and level 15 gives rank 5. Nothing here caps the level; only incToMaxLevel stops at 15.
		/// </summary>
		public void incLevel()
		{
			mLevel++;

			// Recalculate main stat
			if(mMainStat != null)
			{
				// Every third level (4, 7, 10, 13) the main stat is multiplied by the configured
				// progression value when one exists. Without one, -1 is returned and the flat
				// per-rarity increment is added instead, as on every other level.
				if(((mLevel - 1) % 3 == 0))
				{
					float progressionMultiplier = RuneManager.Instance.getMainStatProgressionByName(mMainStat.StatName);
					if(progressionMultiplier == -1)
					{
						TRuneMainStat mainRuneStat = RuneManager.Instance.getMainStatByName(mMainStat.StatName);
						float progressionValue = mainRuneStat.getProgressionValueByRaritySku(mRaritySku);
						mMainStat.Value += progressionValue;
					}
					else
					{
						// Example: a main stat of 10 with a multiplier of 1.5 becomes 15 on
						// reaching level 4, and the level 5 step then adds the flat increment to
						// 15.
						mMainStat.Value *= progressionMultiplier;
					}
				}
				else
				{
					TRuneMainStat mainRuneStat = RuneManager.Instance.getMainStatByName(mMainStat.StatName);
					float progressionValue = mainRuneStat.getProgressionValueByRaritySku(mRaritySku);
					mMainStat.Value += progressionValue;
				}
			}
				
			// Rank
			mRank = 1 + (mLevel - 1) / 3;
		}

		/// <summary>
		/// Counts the entries with this name. Powering up can add the same stat more than once, and
		/// getRandomPowerUpStatForRune stops offering a stat at 3 copies.
		/// </summary>
		public int getNumSecondaryStatsByName(string _statName)
		{
			int res = 0;

			if(mSecondaryStats != null)
			{
				foreach(TStatNameValue ts in mSecondaryStats)
				{
					if(ts.StatName == _statName)
					{
						++res;
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Counts distinct names in first-seen order. getUniqueSecondaryStatAt builds the same
		/// list, so its indexes 0 to this count minus one are all valid.
		/// </summary>
		public int countUniqueSecondaryStats()
		{
			List<string> stats = new List<string>();
			if(mSecondaryStats != null)
			{
				foreach(TStatNameValue ts in mSecondaryStats)
				{
					if(!stats.Contains(ts.StatName))
					{
						stats.Add(ts.StatName);
					}
				}
			}

			return stats.Count;
		}

		/// <summary>
		/// Maps each stat name to how many entries carry it. Example: entries A, B, A give {A: 2,
		/// B: 1}.
		/// </summary>
		public Dictionary<string, int> getSecondaryStats()
		{
			Dictionary<string, int> res = new Dictionary<string, int>();
			if(mSecondaryStats != null)
			{
				foreach(TStatNameValue ts in mSecondaryStats)
				{
					if(!res.ContainsKey(ts.StatName))
					{
						res.Add(ts.StatName, 1);
					}
					else
						res[ts.StatName]++;
				}
			}

			return res;
		}

		/// <summary>
		/// Picks a random secondary stat that the rune may gain on power-up. While the rune has
		/// fewer than 5 distinct stats, any loaded stat held fewer than 3 times qualifies. At 5
		/// distinct stats, only those already on the rune that are below 3 copies qualify. The
		/// value is rolled at the current rank.
		/// </summary>
		public void getRandomPowerUpStatForRune(ref float _value, ref string _statName)
		{
			List<string> available = new List<string>();

			// The log lines print the rune's current counts, then the candidates before and after
			// sorting. They do not affect the result.
			Debug.Log("SEC STATS -----------");
			Dictionary<string, int> cs = getSecondaryStats();
			foreach(KeyValuePair<string, int> kvp in cs)
			{
				Debug.Log(kvp.Key + "->" + kvp.Value);
			}

			bool isNew = false;
			if(countUniqueSecondaryStats() < 5)
			{
				// CountSecStats and getSecondaryStatAt walk the loaded definitions by index in the
				// manager's key order.
				int statCount = RuneManager.Instance.CountSecStats;
				Dictionary<string, int> runeSecStats = getSecondaryStats();
				for(int i = 0; i < statCount; i++)
				{
					TRuneSecondaryStat st = RuneManager.Instance.getSecondaryStatAt(i);
					if(st != null)
					{
						// A stat qualifies if the rune lacks it or holds it fewer than 3 times.
						// Example: with counts {A: 3, B: 1}, A is excluded, while B and every stat
						// the rune lacks qualify.
						if((runeSecStats.ContainsKey(st.StatName) && runeSecStats[st.StatName] < 3) || (!runeSecStats.ContainsKey(st.StatName)))
						{
							if(!available.Contains(st.StatName))
								available.Add(st.StatName);
						}
					}
				}
			}
			else
			{
				int uniqueStatCount = countUniqueSecondaryStats();
				Dictionary<string, int> runeSecStats = getSecondaryStats();
				// Walks the rune's own distinct names, so every runeSecStats lookup below finds
				// its key.
				for(int i = 0; i < uniqueStatCount; i++)
				{
					string st = getUniqueSecondaryStatAt(i);

					if(runeSecStats[st] < 3)
					{
						if(!available.Contains(st))
							available.Add(st);
					}
				}
			}

			Debug.Log("AV. STATS -----------");
			foreach(string s in available)
			{
				Debug.Log(s);
			}

			// Sorted so that the same random draw selects the same stat regardless of dictionary
			// order.
			available.Sort();
			Debug.Log("SORTED AV. STATS -----------");
			foreach(string s in available)
			{
				Debug.Log(s);
			}
			Debug.Log("END -----------");

			// If no stat qualifies, available is empty and indexing it below fails.
			int sel = RandomMD5.Instance.nextInt(available.Count);
			string randomStat = available[sel];
			// The value is a random roll at the current rank, not the midpoint. The ref outputs
			// are written only when the name resolves back to a loaded stat; otherwise they keep
			// their incoming values.
			TRuneSecondaryStat st2 = RuneManager.Instance.getSecondaryStatByName(randomStat);
			if(st2 != null)
			{
				_statName = st2.StatName;
				_value = st2.getValueAtRankAndRarity(mRank, mRaritySku);
			}
		}

		/// <summary>
		/// Rebuilds the distinct-name list on every call, in first-seen order. An index outside it
		/// gives an empty string.
		/// </summary>
		public string getUniqueSecondaryStatAt(int _idx)
		{
			List<string> stats = new List<string>();
			if(mSecondaryStats != null)
			{
				foreach(TStatNameValue ts in mSecondaryStats)
				{
					if(!stats.Contains(ts.StatName))
					{
						stats.Add(ts.StatName);
					}
				}
			}

			if(_idx >= 0 && _idx < stats.Count)
			{
				return stats[_idx];
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns 0 when the rune's main stat has another name, so callers can ask about any stat.
		/// </summary>
		public float getMainStatValue(string _statName, bool _nextLevel = false)
		{
			float res = 0.0f;

			if(!_nextLevel)
			{
				if(mMainStat != null && mMainStat.StatName == _statName)
				{
					res += mMainStat.Value;
				}
			}
			else
			{
				// Works on a clone so that previewing the next level leaves this rune unchanged.
				TRune tmpRune = this.clone();
				tmpRune.incLevel();
				res = tmpRune.getMainStatValue(_statName);
			}

			return res;
		}

		/// <summary>
		/// Sums every entry with the name, so a stat held twice contributes both values. A stat the
		/// rune lacks gives 0.
		/// </summary>
		public float getSecStatValue(string _statName)
		{
			float res = 0.0f;

			if(mSecondaryStats != null)
			{
				foreach(TStatNameValue ts in mSecondaryStats)
				{
					if(ts.StatName == _statName)
					{
						res += ts.Value;
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Rebuilds the rune from its SKUs, so the initial secondary stats are recomputed as rank 1
		/// midpoints rather than copied. Stats after the initial ones are re-added with the
		/// midpoint for the current rank. Level, rank and main stat value are copied afterwards, so
		/// the constructor's rank 1 values do not remain.
		/// </summary>
		public TRune clone()
		{
			string initialSecondaryStats = string.Empty;
			if(mSecondaryStats != null)
			{
				// Only the first mNumInitialSecondaryStats entries are treated as initial. This
				// relies on added stats always being appended after them.
				for(int i = 0; i < mNumInitialSecondaryStats && i < mSecondaryStats.Count; i++)
				{
					if(initialSecondaryStats.Length > 0)
						initialSecondaryStats += ",";
					
					initialSecondaryStats += mSecondaryStats[i].StatName;
				}
			}
			
			// Going through the constructor sets mNumInitialSecondaryStats from the joined list
			// and recomputes those stats. The main stat name must still resolve in
			// getMainStatByName.
			TRune res = new TRune(mSku, mTypeSku, mShapeSku, mRaritySku, mMainStat.StatName, initialSecondaryStats, mTrackingName);
			res.mLevel = this.mLevel;
			res.mRank = this.mRank;
			res.mMainStat = mMainStat.clone();

			if(mSecondaryStats != null)
			{
				for(int i = mNumInitialSecondaryStats; i < mSecondaryStats.Count; i++)
				{
					// This loop must run after res.mRank is copied, because addSecondaryStat reads
					// the rank. A name with no loaded definition is not added.
					res.addSecondaryStat(mSecondaryStats[i].StatName);
				}
			}

			return res;
		}

		/// <summary>
		/// Sets the RawImage color on every object named "hole" under _go, which buildIcon creates.
		/// Acts only if _go has a RawImage. GetComponentsInChildren is called without
		/// includeInactive, so inactive objects are skipped.
		/// </summary>
		public void tintIconHole(GameObject _go, Color _color)
		{
			if(_go != null)
			{
				if(_go.GetComponent<RawImage>() != null)
				{
					Transform[] gos = _go.GetComponentsInChildren<Transform>();
					foreach(Transform _g in gos)
					{
						if(_g.name == "hole")
						{
							_g.GetComponent<RawImage>().color = _color;
						}
					}
				}
			}

		}

        /// <summary>
        /// Builds a layered icon under a RawImage GameObject from three children named "hole",
        /// "rune" and "icon". Each child is found by name or created by cloning _go, and each shows
        /// an image chosen from the rune's shape, type and rarity. A second call reuses the
        /// existing children and reloads their images. Nothing happens if the shape, type or rarity
        /// is not loaded.
        /// </summary>
        public void buildIcon(GameObject _go, bool _withHole = false)
		{
			if(_go != null)
			{
				if(_go.GetComponent<RawImage>() != null)
				{
					TRuneShape shapeInfo = RuneManager.Instance.getShape(mShapeSku);
					TRuneType typeInfo = RuneManager.Instance.getType(mTypeSku);
					TRuneRarity rarityInfo = RuneManager.Instance.getRarity(mRaritySku);

					if(shapeInfo != null && typeInfo != null && rarityInfo != null)
					{
						GameObject goIcon = null;
						GameObject goHole = null;
						GameObject goRune = null;

						// The search includes _go itself and all active descendants. If several
						// objects share a name, the last one found is used.
						Transform[] gos = _go.GetComponentsInChildren<Transform>();
						foreach(Transform _g in gos)
						{
							if(_g.name == "icon")
							{
								goIcon = _g.gameObject;
                            }
							else if(_g.name == "hole")
							{
								goHole = _g.gameObject;
							}
							else if(_g.name == "rune")
							{
								goRune = _g.gameObject;
							}
						}

						Color parentColor = _go.GetComponent<RawImage>().color;
						bool isNew = false;
						bool isNewHole = false;
						bool isNewRune = false;

						// Icon
						if(goIcon == null)
						{
							// A missing layer is made by cloning _go, so it starts with _go's
							// RawImage and with any child layers _go already holds at that moment.
							goIcon = GameObject.Instantiate(_go);
                            isNew = true;
						}

						// Hole
						if(goHole == null)
						{
							goHole = GameObject.Instantiate(_go);
							isNewHole = true;
						}

						// Rune
						if(goRune == null)
						{
							goRune = GameObject.Instantiate(_go);
							isNewRune = true;
						}

						// New layers are parented in the order hole, rune, icon. SetParent appends
						// each one as the last sibling, and UI draws later siblings on top, so the
						// icon covers the rune base and the rune base covers the hole.
						if(isNewHole)
						{
							goHole.transform.SetParent(_go.transform, false);
							goHole.transform.localPosition = Vector3.zero;
							goHole.transform.localScale = _go.transform.localScale;
							goHole.transform.rotation = _go.transform.rotation;
							// Added at creation so the hole can be hidden through CanvasGroup
							// alpha. The check below also covers holes that were already in place.
							goHole.AddComponent<CanvasGroup>();
							goHole.name = "hole";
						}
                        if (goHole != null)
                        {
                            CanvasGroup holeCG = goHole.GetComponent<CanvasGroup>();
                            if (holeCG == null)
                                holeCG = goHole.AddComponent<CanvasGroup>();

                            if (_withHole)
                            {
                                holeCG.alpha = 1.0f;
                                // The image name is "rune-hole-empty-" plus the shape's Path; for
                                // example, Path "2" loads UI/Assets/Runes/rune-hole-empty-2. A
                                // hidden hole keeps whatever image it already had.
                                UIUtils.loadRawImageKeepingHeightAR(goHole, "UI/Assets/Runes/rune-hole-empty-" + shapeInfo.Path);
                            }
                            else
                            {
                                holeCG.alpha = 0.0f;
                            }
                        }

						if(isNewRune)
						{
							goRune.transform.SetParent(_go.transform, false);
							goRune.transform.localPosition = Vector3.zero;
							goRune.transform.localScale = _go.transform.localScale;
							goRune.transform.rotation = _go.transform.rotation;
							goRune.name = "rune";
						}

                        if (goRune != null)
                        {
                            CanvasGroup runeCG = goRune.GetComponent<CanvasGroup>();
                            if (runeCG == null)
                                runeCG = goRune.AddComponent<CanvasGroup>();

                            runeCG.alpha = 1.0f;                   
							UIUtils.loadRawImageKeepingHeightAR(goRune, "UI/Assets/Runes/Runes Art/base-" + shapeInfo.Path);
                        }

						if(isNew)
						{
							goIcon.transform.SetParent(_go.transform, false);
							goIcon.transform.localPosition = Vector3.zero;
							goIcon.transform.localScale = _go.transform.localScale;
							goIcon.transform.rotation = _go.transform.rotation;
							goIcon.name = "icon";
						}

						if(goIcon != null)
						{
							CanvasGroup iconCG = goIcon.GetComponent<CanvasGroup>();
							if(iconCG == null)
								iconCG = goIcon.AddComponent<CanvasGroup>();
							
							iconCG.alpha = 1.0f;
							// The icon name joins the type's IconName and the rarity's Path. For
							// example, IconName "x" with Path "3" gives "icon-base-x-R3".
							UIUtils.loadRawImageKeepingHeightAR(goIcon, "UI/Assets/Runes/Runes Art/icon-base-" + typeInfo.IconName + "-R" + rarityInfo.Path);
						}

						// The parent's own RawImage becomes fully transparent, so only the child
						// layers show.
						_go.GetComponent<RawImage>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
					}
				}
			}
		}

        /// <summary>
        /// Hides the icon layers and destroys no GameObject. It is the same as calling
        /// setVisibility(_go, false).
        /// </summary>
        public void destroy(GameObject _go)
        {
            this.setVisibility(_go, false);
        }

		/// <summary>
		/// Shows or hides each named layer through CanvasGroup alpha and interactable. This
		/// includes a "glow" layer, which buildIcon does not create. A layer that is not found is
		/// skipped. The shape, type and rarity lookups only act as a guard here.
		/// </summary>
		public void setVisibility(GameObject _go, bool _visibility)
		{
			if(_go != null)
			{
				if(_go.GetComponent<RawImage>() != null)
				{
					TRuneShape shapeInfo = RuneManager.Instance.getShape(mShapeSku);
					TRuneType typeInfo = RuneManager.Instance.getType(mTypeSku);
					TRuneRarity rarityInfo = RuneManager.Instance.getRarity(mRaritySku);
					
					if(shapeInfo != null && typeInfo != null && rarityInfo != null)
					{
						GameObject goIcon = null;
						GameObject goGlow = null;
						GameObject goHole = null;
						GameObject goRune = null;
						
						Transform[] gos = _go.GetComponentsInChildren<Transform>();
						foreach(Transform _g in gos)
						{
							if(_g.name == "icon")
							{
								goIcon = _g.gameObject;
							}
							else if(_g.name == "glow")
							{
								goGlow = _g.gameObject;
							}
							else if(_g.name == "hole")
							{
								goHole = _g.gameObject;
							}
							else if(_g.name == "rune")
							{
								goRune = _g.gameObject;
							}
						}

						if(goHole != null)
						{
							CanvasGroup holeCG = goHole.GetComponent<CanvasGroup>();
							if(holeCG == null)
                                holeCG = goHole.AddComponent<CanvasGroup>();

                            holeCG.alpha = _visibility ? 1.0f : 0.0f;
                            holeCG.interactable = _visibility;
						}

                        if(goRune != null)
                        {
                            CanvasGroup runeCG = goRune.GetComponent<CanvasGroup>();
                            if(runeCG == null)
                                runeCG = goRune.AddComponent<CanvasGroup>();

                            runeCG.alpha = _visibility ? 1.0f : 0.0f;
                            runeCG.interactable = _visibility;
                        }

                        if(goIcon != null)
                        {
                            CanvasGroup iconCG = goIcon.GetComponent<CanvasGroup>();
                            if(iconCG == null)
                                iconCG = goIcon.AddComponent<CanvasGroup>();

                            iconCG.alpha = _visibility ? 1.0f : 0.0f;
                            iconCG.interactable = _visibility;
                        }

						if(goGlow != null)
						{
							CanvasGroup glowCG = goGlow.GetComponent<CanvasGroup>();
							if(glowCG == null)
								glowCG = goGlow.AddComponent<CanvasGroup>();
							
							glowCG.alpha = _visibility ? 1.0f : 0.0f;
							glowCG.interactable = _visibility;
						}
					}
				}
			}

		}

		/// <summary>
		/// Clears the list but leaves mNumInitialSecondaryStats unchanged. After a reload adds
		/// saved stats back, clone and sell pricing treat the first that-many entries as initial.
		/// </summary>
		public void removeAllSecStats()
		{
			mSecondaryStats.Clear();
		}

		/// <summary>
		/// Adds the stat at the midpoint for the current rank and rarity. Unknown names are
		/// ignored.
		/// </summary>
		public void addSecondaryStat(string _newStatName)
		{
			if(mSecondaryStats != null)
			{
				TRuneSecondaryStat ss = RuneManager.Instance.getSecondaryStatByName(_newStatName);
				if(ss != null)
				{
					mSecondaryStats.Add(new TStatNameValue(_newStatName, ss.getValueAtRankAndRarity(mRank, mRaritySku, true)));
				}
			}
		}

		/// <summary>
		/// Stores the given value unchanged, but still requires the name to match a loaded
		/// secondary stat, so a saved stat without a definition is dropped.
		/// </summary>
		public void addSecondaryStat(string _newStatName, float _newStatValue)
		{
			if(mSecondaryStats != null)
			{
				TRuneSecondaryStat ss = RuneManager.Instance.getSecondaryStatByName(_newStatName);
				if(ss != null)
				{
					mSecondaryStats.Add(new TStatNameValue(_newStatName, _newStatValue));
				}
			}
		}
	};

	/// <summary>
	/// Upgrade row for one level and rarity. It holds the amount read from the content field
	/// softCurrency and the key of a TRuneLevelUpSuccess row. Lookups scan every row for a matching
	/// level and rarity.
	/// </summary>
	public class TRuneUpgrade
	{
		int mLevel;
		int mSC;
		string mRaritySku;
		string mLevelUpSuccessSku;

        TRuneUpgrade() { }
		public TRuneUpgrade(int _level, int _sc, string _raritySku, string _levelUpSuccessSku)
		{
			mLevel = _level;
			mSC = _sc;
			mRaritySku = _raritySku;
			mLevelUpSuccessSku = _levelUpSuccessSku;
		}

		public int Level { get{ return mLevel; } }
		public int SC { get{ return mSC; } }
		public string RaritySku { get{ return mRaritySku; } }
		public string LevelUpSuccessSku { get{ return mLevelUpSuccessSku; } }
	};

	/// <summary>
	/// Reached through a TRuneUpgrade's LevelUpSuccessSku by getRuneLevelUpSuccessAtLevel.
	/// </summary>
	public class TRuneLevelUpSuccess
	{
		float mProbability;

        TRuneLevelUpSuccess() { }
		public TRuneLevelUpSuccess(float _probability)
		{
			mProbability = _probability;
		}

		public float Probability { get{ return mProbability; } }
	};

	/// <summary>
	/// Sell price row keyed on rarity and the number of initial secondary stats.
	/// getSCPriceForSellingRune must match both.
	/// </summary>
	public class TRuneSell
	{
		string mRaritySku;
		int mNumInitialSecStats;
		int mSC;

        TRuneSell() { }
		public TRuneSell(string _raritySku, int _numInitialSecStats, int _sc)
		{
			mRaritySku = _raritySku;
			mNumInitialSecStats = _numInitialSecStats;
			mSC = _sc;
		}

		public string RaritySku { get{ return mRaritySku; } }
		public int NumInitialSecStates { get{ return mNumInitialSecStats; } }
		public int SC { get{ return mSC; } }
	};

	/// <summary>
	/// Per-stat multiplier that incLevel applies to the main stat on levels 4, 7, 10 and 13. The
	/// loader's fallback value is 1.
	/// </summary>
	public class TRuneMainStatProgression
	{
		string mStatName;
		float mValue;

        TRuneMainStatProgression() { }
		public TRuneMainStatProgression(string _statName, float _value)
		{
			mStatName = _statName;
			mValue = _value;
		}

		public string StatName { get{ return mStatName; } }
		public float Value { get{ return mValue; } }
	};

	/// <summary>
	/// The single shared manager. It is assigned in the constructor before any content loads.
	/// </summary>
	private static RuneManager sInstance;

    /// <summary>
    /// Content tables keyed by definition key. Stat lookups by name scan the values, so a key and
    /// its StatName may differ.
    /// </summary>
    private Dictionary<string, TRuneShape>		mShapes;
	private Dictionary<string, TRuneRarity>		mRarities;
	private Dictionary<string, TRuneMainStat>	mMainStats;
	private Dictionary<string, TRuneSecondaryStat>	mSecondaryStats;
	private Dictionary<string, TRuneType>		mTypes;
	/// <summary>
	/// mRunes holds base definitions keyed by SKU. mObtainedRunes holds the player's cloned runes
	/// keyed by instance id, and Sku on each of those still names the base rune.
	/// </summary>
	private Dictionary<string, TRune>			mRunes;
	private Dictionary<string, TRune>			mObtainedRunes;
	private Dictionary<string, TRuneUpgrade>	mRuneUpgrades;
	private Dictionary<string, TRuneLevelUpSuccess>	mLevelUpSuccess;
	private Dictionary<string, TRuneStatConfiguration> mRuneStats;
	private Dictionary<string, TRuneSell>		mRunesSell;
	private Dictionary<string, TRuneMainStatProgression> mMainStatProgression;

	/// <summary>
	/// Per-stat upper bounds filled by __recreateValues.
	/// </summary>
	Dictionary<string, float>					mRuneStatValues;
	
	/// <summary>
	/// sInstance is set before reloadContent, because content loading constructs TRunes that call
	/// RuneManager.Instance. Without this, construction would recurse into a second manager.
	/// </summary>
	RuneManager()
	{
        sInstance = this;
        reloadContent();
	}

	/// <summary>
	/// Created on first access, which loads all content. Registration with SingletonManager happens
	/// only after loading returns.
	/// </summary>
	public static RuneManager Instance
	{
		get 
		{
			if(sInstance == null)
			{
				sInstance= new RuneManager();
				SingletonManager.Instance.addSingleton(sInstance);
			}
			
			return sInstance;
		}
	}

	/// <summary>
	/// Null entries sort first; otherwise the order is the plain string comparison of the SKUs.
	/// </summary>
	private static Comparison<TRune> skuCompare =
		delegate (TRune _lhs, TRune _rhs)
	{
		if(_lhs == null)
		{
			if(_rhs == null)
			{
				return 0;
			}
			
			return -1;
		}
		else
		{
			if(_rhs == null)
			{
				return 1;
			}
			
			return string.Compare(_lhs.Sku, _rhs.Sku);
		}
	};
	/// <summary>
	/// Each count is 0 while its table has not been built.
	/// </summary>
	public int Count { get{ return mRunes != null ? mRunes.Count : 0; } }
	public int CountTypes { get{ return mTypes != null ? mTypes.Count : 0;} }
	public int CountShapes{ get{ return mShapes != null ? mShapes.Count : 0; } }
	public int CountRarities{ get{ return mRarities != null ? mRarities.Count : 0; } }
	public int CountObtained{ get{ return mObtainedRunes != null ? mObtainedRunes.Count : 0; } }
	public int CountMainStats{ get{ return mMainStats != null ? mMainStats.Count : 0; } }
	public int CountSecStats{ get{ return mSecondaryStats != null ? mSecondaryStats.Count : 0; } }

	/// <summary>
	/// A new list in dictionary enumeration order, built on every call.
	/// </summary>
	public List<string> TypeSkus
	{
		get
		{
			List<string> res = new List<string>();
			if(mTypes != null)
			{
				foreach(KeyValuePair<string, TRuneType> kvp in mTypes)
				{
					res.Add(kvp.Key);
				}
			}
			
			return res;
		}
	}
	
	/// <summary>
	/// Instance ids of owned runes. Unlike the other list getters, this returns null rather than an
	/// empty list when the table is missing.
	/// </summary>
	public List<string> ObtainedRunesSkus
	{
		get
		{
			if(mObtainedRunes != null)
				return mObtainedRunes.Keys.ToList();
			
			return null;
		}
	}

	/// <summary>
	/// The base SKU of every owned rune, so a SKU appears once per owned copy.
	/// </summary>
	public List<string> ObtainedRunesBaseSkus
	{
		get
		{
			List<string> res = new List<string>();
			if(mObtainedRunes != null)
			{
				foreach(KeyValuePair<string, TRune> kvp in mObtainedRunes)
				{
					if(kvp.Value != null)
						res.Add(kvp.Value.Sku);
				}
			}
			
			return res;
		}
	}

	public List<string> RuneShapeSkus
	{
		get
		{
			if(mShapes != null)
				return mShapes.Keys.ToList();
			
			return new List<string>();
		}
	}

	/// <summary>
	/// Returns _sku once for each owned copy of that base rune, so the list's Count is the number
	/// of copies.
	/// </summary>
	public List<string> getObtainedRunesBaseSkus(string _sku)
	{
		List<string> res = new List<string>();
		if(mObtainedRunes != null)
		{
			foreach(KeyValuePair<string, TRune> kvp in mObtainedRunes)
			{
				if(kvp.Value != null)
					if(kvp.Value.Sku == _sku)
						res.Add(kvp.Value.Sku);
			}
		}
		
		return res;
	}

	/// <summary>
	/// Orders shapes by ascending SortingOrder, with nulls first. Equal orders compare as 0, and
	/// List.Sort is not stable, so shapes with equal orders have no fixed order among themselves.
	/// </summary>
	private static Comparison<TRuneShape> shapeSort =
		delegate (TRuneShape _lhs, TRuneShape _rhs)
	{
		if(_lhs == null)
		{
			if(_rhs == null)
			{
				return 0;
			}
			
			return -1;
		}
		else
		{
			if(_rhs == null)
			{
				return 1;
			}
			
			if(_lhs.SortingOrder > _rhs.SortingOrder)
			{
				return 1;
			}
			else if(_lhs.SortingOrder < _rhs.SortingOrder)
			{
				return -1;
			}
			
			return 0;
		}
	};
	
	/// <summary>
	/// Same rule as shapeSort, applied to rarities.
	/// </summary>
	private static Comparison<TRuneRarity> raritySort =
		delegate (TRuneRarity _lhs, TRuneRarity _rhs)
	{
		if(_lhs == null)
		{
			if(_rhs == null)
			{
				return 0;
			}
			
			return -1;
		}
		else
		{
			if(_rhs == null)
			{
				return 1;
			}
			
			if(_lhs.SortingOrder > _rhs.SortingOrder)
			{
				return 1;
			}
			else if(_lhs.SortingOrder < _rhs.SortingOrder)
			{
				return -1;
			}
			
			return 0;
		}
	};
	
	/// <summary>
	/// Reorders the given rune ids in place. Shapes go by ascending sortingOrder, and within each
	/// shape rarities go from highest to lowest sortingOrder. Ids whose rune cannot be found, or
	/// whose shape or rarity is not loaded, are dropped from the list.
	/// </summary>
	public static void sortToShowOnList(ref List<string> _runes)
	{
		if(_runes != null)
		{
			List<TRuneShape> shapes = new List<TRuneShape>();
			
			int shapeCount = Instance.CountShapes;
			for(int i = 0; i < shapeCount; i++)
			{
				TRuneShape shape = Instance.getShapeAt(i);
				if(shape != null)
				{
					shapes.Add(shape);
				}
			}
			
			shapes.Sort(shapeSort);
			
			List<TRuneRarity> rarities = new List<TRuneRarity>();
			
			int rarityCount = Instance.CountRarities;
			for(int i = 0; i < rarityCount; i++)
			{
				TRuneRarity rarity = Instance.getRarityAt(i);
				if(rarity != null)
				{
					rarities.Add(rarity);
				}
			}
			
			rarities.Sort(raritySort);
			
			List<string> newOrderRunes = new List<string>();
			for(int i = 0; i < shapes.Count; i++)
			{
				for(int j = rarities.Count - 1; j >= 0 ; j--)
				{
					// Every shape-rarity pair rescans all ids, and each id lands under the one
					// pair it matches, keeping its original order within that pair. Example:
					// shapes S1 < S2 and rarities R1 < R2 give S1R2, S1R1, S2R2, S2R1.
					for(int k = 0; k < _runes.Count; k++)
					{
						TRune r = Instance.getRune(_runes[k]);
						
						if(r != null)
						{
							if(r.ShapeSku == shapes[i].Sku && r.RaritySku == rarities[j].Sku)
							{
								newOrderRunes.Add(_runes[k]);
							}
						}
					}
				}
			}
			
			// The caller's list object is cleared and refilled instead of replaced, so other
			// references to it see the new order.
			_runes.Clear();
			for(int i = 0; i < newOrderRunes.Count; i++)
			{
				_runes.Add(newOrderRunes[i]);
			}
		}
	}
	
	/// <summary>
	/// Owned runes are looked up by instance id first, then base runes by SKU. A key present in
	/// both resolves to the owned rune.
	/// </summary>
	public TRune getRune(string _sku)
	{
		if(_sku != null && _sku != string.Empty)
		{
			if(mObtainedRunes != null && mObtainedRunes.ContainsKey(_sku))
			{
				return mObtainedRunes[_sku];
			}
			else if(mRunes != null && mRunes.ContainsKey(_sku))
			{
				return mRunes[_sku];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The index follows mRunes key enumeration order. A key list is built on every call.
	/// </summary>
	public TRune getBaseRuneAt(int _idx)
	{
		if(mRunes != null)
		{
			List<string> keys = mRunes.Keys.ToList();
			if(keys != null && _idx >= 0 && _idx < keys.Count)
			{
				return mRunes[keys[_idx]];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Scans owned runes and compares their base SKU, not their instance id.
	/// </summary>
	public bool isBaseObtained(string _sku)
	{
		if(mObtainedRunes != null)
		{
			foreach(KeyValuePair<string, TRune> kvp in mObtainedRunes)
			{
				if(kvp.Value.Sku == _sku)
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Throws if mRunes has not been built yet.
	/// </summary>
	public bool existsInBase(string _sku)
	{
		TRune res = null;
		return mRunes.TryGetValue(_sku, out res);
	}
	
	/// <summary>
	/// Index into mTypes in enumeration order. This is the index that getObtainedByTypeAndShape
	/// receives as _type.
	/// </summary>
	public TRuneType getTypeAt(int _idx)
	{
		if(mTypes != null)
		{
			List<string> keys = mTypes.Keys.ToList();
			
			if(_idx >= 0 && _idx < keys.Count)
			{
				return mTypes[keys[_idx]];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns null for an unknown SKU. A null SKU throws from ContainsKey.
	/// </summary>
	public TRuneShape getShape(string _sku)
	{
		if(mShapes != null)
		{
			if(mShapes.ContainsKey(_sku))
			{
				return mShapes[_sku];
			}
		}
		
		return null;
	}
	
	public TRuneShape getShapeAt(int _idx)
	{
		if(mShapes != null)
		{
			List<string> keys = mShapes.Keys.ToList();
			
			if(_idx >= 0 && _idx < keys.Count)
			{
				return mShapes[keys[_idx]];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Unlike the unsorted getters, a negative index is not rejected here.
	/// </summary>
	public TRuneShape getSortedShapeAt(int _idx)
	{
		if(mShapes != null)
		{
			// Copies and sorts every shape on each call.
			List<TRuneShape> values = mShapes.Values.ToList();
			values.Sort(shapeSort);
			if(_idx < values.Count)
				return values[_idx];
		}
		
		return null;
	}
	
	public TRuneRarity getRarity(string _sku)
	{
		if(mRarities != null)
		{
			if(mRarities.ContainsKey(_sku))
			{
				return mRarities[_sku];
			}
		}
		
		return null;
	}
	
	public TRuneRarity getRarityAt(int _idx)
	{
		if(mRarities != null)
		{
			List<string> keys = mRarities.Keys.ToList();
			
			if(_idx >= 0 && _idx < keys.Count)
			{
				return mRarities[keys[_idx]];
			}
		}
		
		return null;
	}
	
	public TRuneType getType(string _sku)
	{
		if(mTypes != null)
		{
			if(mTypes.ContainsKey(_sku))
			{
				return mTypes[_sku];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Matches Name, not the dictionary key. The first match in enumeration order wins.
	/// </summary>
	public TRuneStatConfiguration getStatByName(string _name)
	{
		if(mRuneStats != null)
		{
			foreach(KeyValuePair<string, TRuneStatConfiguration> kvp in mRuneStats)
			{
				if(kvp.Value.Name == _name)
				{
					return kvp.Value;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the first row with this level and rarity, or null if there is none.
	/// </summary>
	public TRuneUpgrade getRuneUpgradeAtLevelAndRarity(int _level, string _raritySku)
	{
		if(mRuneUpgrades != null)
		{
			foreach(KeyValuePair<string, TRuneUpgrade> kvp in mRuneUpgrades)
			{
				if(kvp.Value.Level == _level && kvp.Value.RaritySku == _raritySku)
				{
					return kvp.Value;
				}
			}	
		}
		
		return null;
	}
	
	/// <summary>
	/// Follows a matching upgrade row's LevelUpSuccessSku into the success table. If that key is
	/// missing, later rows with the same level and rarity are still tried.
	/// </summary>
	public TRuneLevelUpSuccess getRuneLevelUpSuccessAtLevel(int _level, string _raritySku)
	{
		if(mLevelUpSuccess != null && mRuneUpgrades != null)
		{
			foreach(KeyValuePair<string, TRuneUpgrade> kvp in mRuneUpgrades)
			{
				if(kvp.Value.Level == _level && kvp.Value.RaritySku == _raritySku)
				{
					if(mLevelUpSuccess.ContainsKey(kvp.Value.LevelUpSuccessSku))
					{
						return mLevelUpSuccess[kvp.Value.LevelUpSuccessSku];
					}
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// True exactly when getRuneLevelUpSuccessAtLevel would return a row.
	/// </summary>
	public bool existsLevelUp(int _level, string _raritySku)
	{
		if(mLevelUpSuccess != null && mRuneUpgrades != null)
		{
			foreach(KeyValuePair<string, TRuneUpgrade> kvp in mRuneUpgrades)
			{
				if(kvp.Value.Level == _level && kvp.Value.RaritySku == _raritySku)
				{
					if(mLevelUpSuccess.ContainsKey(kvp.Value.LevelUpSuccessSku))
					{
						return true;
					}
				}
				
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Counts owned, not engraved runes of the type at index _type with the given shape. Runes
	/// whose rarity or shape is not loaded are skipped.
	/// </summary>
	public int getObtainedByTypeAndShape(int _type, TRuneShape _shape)
	{
		int res = 0;
		TRuneType typeRune = Instance.getTypeAt(_type);
		if(typeRune != null)
		{
			foreach(string s in ObtainedRunesSkus)
			{
				TRune r = Instance.getRune(s);
				if(r != null)
				{
					TRuneRarity rar = Instance.getRarity(r.RaritySku);
					TRuneShape shap = Instance.getShape(r.ShapeSku);
					
					if(rar != null && shap != null)
					{
						// Engraving is checked by the instance id s through CreatureManager.
						if(!CreatureManager.Instance.isRuneEngraved(s))
						{
							if(typeRune.Sku == r.TypeSku && _shape.Sku == shap.Sku)
							{
								res++;
							}
						}
					}
				}
			}
		}
		
		return res;
	}

	/// <summary>
	/// An unknown SKU returns null. Calling this before mRunes is built throws.
	/// </summary>
	public TRune cloneFromBase(string _sku)
	{
		TRune r = null;
		return (mRunes.TryGetValue(_sku, out r)) ? r.clone() : null;
	}
	
	/// <summary>
	/// Draws a fresh id from IDManager and uses its string form as the key.
	/// </summary>
	public string addRune(string _sku)
	{
		return addRune(IDManager.Instance.generateNewID(IDManager.eKeyType.E_RUNES).ToString(), _sku);
	}

	/// <summary>
	/// Stores a clone of the base rune under the given id, so changes to an owned rune never touch
	/// the base definition. If the base SKU is unknown, returns empty and nothing is added. A
	/// duplicate id throws from Dictionary.Add.
	/// </summary>
	public string addRune(string _id, string _sku)
	{
		if(mObtainedRunes != null)
		{
			TRune r = cloneFromBase(_sku);
			if(r != null)
			{
				mObtainedRunes.Add(_id, r);
				// Missions are rechecked after every successful add, including adds made while
				// content loads.
				MissionsManager.Instance.checkMissions();
				return _id;
			}
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Removes by instance id. An unknown id is ignored.
	/// </summary>
	public void removeRune(string _sku)
	{
		if(mObtainedRunes != null)
		{
			if(mObtainedRunes.ContainsKey(_sku))
			{
                mObtainedRunes.Remove(_sku);
			}
		}
	}

    #region Content

    private void __createShapes()
    {
        if (mShapes == null)
        {
            mShapes = new Dictionary<string, TRuneShape>();

            // Shapes, rarities and types are built only once, while they are still null. The other
            // tables are rebuilt on every reload.
            if (DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_RUNE_SHAPES) is Dictionary<string, DefinitionNode> lDefinitions)
            {
                foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
                {
                    // A definition missing any of the seven fields is skipped without notice.
                    if (pair.Value.Has("name") && pair.Value.Has("path") && pair.Value.Has("sortingOrder") && pair.Value.Has("glowImage") && pair.Value.Has("engravedScale") && pair.Value.Has("engravedXOffset") && pair.Value.Has("engravedYOffset"))
                    {
                        // The getters receive fallback values of 0 for sortingOrder and 1 for the
                        // scale and both offsets.
                        mShapes.Add(pair.Key, new TRuneShape(pair.Key, pair.Value.Get("name"), pair.Value.Get("path"), pair.Value.GetAsInt("sortingOrder", 0), pair.Value.Get("glowImage"), pair.Value.GetAsFloat("engravedScale", 1f), pair.Value.GetAsFloat("engravedXOffset", 1f), pair.Value.GetAsFloat("engravedYOffset", 1f)));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Built only while mRarities is null. A definition missing any of the four fields is skipped.
    /// </summary>
    private void __createRarities()
    {
        if (mRarities == null)
        {
            mRarities = new Dictionary<string, TRuneRarity>();

            if (DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_RUNE_RARITIES) is Dictionary<string, DefinitionNode> lDefinitions)
            {
                foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
                {
                    if (pair.Value.Has("name") && pair.Value.Has("path") && pair.Value.Has("sortingOrder") && pair.Value.Has("ungraveSC"))
                    {
                        mRarities.Add(pair.Key, new TRuneRarity(pair.Key, pair.Value.Get("name"), pair.Value.Get("path"), pair.Value.GetAsInt("sortingOrder", 0), pair.Value.GetAsInt("ungraveSC", 0)));
                    }
                }
            }
        }
    }

    /// <summary>
    /// A new table replaces the old one on every call. TRune resolves its main stat by name at each
    /// level-up, so later lookups use the latest table.
    /// </summary>
    private void __createMainStats()
    {
		mMainStats = new Dictionary<string, TRuneMainStat>();

        if (DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_RUNE_MAIN_STATS) is Dictionary<string, DefinitionNode> lDefinitions)
        {
            foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
            {
                if (pair.Value.Has("statName") && pair.Value.Has("initialValue") && pair.Value.Has("progressionValue"))
                {
                    mMainStats.Add(pair.Key, new TRuneMainStat(pair.Value.Get("statName"), pair.Value.Get("initialValue"), pair.Value.Get("progressionValue")));
                }
            }
        }
    }

    /// <summary>
    /// All five rank fields are required. The list is filled in rank order 1 to 5, which matches
    /// the 1-based rank lookup in TRuneSecondaryStat.
    /// </summary>
    private void __createSecondaryStats()
    {
		mSecondaryStats = new Dictionary<string, TRuneSecondaryStat>();

        if (DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_RUNE_SEC_STATS) is Dictionary<string, DefinitionNode> lDefinitions)
        {
            foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
            {
                if (pair.Value.Has("statName") && pair.Value.Has("statValueRank1") && pair.Value.Has("statValueRank2") && pair.Value.Has("statValueRank3") && pair.Value.Has("statValueRank4") && pair.Value.Has("statValueRank5"))
                {
                    List<string> lStatValues = new List<string>();
                    for (int i = 1; i <= 5; ++i)
                    {
                        lStatValues.Add(pair.Value.Get("statValueRank" + i.ToString()));
                    }

                    mSecondaryStats.Add(pair.Key, new TRuneSecondaryStat(pair.Value.Get("statName"), lStatValues));
                }
            }
        }
    }
    
    /// <summary>
    /// Built only while mTypes is null. A definition missing any of the six fields is skipped.
    /// </summary>
    private void __createTypes()
    {
        if (mTypes == null)
        {
            mTypes = new Dictionary<string, TRuneType>();

            if (DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_RUNE_TYPES) is Dictionary<string, DefinitionNode> lDefinitions)
            {
                foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
                {
                    if (pair.Value.Has("name") && pair.Value.Has("upgradeStats") && pair.Value.Has("comboBonus") && pair.Value.Has("comboBonusValue") && pair.Value.Has("class") && pair.Value.Has("iconName"))
                    {
                        mTypes.Add(pair.Key, new TRuneType(pair.Key, pair.Value.Get("name"), pair.Value.Get("upgradeStats"), pair.Value.Get("comboBonus"), pair.Value.GetAsFloat("comboBonusValue", 1f), pair.Value.Get("class"), pair.Value.Get("iconName")));
                    }
                }	
            }
        }
    }

	/// <summary>
	/// Types, shapes and rarities must exist before base runes, because each rune definition is
	/// checked against them. Main and secondary stats must also already be loaded, because the
	/// TRune constructor reads them through Instance.
	/// </summary>
	private void __createRunes()
    {
        __createTypes();
        __createShapes();
        __createRarities();

		mRunes = new Dictionary<string, TRune>();

        if (DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_RUNES) is Dictionary<string, DefinitionNode> lDefinitions)
        {
            foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
            {
                // A rune is skipped unless its type, shape and rarity keys all exist. mainStat is
                // not checked here, yet the TRune constructor needs it to match a loaded main
                // stat.
                if (pair.Value.Has("type") && pair.Value.Has("shape") && pair.Value.Has("rarity") && pair.Value.Has("trackingName") && mTypes.ContainsKey(pair.Value.Get("type")) && mShapes.ContainsKey(pair.Value.Get("shape")) && mRarities.ContainsKey(pair.Value.Get("rarity")))
                {
                    string lSecondaryStats = string.Empty;
                    // secondaryStats is optional. Without it the rune has no initial secondary
                    // stats.
                    if (pair.Value.Has("secondaryStats"))
                        lSecondaryStats = pair.Value.Get("secondaryStats");
                    
                    mRunes.Add(pair.Key, new TRune(pair.Key, pair.Value.Get("type"), pair.Value.Get("shape"), pair.Value.Get("rarity"), pair.Value.Get("mainStat"), lSecondaryStats, pair.Value.Get("trackingName")));
                }
            }
        }
    }

    /// <summary>
    /// Replaces mObtainedRunes with the runes listed in content, each cloned from its referenceSku
    /// under its own id. An unknown referenceSku still reserves the id but adds nothing.
    /// </summary>
    private void __createObtainedRunes()
    {
		mObtainedRunes = new Dictionary<string, TRune>();

        if (DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_OBTAINED_RUNES) is Dictionary<string, DefinitionNode> lDefinitions)
        {
            foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
            {
                if (pair.Value.Has("referenceSku") && pair.Value.Has("id"))
                {
                    // Registers the id as used so that later generated ids do not collide with it.
                    // The id must parse as an int or this throws.
                    IDManager.Instance.useIDFromContent(IDManager.eKeyType.E_RUNES, int.Parse(pair.Value.Get("id")));
                    addRune(pair.Value.Get("id"), pair.Value.Get("referenceSku"));
                }
            }
        }
    }

    /// <summary>
    /// Every reload replaces this table. A row needs level, softCurrency, rarity and
    /// levelUpSuccess.
    /// </summary>
    private void __createRuneUpgrades()
    {
		mRuneUpgrades = new Dictionary<string, TRuneUpgrade>();

        if (DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_RUNE_UPGRADES) is Dictionary<string, DefinitionNode> lDefinitions)
        {
            foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
            {
                if (pair.Value.Has("level") && pair.Value.Has("softCurrency") && pair.Value.Has("rarity") && pair.Value.Has("levelUpSuccess"))
                {
                    mRuneUpgrades.Add(pair.Key, new TRuneUpgrade(pair.Value.GetAsInt("level", 0), pair.Value.GetAsInt("softCurrency", 0), pair.Value.Get("rarity"), pair.Value.Get("levelUpSuccess")));
                }
            }
        }
    }

    /// <summary>
    /// Every reload replaces this table. A row needs both path and name.
    /// </summary>
    private void __createRuneStats()
    {
		mRuneStats = new Dictionary<string, TRuneStatConfiguration>();

        if (DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_RUNE_STATS) is Dictionary<string, DefinitionNode> lDefinitions)
        {
            foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
            {
                if (pair.Value.Has("path") && pair.Value.Has("name"))
                {
                    mRuneStats.Add(pair.Key, new TRuneStatConfiguration(pair.Value.Get("path"), pair.Value.Get("name")));
                }
            }
        }
    }

    private void __createLevelUpSuccess()
    {
		mLevelUpSuccess = new Dictionary<string, TRuneLevelUpSuccess>();

        if (DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_RUNE_LEVEL_UP_SUCCESS) is Dictionary<string, DefinitionNode> lDefinitions)
        {
            foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
            {
                if (pair.Value.Has("probability"))
                {
                    // Probability is read as an int and stored as a float, so a fractional value
                    // in content is not kept as a fraction.
                    mLevelUpSuccess.Add(pair.Key, new TRuneLevelUpSuccess(pair.Value.GetAsInt("probability", 0)));
                }
            }
        }
    }

    /// <summary>
    /// Each row keeps numInitialStats so that selling can match a rune's initial secondary stat
    /// count.
    /// </summary>
    private void __createSellRunes()
    {
		mRunesSell = new Dictionary<string, TRuneSell>();

        if (DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_RUNE_SELL) is Dictionary<string, DefinitionNode> lDefinitions)
        {
            foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
            {
                if (pair.Value.Has("raritySku") && pair.Value.Has("numInitialStats") && pair.Value.Has("sc"))
                {
                    mRunesSell.Add(pair.Key, new TRuneSell(pair.Value.Get("raritySku"), pair.Value.GetAsInt("numInitialStats", 0), pair.Value.GetAsInt("sc", 0)));
                }
            }
        }
    }

    /// <summary>
    /// A stat name with no row here makes getMainStatProgressionByName return -1.
    /// </summary>
    private void __createMainStatProgression()
    {
		mMainStatProgression = new Dictionary<string, TRuneMainStatProgression>();

        if (DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_RUNE_MAIN_STAT_PROGRESSION) is Dictionary<string, DefinitionNode> lDefinitions)
        {
            foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
            {
                if (pair.Value.Has("statName") && pair.Value.Has("value"))
                {
                    mMainStatProgression.Add(pair.Key, new TRuneMainStatProgression(pair.Value.Get("statName"), pair.Value.GetAsFloat("value", 1f)));
                }
            }
        }
    }

	/// <summary>
	/// Order matters: stats before runes, because TRune construction looks them up, and runes
	/// before obtained runes, because those are cloned from base runes.
	/// </summary>
	public override void reloadContent()
	{
        // Shapes, rarities and types are created inside __createRunes, and only on the first load.
        __createMainStats();
		__createSecondaryStats();
		__createRunes();
		__createObtainedRunes();
		__createRuneUpgrades();
		__createRuneStats();
		__createLevelUpSuccess();
		__createSellRunes();
		__createMainStatProgression();
	}

	/// <summary>
	/// Cached once per manager and never rebuilt. Each stat type is stored both plain and with a
	/// "%" suffix, and getMaxStatByName throws for any other key.
	/// </summary>
	private void __recreateValues()
	{
		if(mRuneStatValues == null)
		{
			mRuneStatValues = new Dictionary<string, float>();
			// Covers every value of CreatureData.eStatType except unknown.
			foreach(CreatureData.eStatType statType in Enum.GetValues(typeof(CreatureData.eStatType)))
			{
				if(statType != CreatureData.eStatType.unknown)
				{
					string s = statType.ToString();
					mRuneStatValues[s] = __getMaxStatByName(s);
					s += "%";
					mRuneStatValues[s] = __getMaxStatByName(s);
				}
			}
		}
	}

	/// <summary>
	/// The first call fills the cache; later calls only look up the key.
	/// </summary>
	public float getMaxStatByName(string _stat)
	{
		__recreateValues();
		return mRuneStatValues[_stat];
	}

	/// <summary>
	/// Upper bound for a stat: twice the best combo bonus for it, plus twice the best max-level
	/// main stat value, plus twice the best sum of rank 5 midpoint secondary values over any base
	/// rune. Each part is added only if positive.
	/// </summary>
	private float __getMaxStatByName(string _stat)
	{	
		float res = 0.0f;

		if(mRunes != null)
		{
			// Get combo bonus
			float maxComboBonus = float.MinValue;
			List<string> skus = mRunes.Keys.ToList();
			for(int i = 0; i < skus.Count; i++)
			{
				TRune _selectedRune = mRunes[skus[i]];
				if(_selectedRune != null)
				{
					TRuneType type = Instance.getType(_selectedRune.TypeSku);

					if(type != null)
					{
						// Example: types granting this stat with values 5 and 8 give a maximum of
						// 8, which adds 16 to the result.
						if(type.ComboBonus == _stat && maxComboBonus < type.ComboBonusValue)
						{
							maxComboBonus = type.ComboBonusValue;
						}
					}
				}
			}

			if(maxComboBonus > 0.0f)
				res += 2.0f * maxComboBonus;

			// Get main stat best value
			float mainStat = float.MinValue;
			for(int i = 0; i < skus.Count; i++)
			{
				TRune _selectedRune = mRunes[skus[i]];
				if(_selectedRune != null)
				{
					// Cloned so that levelling to 15 leaves the base rune unchanged.
					TRune selectedRune = _selectedRune.clone();
					if(selectedRune != null)
					{
						selectedRune.incToMaxLevel();
						// Takes the largest main stat at level 15 among all base runes, whatever
						// the main stat's name. _stat is not used in this loop.
						if(mainStat < selectedRune.getMainStatValue(_selectedRune.MainStatName))
						{
							mainStat = selectedRune.getMainStatValue(_selectedRune.MainStatName);
						}
					}
				}
			}

			if(mainStat > 0.0f)
				res += 2.0f * mainStat;

			// Get max secStats values
			float secStats = float.MinValue;
			for(int i = 0; i < skus.Count; i++)
			{
				TRune _selectedRune = mRunes[skus[i]];
				if(_selectedRune != null)
				{
					int numStats = _selectedRune.countUniqueSecondaryStats();
					// Each distinct secondary stat on the rune counts once at its rank 5 midpoint
					// for the rune's rarity. _stat does not filter this sum.
					float best = 0.0f;
					for(int j = 0; j < numStats; j++)
					{
						string stat = _selectedRune.getUniqueSecondaryStatAt(j);
						if(stat != string.Empty)
						{
							TRuneSecondaryStat ss = Instance.getSecondaryStatByName(stat);
							if(ss != null)
							{
								best += ss.getValueAtRankAndRarity(5, _selectedRune.RaritySku, true);
							}
						}
					}

					if(secStats < best)
						secStats = best;
				}
			}

			if(secStats > 0.0f)
				res += 2.0f * secStats;
		}
		
		return res;
	}
	
	/// <summary>
	/// Restores one saved rune. With both dictionaries given, it fills them and resolves the owning
	/// creature from the given set. Otherwise it adds to mObtainedRunes, reserves the id and looks
	/// up the creature globally. An owner id of "0" means the rune is not engraved.
	/// </summary>
	private Dictionary<string, TRune> __addRune(SimpleJSON.JSONNode _rune, Dictionary<string, TRune> _obtainedRunesDict = null, Dictionary<string, CreatureData> _obtainedCreaturesDict = null)
	{
		if(_rune["id"] != null && _rune["sku"] != null)
        {
            // JSON string nodes print with their quotes, so the quotes are stripped; a node
            // holding 12 prints as "12" and becomes 12.
            string id = _rune["id"].ToString().Replace("\"", string.Empty);
            string tsku = _rune["sku"].ToString();
			string ownerId = "0";
			if(_rune["creature"] != null)
			{
				ownerId = _rune["creature"].ToString().Replace("\"", string.Empty);
			}

            tsku = tsku.Replace("\"", string.Empty);
            // An unknown base SKU leaves _newRune null. Then nothing is stored or linked, and the
            // stats block below is skipped.
            TRune _newRune = cloneFromBase(tsku);
         
            if(_newRune != null)
            {
               if(_obtainedRunesDict == null || _obtainedCreaturesDict == null)
				{
					// int.Parse throws if the saved id is not numeric.
					IDManager.Instance.useIDFromContent(IDManager.eKeyType.E_RUNES, int.Parse(id));
                    // Dictionary.Add throws if the id repeats.
                    mObtainedRunes.Add(id, _newRune);
				}
                else                    
                    _obtainedRunesDict.Add(id, _newRune);

                // Level is applied after the clone, so the main stat is replayed level by level.
                // Saved secondary stats then replace the generated ones below.
                if(_rune["level"] != null)
                {
                    _newRune.incToLevel(_rune["level"].AsInt);
                }

				if(ownerId != "0")
				{
					CreatureData cData = null;
					if(_obtainedRunesDict != null && _obtainedCreaturesDict != null)
					{	
						// The owner id must be present in the given creature dictionary, or the
						// indexer throws.
						cData = _obtainedCreaturesDict[ownerId];
					}
					else
					{
						cData = CreatureManager.Instance.get(ownerId);
					}
					
					if(cData != null)
					{
						// The creature records the rune by its instance id.
						cData.addRuneSku(id);
					}
				}
            }
            
            if(_newRune != null && _rune["stats"] != null)
            {
				_newRune.removeAllSecStats();

                // Each key of the stats object is a stat name mapped to an array of values, one
                // per copy of that stat on the rune.
                System.Collections.ArrayList sts = _rune["stats"].AsObject.GetKeys();
                for(int i = 0; i < sts.Count; i++)
                {
                    string statName = sts[i].ToString().Replace("\"", string.Empty);
                    if(_rune["stats"][statName] != null)
                    {
                        SimpleJSON.JSONArray statsValues = _rune["stats"][statName].AsArray;
                        for(int nStatValues = 0; nStatValues < statsValues.Count; nStatValues++)
                        {
							// The stored value is set directly instead of being recalculated, so that
							// rounding does not change the saved stats.
							_newRune.addSecondaryStat(statName, statsValues[nStatValues].AsFloat);
                        }
                    }
                }
            }
        }
		
		// When a runes dictionary was passed, it is returned even if a null creature dictionary
		// sent the rune into mObtainedRunes.
		if(_obtainedRunesDict != null)
		{
			return _obtainedRunesDict;
		}

		return mObtainedRunes;
	}
	
	/// <summary>
	/// Rebuilds the content tables, then, if saved data is given, replaces the owned runes with the
	/// saved array. Content-defined owned runes are not rebuilt here. With null data the previous
	/// mObtainedRunes is kept.
	/// </summary>
	public void loadPersistence(SimpleJSON.JSONNode _obtainedRunes)
	{
        // We need any content to be loaded in order to be able to restore player's properly
        __createMainStats();
        __createSecondaryStats();
        __createRunes();
        __createRuneUpgrades();
        __createRuneStats();
        __createLevelUpSuccess();
        __createSellRunes();
        __createMainStatProgression();

        if (_obtainedRunes != null)
        {
            mObtainedRunes = new Dictionary<string, TRune>();

            // Each element is restored in the global mode of __addRune: its id is reserved and its
            // owner is found through CreatureManager.
            SimpleJSON.JSONArray obRunes = _obtainedRunes.AsArray;
            for(int i = 0; i < obRunes.Count; i++)
            {
                __addRune(obRunes[i]);
            }
        }	
	}

	/// <summary>
	/// Fills a fresh dictionary passed by reference without touching mObtainedRunes or reserving
	/// ids. The creature dictionary must be non-null for the rune to go into the new dictionary.
	/// </summary>
	public void addRunesFromJSON(SimpleJSON.JSONNode _obtainedRunes, ref Dictionary<string, TRune> _obtainedRunesDict, Dictionary<string, CreatureData> _obtainedCreaturesDict)
	{
		if(_obtainedRunes != null)
		{
			// With null JSON, the caller's dictionary is left as it was.
			_obtainedRunesDict = new Dictionary<string, TRune>();
			SimpleJSON.JSONArray obRunes = _obtainedRunes.AsArray;
            for(int i = 0; i < obRunes.Count; i++)
            {
                __addRune(obRunes[i], _obtainedRunesDict, _obtainedCreaturesDict);
            }
		}
	}

	/// <summary>
	/// Adds to the existing owned runes instead of replacing them. An id already present throws
	/// from Dictionary.Add.
	/// </summary>
	public void addRunes(SimpleJSON.JSONNode _obtainedRunes)
	{
		if(_obtainedRunes != null)
		{
			if(mObtainedRunes == null)
				mObtainedRunes = new Dictionary<string, TRune>();

			SimpleJSON.JSONArray obRunes = _obtainedRunes.AsArray;
			for(int i = 0; i < obRunes.Count; i++)
			{
				__addRune(obRunes[i]);
			}
		}
	}

	/// <summary>
	/// Scans base runes only, in enumeration order.
	/// </summary>
	public List<TRune> getRunesByRarity(string _raritySku)
	{
		List<TRune> res = new List<TRune>();
		if(mRunes != null)
		{
			foreach(KeyValuePair<string, TRune> kvp in mRunes)
			{
				if(kvp.Value != null)
				{
					if(kvp.Value.RaritySku == _raritySku)
					{
						res.Add(kvp.Value);
					}
				}
			}
		}
		
		return res;
	}
	
	/// <summary>
	/// The break keeps a rune from being added twice when a shape SKU repeats in _shapeSkus. The
	/// result is sorted by SKU with skuCompare.
	/// </summary>
	public List<TRune> getRunesByTypeRarityAndShape(string _typeSku, string _raritySku, List<string> _shapeSkus)
	{
		List<TRune> res = new List<TRune>();
		if(mRunes != null)
		{
			foreach(KeyValuePair<string, TRune> kvp in mRunes)
			{
				if(kvp.Value != null)
				{
					if(kvp.Value.RaritySku == _raritySku && kvp.Value.TypeSku == _typeSku)
					{
						foreach(string _shapeSku in _shapeSkus)
						{
							if(kvp.Value.ShapeSku == _shapeSku)
							{
								res.Add(kvp.Value);
								break;
							}
						}
					}
				}
			}
		}

		res.Sort(skuCompare);
		
		return res;
	}
	
	/// <summary>
	/// Base runes in enumeration order, unsorted. getRunesByTypeAndShape works the same way with an
	/// extra shape test.
	/// </summary>
	public List<TRune> getRunesByType(string _typeSku)
	{
		List<TRune> res = new List<TRune>();

		if(mRunes != null)
		{
			foreach(KeyValuePair<string, TRune> kvp in mRunes)
			{
				if(kvp.Value != null)
				{
					if(kvp.Value.TypeSku == _typeSku)
					{
						res.Add(kvp.Value);
					}
				}
			}
		}

		return res;
	}
	
	public List<TRune> getRunesByTypeAndShape(string _typeSku, string _shapeSku)
	{
		List<TRune> res = new List<TRune>();

		if(mRunes != null)
		{
			foreach(KeyValuePair<string, TRune> kvp in mRunes)
			{
				if(kvp.Value != null)
				{
					if(kvp.Value.ShapeSku == _shapeSku && kvp.Value.TypeSku == _typeSku)
					{
						res.Add(kvp.Value);
					}
				}
			}
		}

		return res;
	}

	/// <summary>
	/// Counts owned runes of the type whose instance id is not engraved on a creature.
	/// </summary>
	public int countOfTypeNotEngraved(string _typeSku)
	{
		int count = 0;

		if(mObtainedRunes != null)
		{
			foreach(KeyValuePair<string, TRune> kvp in mObtainedRunes)
			{
				if(kvp.Value != null)
				{
					if(kvp.Value.TypeSku == _typeSku && !CreatureManager.Instance.isRuneEngraved(kvp.Key))
					{
						count++;
					}
				}
			}
		}

		return count;
	}

	/// <summary>
	/// Counts base definitions, not owned runes.
	/// </summary>
	public int countOfType(string _typeSku)
	{
		int count = 0;

		if(mRunes != null)
		{
			foreach(KeyValuePair<string, TRune> kvp in mRunes)
			{
				if(kvp.Value != null)
				{
					if(kvp.Value.TypeSku == _typeSku)
					{
						count++;
					}
				}
			}
		}

		return count;
	}
	
	/// <summary>
	/// Price comes from the first sell row matching both the rarity and the number of initial
	/// secondary stats. Returns 0 if there is none.
	/// </summary>
	public int getSCPriceForSellingRune(string _runeSku)
	{
		if(mRunesSell != null)
		{
			TRune r = getRune(_runeSku);
			if(r != null)
			{
				foreach(KeyValuePair<string, TRuneSell> kvp in mRunesSell)
				{
					// Example: a rune of rarity r with two initial secondary stats matches only a
					// row with raritySku r and numInitialStats 2.
					if(kvp.Value.RaritySku == r.RaritySku && kvp.Value.NumInitialSecStates == r.CountInitialSecondaryStats)
					{
						return kvp.Value.SC;
					}
				}
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Scans rarities for the rune's rarity SKU and returns its UngraveSC. Returns 0 if the rune or
	/// the rarity is not found.
	/// </summary>
	public int getSCPriceForUngravingRune(string _runeSku)
	{
		if(mRarities != null)
		{
			TRune r = getRune(_runeSku);
			if(r != null)
			{
				foreach(KeyValuePair<string, TRuneRarity> kvp in mRarities)
				{
					if(kvp.Value.Sku == r.RaritySku)
					{
						return kvp.Value.UngraveSC;
					}
				}
			}
		}
		
		return 0;
	}

	/// <summary>
	/// Matches StatName, not the definition key. The first match in enumeration order wins, and an
	/// unknown name gives null.
	/// </summary>
	public TRuneMainStat getMainStatByName(string _name)
	{
		if(mMainStats != null)
		{
			foreach(KeyValuePair<string, TRuneMainStat> kvp in mMainStats)
			{
				if(kvp.Value.StatName == _name)
				{
					return kvp.Value;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Matches StatName, not the definition key. An unknown name gives null, and callers such as
	/// addSecondaryStat then skip the stat.
	/// </summary>
	public TRuneSecondaryStat getSecondaryStatByName(string _name)
	{
		if(mSecondaryStats != null)
		{
			foreach(KeyValuePair<string, TRuneSecondaryStat> kvp in mSecondaryStats)
			{
				if(kvp.Value.StatName == _name)
				{
					return kvp.Value;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Index order follows the dictionary's key order, which is the same order
	/// getRandomPowerUpStatForRune walks.
	/// </summary>
	public TRuneSecondaryStat getSecondaryStatAt(int _idx)
	{
		if(mSecondaryStats != null && _idx >= 0 && _idx < mSecondaryStats.Count)
		{
			List<string> keys = mSecondaryStats.Keys.ToList();
			return mSecondaryStats[keys[_idx]];
		}

		return null;
	}

	/// <summary>
	/// Returns -1 when no progression exists; incLevel treats -1 as "use the flat increment".
	/// </summary>
	public float getMainStatProgressionByName(string _name)
	{
		if(mMainStatProgression != null)
		{
			foreach(KeyValuePair<string, TRuneMainStatProgression> kvp in mMainStatProgression)
			{
				if(kvp.Value.StatName == _name)
				{
					return kvp.Value.Value;
				}
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Also returns true when either table is missing or the type has no base runes.
	/// </summary>
	public bool obtainedAllOfType(string _type)
	{
		if(mObtainedRunes != null && mRunes != null)
		{
			foreach(KeyValuePair<string, TRune> kvp in mRunes)
			{
				if(kvp.Value != null)
				{
					// A base rune counts as obtained when any owned rune carries its SKU.
					if(kvp.Value.TypeSku == _type && !isBaseObtained(kvp.Value.Sku))
					{
						return false;
					}
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Counts the base runes of the type that are owned at least once; extra copies add nothing.
	/// </summary>
	public int countObtainedAllOfType(string _type)
	{
		int count = 0;
		if(mObtainedRunes != null && mRunes != null)
		{
			foreach(KeyValuePair<string, TRune> kvp in mRunes)
			{
				if(kvp.Value != null)
				{
					if(kvp.Value.TypeSku == _type && isBaseObtained(kvp.Value.Sku))
					{
						count++;
					}
				}
			}
		}
		
		return count;
	}
    #endregion
}
