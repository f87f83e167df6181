/*
 * Abstract base for missions and achievements. It holds the shared progress counters, status and
 * catalog data, plus a set of category enums with paired converters between short strings and enum
 * values. Subclasses fill the protected fields in their constructors. Each time progress is
 * needed, they recompute mCurrent and mCompleted in checkGranted from a JSON progress node, and
 * when a mission becomes grantable with tracking on they call track. The converters map any
 * unrecognised string to a wildcard or "none" member, and map those members back to "*" or an
 * empty string.
 */
using UnityEngine;
using SimpleJSON;

public abstract class IMission
{
	//-----------------------------------------------
	// Private / Protected
	//-----------------------------------------------
	public enum eType
	{
		/// <summary>
		/// Later members take the next integers in declaration order, so inserting or reordering
		/// members changes the numeric value of every member after the change.
		/// </summary>
		E_MISSION_SUMMON_CREATURE = 0,
		E_MISSION_CAPTURE_CREATURE,
		E_MISSION_EVOLVE_CREATURE,
		E_MISSION_RANK_UP_CREATURE,
		E_MISSION_WIN,
		E_MISSION_FIGHT,
		E_MISSION_USE_ITEM_INSTANT_TICKETS,
		E_MISSION_USE_ITEM_POTIONS,
		E_MISSION_USE_ITEM_LOTTERY,
		E_MISSION_USE_GATCHA,
		E_MISSION_REACH_LEVEL_AVATAR,
		E_MISSION_REACH_LEVEL_RUNE,
		E_MISSION_UPGRADE_RUNE,
		E_MISSION_UPGRADE_SPELL,
		E_MISSION_UPGRADE_ALL_SPELLS,
		E_MISSION_REACH_DUNGEON,
		E_MISSION_COMPLETE_REGION,
		E_MISSION_GET_RUNE,
		E_MISSION_COMPLETE_RUNE_SET,
		E_MISSION_COMPLETE_ALL_DAILY,
	}

	public enum eMissionType
	{
		E_ACHIEVEMENT,
		E_MISSION,
	}

	public enum eStatus
	{
		E_IN_PROGRESS,
		E_CAN_BE_GRANTED,
		E_COMPLETED,
	}

	public enum eClass
	{
		E_ANY,
		E_ATTACKER,
		E_DEFENDER,
		E_SUPPORT,
		E_SABOTEUR,
	}
	
	public enum ePlayType
	{
		E_PVE,
		E_PVP,
		E_NONE,
	}
	
	public enum eDungeonType
	{
		E_ANY,
		E_NORMAL,
		E_SPECIAL,
	}
	
	public enum eElement
	{
		E_ANY,
		E_FIRE,
		E_WATER,
		E_EARTH,
		E_AIR,
	}
	
	public enum eItem
	{
		E_POTION,
		E_LOTTERY,
		E_INSTANT_TICKETS,
		E_NONE,
	}
	
	public enum ePotion
	{
		E_ANY,
		E_BIG,
		E_MEDIUM,
		E_SMALL,
	}
	
	public enum eLotteryType
	{
		E_ANY,
		E_FREE,
		E_PAID,
	}
	
	public enum eGatchaType
	{
		E_ANY,
		E_CHEST,
		E_STONE,
	}
	
	public enum eReachLevelOf
	{
		E_AVATAR,
		E_RUNE,
		E_NONE,
	}
	
	public enum eUpgradeType
	{
		E_RUNE,
		E_SPELL,
		E_ALL_SPELLS,
		E_NONE,
	}
	
	public enum eReachDungeonType
	{
		E_NORMAL,
		E_SPECIAL,
		E_NONE,
	}
	
	public enum eDifficulty
	{
		E_EASY,
		E_MEDIUM,
		E_HARD,
		E_NONE,
	}
	
	public enum eGet
	{
		E_RUNE,
		E_NONE,
	}
	
	public enum eShortcut
	{
		E_NONE,
		E_MAP,
		E_MAP_SD,
        E_LOTTERY
	}
	
	protected string mRewards;
	protected string mSku;
	/// <summary>
	/// Despite its name this holds the full three-state status, not a completion flag; subclasses
	/// only ever raise it to E_CAN_BE_GRANTED, and reset lowers it to E_IN_PROGRESS.
	/// </summary>
	protected eStatus mCompleted;
	protected string mGroup;
	protected int mOrder;
	/// <summary>
	/// Progress count recomputed by each subclass's checkGranted; because subclasses grant on
	/// mCurrent &gt;= mTotal, it can exceed mTotal.
	/// </summary>
	protected int mCurrent;
	/// <summary>
	/// Target count set by the subclass constructor; it stays 0 if the constructor cannot work it
	/// out.
	/// </summary>
	protected int mTotal;
	protected eMissionType mMissionType;
	protected eShortcut mShortcut;
	protected bool mIsTutorial;
	
	//-----------------------------------------------
	// Public
	//-----------------------------------------------
	public abstract eType Type { get; }
	public string Current { get { return mCurrent.ToString(); } }
	public string Total { get { return mTotal.ToString(); } }
	public int TotalAsInt { get { return mTotal; } }
	/// <summary>
	/// The ratio is not clamped. For example, 3 of 4 gives 0.75 and 5 of 4 gives 1.25. With mTotal
	/// at 0, float division gives NaN for 0/0 and infinity otherwise, not an exception.
	/// </summary>
	public float Progress { get { return (float)mCurrent / (float)mTotal; } }
	public string Rewards { get { return mRewards; } }
	public string Sku { get { return mSku; } }
	public string Group { get { return mGroup; } }
	public int Order { get { return mOrder; } }
	public eMissionType MissionType { get { return mMissionType; } }
	public eShortcut Shortcut { get { return mShortcut; } }
	public bool IsTutorial { get { return mIsTutorial; } }
	
	/// <summary>
	/// Any assignment to this property also raises mCurrent to mTotal, even when the assigned value
	/// is E_IN_PROGRESS, so progress reads as full afterwards.
	/// </summary>
	public eStatus Completed
	{
		get { return mCompleted; }
		set
		{
			mCompleted = value;
			mCurrent = mTotal;
		}
	}
	
	public abstract string Text { get; }
	
	//-----------------------------------------------
	// Methods
	//-----------------------------------------------
	protected IMission()
	{ }

	/// <summary>
	/// E_ANY, and any value not listed, falls through to "*". CategoryElementStrToEnum turns "*"
	/// back into E_ANY, so every member survives a round trip.
	/// </summary>
	public static string CategoryElementEnumToStr(eElement _element)
	{
		switch (_element)
		{
			case eElement.E_FIRE :
				return "fire";
			
			case eElement.E_WATER :
				return "water";
				
			case eElement.E_EARTH :
				return "earth";
			
			case eElement.E_AIR :
				return "air";
		}
		return "*";
	}
	
	/// <summary>
	/// Comparisons are exact and case-sensitive, so "Fire", an empty string or null all give E_ANY.
	/// </summary>
	public static eElement CategoryElementStrToEnum(string _element)
	{
		if (_element == "fire")
		{
			return eElement.E_FIRE;
		}
		else if (_element == "water")
		{
			return eElement.E_WATER;
		}
		else if (_element == "earth")
		{
			return eElement.E_EARTH;
		}
		else if (_element == "air")
		{
			return eElement.E_AIR;
		}
		return eElement.E_ANY;
	}
	
	/// <summary>
	/// Same wildcard rule as the element converters: E_ANY becomes "*", and "*" or any unknown word
	/// comes back as E_ANY.
	/// </summary>
	public static string CategoryClassEnumToStr(eClass _class)
	{
		switch (_class)
		{
			case eClass.E_ATTACKER :
				return "attacker";
			
			case eClass.E_DEFENDER :
				return "defender";
				
			case eClass.E_SUPPORT :
				return "support";
			
			case eClass.E_SABOTEUR :
				return "saboteur";
		}
		return "*";
	}
	
	public static eClass CategoryClassStrToEnum(string _class)
	{
		if (_class == "attacker")
		{
			return eClass.E_ATTACKER;
		}
		else if (_class == "defender")
		{
			return eClass.E_DEFENDER;
		}
		else if (_class == "support")
		{
			return eClass.E_SUPPORT;
		}
		else if (_class == "saboteur")
		{
			return eClass.E_SABOTEUR;
		}
		return eClass.E_ANY;
	}
	
	/// <summary>
	/// E_PVP is written as "arena", not "pvp". E_NONE becomes an empty string, which the reverse
	/// converter maps back to E_NONE.
	/// </summary>
	public static string CategoryPlayTypeEnumToStr(ePlayType _playType)
	{
		switch (_playType)
		{
			case ePlayType.E_PVE :
				return "pve";
			
			case ePlayType.E_PVP :
				return "arena";
		}
		return string.Empty;
	}
	
	public static ePlayType CategoryPlayTypeStrToEnum(string _playType)
	{
		if (_playType == "pve")
		{
			return ePlayType.E_PVE;
		}
		else if (_playType == "arena")
		{
			return ePlayType.E_PVP;
		}
		return ePlayType.E_NONE;
	}
	
	/// <summary>
	/// Shares the words "dungeon" and "specialDungeon" with CategoryReachDungeonTypeEnumToStr but
	/// falls back to the "*" wildcard rather than an empty string.
	/// </summary>
	public static string CategoryDungeonTypeEnumToStr(eDungeonType _dungeonType)
	{
		switch (_dungeonType)
		{
			case eDungeonType.E_NORMAL :
				return "dungeon";
			
			case eDungeonType.E_SPECIAL :
				return "specialDungeon";
		}
		return "*";
	}
	
	public static eDungeonType CategoryDungeonTypeStrToEnum(string _dungeonType)
	{
		if (_dungeonType == "dungeon")
		{
			return eDungeonType.E_NORMAL;
		}
		else if (_dungeonType == "specialDungeon")
		{
			return eDungeonType.E_SPECIAL;
		}
		return eDungeonType.E_ANY;
	}
	
	/// <summary>
	/// E_NONE has no string form and gives an empty string; CategoryItemStrToEnum maps that back to
	/// E_NONE.
	/// </summary>
	public static string CategoryItemEnumToStr(eItem _item)
	{
		switch (_item)
		{
			case eItem.E_INSTANT_TICKETS :
				return "instantTicket";
			
			case eItem.E_LOTTERY :
				return "lottery";
				
			case eItem.E_POTION :
				return "potion";
		}
		return string.Empty;
	}
	
	public static eItem CategoryItemStrToEnum(string _item)
	{
		if (_item == "instantTicket")
		{
			return eItem.E_INSTANT_TICKETS;
		}
		else if (_item == "lottery")
		{
			return eItem.E_LOTTERY;
		}
		else if (_item == "potion")
		{
			return eItem.E_POTION;
		}
		return eItem.E_NONE;
	}
	
	/// <summary>
	/// "medium" is also the difficulty word, so which enum it becomes depends only on which
	/// converter the caller picks.
	/// </summary>
	public static string CategoryPotionEnumToStr(ePotion _item)
	{
		switch (_item)
		{
			case ePotion.E_BIG :
				return "big";
			
			case ePotion.E_MEDIUM :
				return "medium";
				
			case ePotion.E_SMALL :
				return "small";
		}
		return "*";
	}
	
	public static ePotion CategoryPotionStrToEnum(string _item)
	{
		if (_item == "big")
		{
			return ePotion.E_BIG;
		}
		else if (_item == "medium")
		{
			return ePotion.E_MEDIUM;
		}
		else if (_item == "small")
		{
			return ePotion.E_SMALL;
		}
		return ePotion.E_ANY;
	}
	
	public static string CategoryLotteryEnumToStr(eLotteryType _item)
	{
		switch (_item)
		{
			case eLotteryType.E_FREE :
				return "free";
			
			case eLotteryType.E_PAID :
				return "paid";
		}
		return "*";
	}
	
	public static eLotteryType CategoryLotteryStrToEnum(string _item)
	{
		if (_item == "free")
		{
			return eLotteryType.E_FREE;
		}
		else if (_item == "paid")
		{
			return eLotteryType.E_PAID;
		}
		return eLotteryType.E_ANY;
	}
	
	public static string CategoryGatchaEnumToStr(eGatchaType _type)
	{
		switch (_type)
		{
			case eGatchaType.E_CHEST :
				return "chest";
			
			case eGatchaType.E_STONE :
				return "stone";
		}
		return "*";
	}
	
	public static eGatchaType CategoryGatchaStrToEnum(string _type)
	{
		if (_type == "chest")
		{
			return eGatchaType.E_CHEST;
		}
		else if (_type == "stone")
		{
			return eGatchaType.E_STONE;
		}
		return eGatchaType.E_ANY;
	}
	
	/// <summary>
	/// "rune" here is the same word used by CategoryUpgradeEnumToStr and CategoryGetEnumToStr; the
	/// converter chosen decides its meaning.
	/// </summary>
	public static string CategoryLevelOfEnumToStr(eReachLevelOf _levelOf)
	{
		switch (_levelOf)
		{
			case eReachLevelOf.E_AVATAR :
				return "avatar";
			
			case eReachLevelOf.E_RUNE :
				return "rune";
		}
		return string.Empty;
	}
	
	public static eReachLevelOf CategoryLevelOfStrToEnum(string _levelOf)
	{
		if (_levelOf == "avatar")
		{
			return eReachLevelOf.E_AVATAR;
		}
		else if (_levelOf == "rune")
		{
			return eReachLevelOf.E_RUNE;
		}
		return eReachLevelOf.E_NONE;
	}
	
	public static string CategoryUpgradeEnumToStr(eUpgradeType _upgrade)
	{
		switch (_upgrade)
		{
			case eUpgradeType.E_RUNE :
				return "rune";
			
			case eUpgradeType.E_SPELL :
				return "spell";
				
			case eUpgradeType.E_ALL_SPELLS :
				return "allSpells";
		}
		return string.Empty;
	}
	
	public static eUpgradeType CategoryUpgradeStrToEnum(string _upgrade)
	{
		if (_upgrade == "rune")
		{
			return eUpgradeType.E_RUNE;
		}
		else if (_upgrade == "spell")
		{
			return eUpgradeType.E_SPELL;
		}
		else if (_upgrade == "allSpells")
		{
			return eUpgradeType.E_ALL_SPELLS;
		}
		return eUpgradeType.E_NONE;
	}
	
	/// <summary>
	/// Unlike CategoryDungeonTypeStrToEnum, an unknown or "*" string here gives E_NONE rather than
	/// a wildcard.
	/// </summary>
	public static string CategoryReachDungeonTypeEnumToStr(eReachDungeonType _dungeonType)
	{
		switch (_dungeonType)
		{
			case eReachDungeonType.E_NORMAL :
				return "dungeon";
			
			case eReachDungeonType.E_SPECIAL :
				return "specialDungeon";
		}
		return string.Empty;
	}
	
	public static eReachDungeonType CategoryReachDungeonTypeStrToEnum(string _dungeonType)
	{
		if (_dungeonType == "dungeon")
		{
			return eReachDungeonType.E_NORMAL;
		}
		else if (_dungeonType == "specialDungeon")
		{
			return eReachDungeonType.E_SPECIAL;
		}
		return eReachDungeonType.E_NONE;
	}
	
	/// <summary>
	/// E_MEDIUM is written "medium", while MissionCompleteRegion shows that same difficulty with
	/// the "TID_NORMAL" text key.
	/// </summary>
	public static string CategoryDifficultyEnumToStr(eDifficulty _difficulty)
	{
		switch (_difficulty)
		{
			case eDifficulty.E_EASY :
				return "easy";
			
			case eDifficulty.E_MEDIUM :
				return "medium";
				
			case eDifficulty.E_HARD :
				return "hard";
		}
		return string.Empty;
	}
	
	public static eDifficulty CategoryDifficultyStrToEnum(string _difficulty)
	{
		if (_difficulty == "easy")
		{
			return eDifficulty.E_EASY;
		}
		else if (_difficulty == "medium")
		{
			return eDifficulty.E_MEDIUM;
		}
		else if (_difficulty == "hard")
		{
			return eDifficulty.E_HARD;
		}
		return eDifficulty.E_NONE;
	}
	
	public static string CategoryGetEnumToStr(eGet _get)
	{
		switch (_get)
		{
			case eGet.E_RUNE :
				return "rune";
		}
		return string.Empty;
	}
	
	public static eGet CategoryGetStrToEnum(string _get)
	{
		if (_get == "rune")
		{
			return eGet.E_RUNE;
		}
		return eGet.E_NONE;
	}

	/// <summary>
	/// Each member except E_NONE has its own word, and E_NONE gives an empty string. E_LOTTERY
	/// shares the word "lottery" with eItem.E_LOTTERY.
	/// </summary>
	public static string CategoryShortcutEnumToStr(eShortcut _shortcut)
	{
		switch (_shortcut)
		{
			case eShortcut.E_MAP :
				return "map";
				
			case eShortcut.E_MAP_SD :
				return "mapSD";
				
            case eShortcut.E_LOTTERY :
                return "lottery";
		}
		return string.Empty;
	}
	
	public static eShortcut CategoryShortcutStrToEnum(string _shortcut)
	{
		if (_shortcut == "map")
		{
			return eShortcut.E_MAP;
		}
		else if (_shortcut == "mapSD")
		{
			return eShortcut.E_MAP_SD;
		}
        else if (_shortcut == "lottery")
        {
            return eShortcut.E_LOTTERY;
        }
		return eShortcut.E_NONE;
	}

	//called whenever the progress of the mission is required (either on game start, or every time progress change
	public abstract void checkGranted(JSONNode _progress, bool _track);

	//called whenever the player complete a mission and get his reward
	public void reset()
	{
		// Writes the fields directly rather than through the Completed setter, which would
		// otherwise raise mCurrent back to mTotal.
		mCurrent = 0;
		mCompleted = eStatus.E_IN_PROGRESS;
	}

	/// <summary>
	/// Sends one tracking event chosen by status: E_CAN_BE_GRANTED reports Completed, E_COMPLETED
	/// reports Reward, and E_IN_PROGRESS returns before anything is sent.
	/// </summary>
	public void track()
	{
		// This default is overwritten or never used, because every status reaching the send either
		// sets action or returns.
		TrackingStatesManager.eMissionAction action = TrackingStatesManager.eMissionAction.Completed;
		if (mCompleted == eStatus.E_CAN_BE_GRANTED)
		{
			action = TrackingStatesManager.eMissionAction.Completed;
		}
		else if (mCompleted == eStatus.E_COMPLETED)
		{
			action = TrackingStatesManager.eMissionAction.Reward;
		}
		else
		{
			return;
		}
		// Achievements and missions go to separate tracking calls with the same sku, group and
		// order arguments.
		if (mMissionType == eMissionType.E_ACHIEVEMENT)
		{
			TrackingStatesManager.TrackAchievement(action, mSku, mGroup, mOrder);
		}
		else
		{
			TrackingStatesManager.TrackMission(action, mSku, mGroup, mOrder);
		}
	}
}
