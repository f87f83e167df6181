using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A creature's definition (CREATURES / BOSS_CREATURES content) and its progress: level, rank, XP,
/// spell levels and engraved runes. Base stats are the definition's values at rank 1, level 1.
/// </summary>
public class CreatureData
{
	public enum eStatType
	{
		hp,
		attack,
		defense,
		speed,
		criticalChance,
		criticalDamage,
		accuracy,
		resistance,
		unknown
	}

	public enum eInBattleType
	{
		E_NORMAL,
		E_MINI_BOSS,
		E_BOSS
	}

	/// <summary>
	/// Per-stat multipliers read from "stat:value" pairs, e.g. "hp:2,attack:1.5"; other pairs are
	/// ignored and a missing stat keeps 1.
	/// </summary>
	public class TMultipliers
	{
		private float[] mValues;

		public TMultipliers(string[] _params)
		{
			mValues = new float[(int)eStatType.unknown];
			for(int i = 0; i < mValues.Length; i++)
			{
				mValues[i] = 1f;
			}
			if(_params != null)
			{
				foreach(string param in _params)
				{
					string[] keyValue = param.Split(':');
					eStatType type = keyValue.Length == 2 ? strToStatType(keyValue[0]) : eStatType.unknown;
					if(type != eStatType.unknown)
					{
						mValues[(int)type] = float.Parse(keyValue[1], System.Globalization.CultureInfo.InvariantCulture);
					}
				}
			}
		}

		public float getMultiplier(eStatType _type)
		{
			return _type == eStatType.unknown ? 1f : mValues[(int)_type];
		}
	}

	public class TCreatureSpell
	{
		private string mSku;
		private string mName;
		private string mDescription;
		private string mParams;
		private string mOverrideSpellImage;
		private bool mPassive;
		private int mLevel;

		public TCreatureSpell(string _sku, string _name, string _description, string _params, string _overrideSpellImage, bool _passive, int _level)
		{
			mSku = _sku;
			mName = _name;
			mDescription = _description;
			mParams = _params;
			mOverrideSpellImage = _overrideSpellImage;
			mPassive = _passive;
			mLevel = _level;
		}

		public string Sku { get { return mSku; } }
		public string Name { get { return mName; } }
		public string Description { get { return mDescription; } }
		public string Params { get { return mParams; } }
		public string OverrideSpellImage { get { return mOverrideSpellImage; } }
		public bool Passive { get { return mPassive; } }
		public int Level { get { return mLevel; } set { mLevel = value; } }

		/// <summary>
		/// A spell's level is the number of its skill-ups applied, so it runs from 0 to the count of
		/// skill-ups its definition lists.
		/// </summary>
		public int MaxLevel
		{
			get
			{
				CreatureSpell spell = SpellManager.Instance.getCreatureSpellCloned(mSku);
				return spell != null ? spell.CountSkillUps : 0;
			}
		}

		public bool CanSkillUp { get { return mLevel < MaxLevel; } }

		public void skillUp()
		{
			if(CanSkillUp)
			{
				mLevel++;
			}
		}

		public TCreatureSpell clone()
		{
			return new TCreatureSpell(mSku, mName, mDescription, mParams, mOverrideSpellImage, mPassive, mLevel);
		}
	}

	/// <summary>
	/// One engraved rune: its obtained-rune id and the shape of the hole it fills.
	/// </summary>
	public class TRuneSlot
	{
		private string mRuneSku;
		private string mRuneShapeSku;

		public TRuneSlot(string _runeSku, string _runeShapeSku)
		{
			mRuneSku = _runeSku;
			mRuneShapeSku = _runeShapeSku;
		}

		public string RuneSku { get { return mRuneSku; } }
		public string RuneShapeSku { get { return mRuneShapeSku; } }

		public TRuneSlot clone()
		{
			return new TRuneSlot(mRuneSku, mRuneShapeSku);
		}
	}

	#region static
	private static readonly string[] sElements = { "fire", "water", "earth", "air" };
	private static readonly string[] sClasses = { "attacker", "defender", "support", "saboteur" };
	private static TRankLevelLUT sRankLevelLUT = null;

	public static int getElementIdxFromName(string _element) { return Array.IndexOf(sElements, _element); }
	public static int getClassIdxFromName(string _class) { return Array.IndexOf(sClasses, _class); }
	public static string getElementNameFromInt(int _idx) { return (_idx >= 0 && _idx < sElements.Length) ? sElements[_idx] : string.Empty; }
	public static string getClassNameFromInt(int _idx) { return (_idx >= 0 && _idx < sClasses.Length) ? sClasses[_idx] : string.Empty; }

	public static string getTIDElementName(string _element)
	{
		return "TID_ELEMENT_" + _element.ToUpper();
	}

	public static string getElementName(string _element)
	{
		return TranslationsManager.Instance.get(getTIDElementName(_element));
	}

	public static string getElementNameCreature(string _element)
	{
		return TranslationsManager.Instance.get(getTIDElementName(_element) + "_CREATURE");
	}

	public static string getClassName(string _class)
	{
		return TranslationsManager.Instance.get("TID_CLASS_" + _class.ToUpper());
	}

	public static eStatType strToStatType(string _stat)
	{
		for(eStatType type = eStatType.hp; type < eStatType.unknown; type++)
		{
			if(type.ToString() == _stat)
			{
				return type;
			}
		}
		return eStatType.unknown;
	}
	#endregion

	#region attributes
	private string mSku;
	private string mNameTID;
	private string mElement;
	private string mClass;
	private string mFileName;
	private string mAnimationPath;
	private string mBundleID;
	private string mTrackingName;
	private string mMagicHouseSku;
	private string mEvolutionPattern;
	private string mEvolveStat;
	private string mEvolveTID;
	private List<string> mEvolutionSkus = new List<string>();
	private bool mGetInGatcha;
	private bool mIsPlayable;
	private bool mCanDoFunnyAnimInGame;
	private bool mIsFavorite;
	private float mInitialSpeed;
	private float[] mStats = new float[(int)eStatType.unknown];

	private float mLevel = 1f;
	private int mRank = 1;
	private int mRankBase = 1;
	private float mXP = 0f;
	private eInBattleType mInBattleType = eInBattleType.E_NORMAL;
	private TMultipliers mMultipliers = null;
	private ISpellIngredient.TStatModifier mStatModifier = null;
	private bool mApplyingModifier = false;

	private List<TCreatureSpell> mActiveSpells = new List<TCreatureSpell>();
	private List<TCreatureSpell> mPassiveSpells = new List<TCreatureSpell>();
	private List<TRuneSlot> mRuneHoles = new List<TRuneSlot>();
	#endregion

	private CreatureData()
	{
	}

	/// <summary>
	/// Keys: name (TID), element, class, fileName, animationPath, bundleID, trackingName,
	/// magicHouse, rank, one per stat (hp, attack, …), initialSpeed, getInGatcha, playable,
	/// funnyAnim, evolutions (comma list), evolutionPattern, evolveStat, evolveTID, and per spell
	/// spellN / passiveSpellN (N from 1) with spellNName, spellNDescription, spellNParams,
	/// spellNImage.
	/// </summary>
	public CreatureData(DefinitionNode _def)
	{
		mSku = _def.sku;
		mNameTID = _def.GetAsString("name", mSku);
		mElement = _def.GetAsString("element", string.Empty);
		mClass = _def.GetAsString("class", string.Empty);
		mFileName = _def.GetAsString("fileName", string.Empty);
		mAnimationPath = _def.Has("animationPath") ? _def.Get("animationPath") : null;
		mBundleID = _def.GetAsString("bundleID", string.Empty);
		mTrackingName = _def.GetAsString("trackingName", mSku);
		mMagicHouseSku = _def.GetAsString("magicHouse", string.Empty);
		mEvolutionPattern = _def.GetAsString("evolutionPattern", string.Empty);
		mEvolveStat = _def.GetAsString("evolveStat", string.Empty);
		mEvolveTID = _def.GetAsString("evolveTID", string.Empty);
		foreach(string evolution in _def.GetAsString("evolutions", string.Empty).Split(','))
		{
			if(evolution.Trim() != string.Empty)
			{
				mEvolutionSkus.Add(evolution.Trim());
			}
		}
		mGetInGatcha = _def.GetAsBool("getInGatcha", true);
		mIsPlayable = _def.GetAsBool("playable", true);
		mCanDoFunnyAnimInGame = _def.GetAsBool("funnyAnim", false);
		mInitialSpeed = _def.GetAsFloat("initialSpeed", 0f);
		mRank = mRankBase = _def.GetAsInt("rank", 1);
		for(eStatType type = eStatType.hp; type < eStatType.unknown; type++)
		{
			mStats[(int)type] = _def.GetAsFloat(type.ToString(), 0f);
		}
		__readSpells(_def, "spell", false, mActiveSpells);
		__readSpells(_def, "passiveSpell", true, mPassiveSpells);
	}

	private static void __readSpells(DefinitionNode _def, string _prefix, bool _passive, List<TCreatureSpell> _spells)
	{
		for(int i = 1; _def.Has(_prefix + i); i++)
		{
			string key = _prefix + i;
			_spells.Add(new TCreatureSpell(_def.Get(key), _def.GetAsString(key + "Name", string.Empty), _def.GetAsString(key + "Description", string.Empty),
			                               _def.GetAsString(key + "Params", string.Empty), _def.GetAsString(key + "Image", string.Empty), _passive, 0));
		}
	}

	public CreatureData clone()
	{
		CreatureData cloned = (CreatureData)this.MemberwiseClone();
		cloned.mEvolutionSkus = new List<string>(mEvolutionSkus);
		cloned.mStats = (float[])mStats.Clone();
		cloned.mActiveSpells = new List<TCreatureSpell>();
		cloned.mPassiveSpells = new List<TCreatureSpell>();
		cloned.mRuneHoles = new List<TRuneSlot>();
		foreach(TCreatureSpell spell in mActiveSpells) { cloned.mActiveSpells.Add(spell.clone()); }
		foreach(TCreatureSpell spell in mPassiveSpells) { cloned.mPassiveSpells.Add(spell.clone()); }
		foreach(TRuneSlot slot in mRuneHoles) { cloned.mRuneHoles.Add(slot.clone()); }
		cloned.mStatModifier = null;
		return cloned;
	}

	#region identity
	public string Sku { get { return mSku; } }
	public string NameTID { get { return mNameTID; } }
	public string Name { get { return TranslationsManager.Instance.get(mNameTID); } }
	public string Element { get { return mElement; } }
	public string Class { get { return mClass; } }
	public string FileName { get { return mFileName; } }
	public string AnimationPath { get { return mAnimationPath; } }
	public string BundleID { get { return mBundleID; } }
	public string TrackingName { get { return mTrackingName; } }
	public string MagicHouseSku { get { return mMagicHouseSku; } }
	public Texture PortraitTexture { get { return Resources.Load("Scene/Creatures/" + mFileName + "/UI/portrait_" + mElement + "_") as Texture; } }
	public bool GetInGatcha { get { return mGetInGatcha; } }
	public bool IsPlayable { get { return mIsPlayable; } }
	public bool CanDoFunnyAnimInGame { get { return mCanDoFunnyAnimInGame; } }
	public bool IsFavorite { get { return mIsFavorite; } set { mIsFavorite = value; } }
	public float InitialSpeed { get { return mInitialSpeed; } }
	public eInBattleType InBattleType { get { return mInBattleType; } set { mInBattleType = value; } }
	#endregion

	#region evolution
	public List<string> EvolutionSkus { get { return mEvolutionSkus; } }
	public string FirstEvolutionSku { get { return mEvolutionSkus.Count > 0 ? mEvolutionSkus[0] : string.Empty; } }
	public string EvolutionPattern { get { return mEvolutionPattern; } }
	public string EvolveStat { get { return mEvolveStat; } }
	public string EvolveTID { get { return mEvolveTID; } }

	/// <summary>
	/// Rolls which of the evolutions this creature becomes; empty when it has none.
	/// </summary>
	public string DiceForEvolutionSku
	{
		get { return mEvolutionSkus.Count > 0 ? mEvolutionSkus[UnityEngine.Random.Range(0, mEvolutionSkus.Count)] : string.Empty; }
	}

	/// <summary>
	/// An evolution exists and every item of its pattern is owned in the amount asked.
	/// </summary>
	public bool CanEvolve
	{
		get
		{
			if(FirstEvolutionSku == string.Empty || !EvolveItemsManager.Instance.existsPattern(mEvolutionPattern))
			{
				return false;
			}
			EvolveItemsManager.TEvolveItemPattern pattern = EvolveItemsManager.Instance.getPattern(mEvolutionPattern);
			for(int i = 0; i < pattern.Count; i++)
			{
				EvolveItemsManager.TEvolveItemPattern.TEvolveItemPatternItem item = pattern.getItemAt(i);
				if(item != null && EvolveItemsManager.Instance.countObtainedItem(item.Sku) < item.Amount)
				{
					return false;
				}
			}
			return true;
		}
	}
	#endregion

	#region level, rank and xp
	public float Level { get { return mLevel; } set { mLevel = value; } }
	public int Rank { get { return mRank; } set { mRank = value; } }
	public int RankBase { set { mRankBase = value; } }
	public float XP { get { return mXP; } set { mXP = value; } }

	private RankManager.TRank __Rank { get { return RankManager.Instance.getRank(mRank); } }

	public bool IsMaxLevel { get { return __Rank == null || (int)mLevel >= __Rank.MaxLevelByRank; } }
	public bool IsMaxRank { get { return RankManager.Instance.getRank(mRank + 1) == null; } }
	public bool CanLevelUp { get { return !IsMaxLevel; } }

	/// <summary>
	/// XP is counted from level 1 of the current rank; the XP table holds, per rank, the XP at
	/// which each level ends. 0 at max level.
	/// </summary>
	public float MaxXP { get { return IsMaxLevel ? 0f : __Rank.getMaxXPForLevel((int)mLevel); } }
	public float MaxXPForRank { get { return __Rank != null ? __Rank.getMaxXPForLevel(__Rank.MaxLevelByRank - 1) : 0f; } }
	private float __LevelStartXP { get { return (__Rank != null && mLevel > 1f) ? __Rank.getMaxXPForLevel((int)mLevel - 1) : 0f; } }
	public float XPRelative { get { return mXP - __LevelStartXP; } }
	public float MaxXPRelative { get { return MaxXP - __LevelStartXP; } }

	/// <summary>
	/// Adds XP and levels up while it reaches the level's end, calling _onLevelUp at each level;
	/// XP stops at the rank's last level.
	/// </summary>
	public void incXP(float _amount, Action _onLevelUp = null)
	{
		if(IsMaxLevel)
		{
			return;
		}
		mXP += _amount;
		while(!IsMaxLevel && mXP >= MaxXP)
		{
			mLevel = (int)mLevel + 1;
			if(_onLevelUp != null)
			{
				_onLevelUp();
			}
		}
		if(IsMaxLevel)
		{
			mXP = Mathf.Min(mXP, MaxXPForRank);
		}
	}

	/// <summary>
	/// A new rank starts again at level 1 with no XP.
	/// </summary>
	public void rankUp()
	{
		if(!IsMaxRank)
		{
			mRank++;
			mLevel = 1f;
			mXP = 0f;
		}
	}
	#endregion

	#region stats
	/// <summary>
	/// Base stat × multipliers × rank growth × level growth. hp, attack and defense grow by each
	/// passed rank's rankUpValue and by the rank-level table (rankUpMultiplier reached at max
	/// level); criticalChance uses the critical-chance variants; the other stats do not grow. A
	/// stat modifier from the spell being cast adds its amount on top.
	/// </summary>
	public float getStat(eStatType _type)
	{
		if(_type == eStatType.unknown)
		{
			return 0f;
		}
		float value = mStats[(int)_type] * (mMultipliers != null ? mMultipliers.getMultiplier(_type) : 1f);
		bool grows = _type == eStatType.hp || _type == eStatType.attack || _type == eStatType.defense;
		bool criticalChance = _type == eStatType.criticalChance;
		if(grows || criticalChance)
		{
			for(int rank = 1; rank < mRank; rank++)
			{
				RankManager.TRank rankData = RankManager.Instance.getRank(rank);
				if(rankData != null)
				{
					value *= criticalChance ? rankData.RankUpValueCriticalChance : rankData.RankUpValue;
				}
			}
			if(sRankLevelLUT == null)
			{
				sRankLevelLUT = new TRankLevelLUT();
			}
			float levelGrowth = sRankLevelLUT.getValue((int)mLevel, mRank, criticalChance);
			value *= levelGrowth > 0f ? levelGrowth : 1f;
		}
		if(mStatModifier != null && !mApplyingModifier && mStatModifier.StatIncremented == _type)
		{
			value += __getModifierAmount();
		}
		return value;
	}

	/// <summary>
	/// With a base stat the amount is a percentage of that stat of the launcher (Mine) or of the
	/// tapped target; without one it is a percentage of this stat.
	/// </summary>
	private float __getModifierAmount()
	{
		mApplyingModifier = true;
		float amount;
		if(mStatModifier.UseBase)
		{
			Creature from = mStatModifier.Mine ? mStatModifier.Launcher : mStatModifier.TargetedTarget;
			amount = from != null ? from.getStat(mStatModifier.BaseStat) * mStatModifier.Amount * 0.01f : 0f;
		}
		else
		{
			amount = getStat(mStatModifier.StatIncremented) * mStatModifier.Amount * 0.01f;
		}
		mApplyingModifier = false;
		return amount;
	}

	public void setStatModifier(ISpellIngredient.TStatModifier _statModifier)
	{
		mStatModifier = _statModifier;
	}

	public void removeStatModifier()
	{
		mStatModifier = null;
	}

	public void setMultipliers(TMultipliers _multipliers)
	{
		mMultipliers = _multipliers;
	}

	/// <summary>
	/// Sum for one stat key ("attack" flat, "attack%" percent) of the engraved runes' main and
	/// secondary stats and of the rune-set bonuses.
	/// </summary>
	public float getStatIncrement(string _stat)
	{
		float increment = 0f;
		foreach(TRuneSlot slot in mRuneHoles)
		{
			RuneManager.TRune rune = RuneManager.Instance.getRune(slot.RuneSku);
			if(rune != null)
			{
				increment += rune.getMainStatValue(_stat) + rune.getSecStatValue(_stat);
			}
		}
		foreach(string typeSku in __getBonusTypes())
		{
			RuneManager.TRuneType type = RuneManager.Instance.getType(typeSku);
			if(type != null && type.ComboBonus == _stat)
			{
				increment += type.ComboBonusValue;
			}
		}
		return increment;
	}
	#endregion

	#region spells
	public int CountActiveSpells { get { return mActiveSpells.Count; } }
	public int CountPassiveSpells { get { return mPassiveSpells.Count; } }
	public int CountSpells { get { return mActiveSpells.Count + mPassiveSpells.Count; } }

	public TCreatureSpell getActiveSpellAt(int _idx) { return (_idx >= 0 && _idx < mActiveSpells.Count) ? mActiveSpells[_idx] : null; }
	public TCreatureSpell getPassiveSpellAt(int _idx) { return (_idx >= 0 && _idx < mPassiveSpells.Count) ? mPassiveSpells[_idx] : null; }

	/// <summary>
	/// Active spells first, then passive ones.
	/// </summary>
	public TCreatureSpell getSpellAt(int _idx)
	{
		return _idx < mActiveSpells.Count ? getActiveSpellAt(_idx) : getPassiveSpellAt(_idx - mActiveSpells.Count);
	}

	public bool CanSkillUp
	{
		get
		{
			for(int i = 0; i < CountSpells; i++)
			{
				if(getSpellAt(i).CanSkillUp)
				{
					return true;
				}
			}
			return false;
		}
	}

	public void setSpellsToMax()
	{
		for(int i = 0; i < CountSpells; i++)
		{
			getSpellAt(i).Level = getSpellAt(i).MaxLevel;
		}
	}

	public void setSpellsToMin()
	{
		for(int i = 0; i < CountSpells; i++)
		{
			getSpellAt(i).Level = 0;
		}
	}
	#endregion

	#region runes
	public List<TRuneSlot> RuneHoles { get { return mRuneHoles; } set { mRuneHoles = value; } }
	public int CountRuneSlots { get { return mRuneHoles.Count; } }
	public TRuneSlot getRuneSlotAt(int _idx) { return (_idx >= 0 && _idx < mRuneHoles.Count) ? mRuneHoles[_idx] : null; }

	public int CountEquippedRunes
	{
		get { return mRuneHoles.FindAll(slot => !string.IsNullOrEmpty(slot.RuneSku)).Count; }
	}

	/// <summary>
	/// Engraves an obtained rune; the slot takes the rune's shape (empty when the rune is not known
	/// to RuneManager yet).
	/// </summary>
	public void addRuneSku(string _runeSku)
	{
		RuneManager.TRune rune = RuneManager.Instance.getRune(_runeSku);
		mRuneHoles.Add(new TRuneSlot(_runeSku, rune != null ? rune.ShapeSku : string.Empty));
	}

	public void removeRuneSku(string _runeSku)
	{
		mRuneHoles.RemoveAll(slot => slot.RuneSku == _runeSku);
	}

	public bool hasRune(string _runeSku)
	{
		return mRuneHoles.Exists(slot => slot.RuneSku == _runeSku);
	}

	public List<string> getRunes()
	{
		return mRuneHoles.ConvertAll(slot => slot.RuneSku);
	}

	public int countRunesByShape(string _shapeSku)
	{
		return mRuneHoles.FindAll(slot => slot.RuneShapeSku == _shapeSku).Count;
	}

	public int countRunesByType(string _typeSku)
	{
		int count = 0;
		foreach(TRuneSlot slot in mRuneHoles)
		{
			RuneManager.TRune rune = RuneManager.Instance.getRune(slot.RuneSku);
			if(rune != null && rune.TypeSku == _typeSku)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The _position-th engraved rune of that shape, in engraving order, or empty.
	/// </summary>
	public string getRuneByShapeAndPosition(string _shapeSku, int _position)
	{
		List<TRuneSlot> slots = mRuneHoles.FindAll(slot => slot.RuneShapeSku == _shapeSku);
		return (_position >= 0 && _position < slots.Count) ? slots[_position].RuneSku : string.Empty;
	}

	/// <summary>
	/// Each pair of engraved runes of one type gives that type's combo bonus once, in the order the
	/// pairs complete.
	/// </summary>
	private List<string> __getBonusTypes()
	{
		List<string> bonuses = new List<string>();
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach(TRuneSlot slot in mRuneHoles)
		{
			RuneManager.TRune rune = RuneManager.Instance.getRune(slot.RuneSku);
			if(rune != null)
			{
				int count = counts.ContainsKey(rune.TypeSku) ? counts[rune.TypeSku] + 1 : 1;
				counts[rune.TypeSku] = count;
				if(count % 2 == 0)
				{
					bonuses.Add(rune.TypeSku);
				}
			}
		}
		return bonuses;
	}

	public string FirstBonusSku { get { List<string> bonuses = __getBonusTypes(); return bonuses.Count > 0 ? bonuses[0] : string.Empty; } }
	public string SecondBonusSku { get { List<string> bonuses = __getBonusTypes(); return bonuses.Count > 1 ? bonuses[1] : string.Empty; } }

	public void getBonus(ref float _bonus1, ref string _stat1, ref float _bonus2, ref string _stat2)
	{
		RuneManager.TRuneType type1 = RuneManager.Instance.getType(FirstBonusSku);
		RuneManager.TRuneType type2 = RuneManager.Instance.getType(SecondBonusSku);
		if(type1 != null)
		{
			_bonus1 = type1.ComboBonusValue;
			_stat1 = type1.ComboBonus;
		}
		if(type2 != null)
		{
			_bonus2 = type2.ComboBonusValue;
			_stat2 = type2.ComboBonus;
		}
	}
	#endregion
}
