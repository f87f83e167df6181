/*
 * Lazily created singleton that mirrors player settings and counters between its fields and Unity
 * PlayerPrefs. The constructor calls setDefaults, which resets some fields and loads stored values
 * only on its first run. Most setters write their key and call PlayerPrefs.Save at once.
 * SpeedSelected writes without saving. AutoButtonEnabled, ShowOOS, ChatGreetingsMsgShown and
 * HasSuccessfullPurchases change only memory. The two volumes are held by GameAudioManager, not
 * here. loadID and saveID keep one integer per IDManager key type.
 */
using System;
using UnityEngine;

public class PersistenceManager
{
	/// <summary>
	/// These strings are the stored PlayerPrefs names. Changing one leaves values saved under the
	/// old name unread, so existing players fall back to defaults.
	/// </summary>
	private static readonly string KEY_PLAYER_PROFILE_STATS_EXPANDED = "playerProfileStatsExpended";

	private static readonly string KEY_PLAYER_FX_VOLUME = "fxVolume";

	private static readonly string KEY_PLAYER_MUSIC_VOLUME = "musicVolume";

	private static readonly string KEY_PLAYER_PROFILE_LANGUAGE = "language";

	/// <summary>
	/// Prefix only. loadID and saveID append the eKeyType member name, because string plus enum
	/// uses the enum's ToString.
	/// </summary>
	private static readonly string KEY_PLAYER_PROFILE_ID = "id_";

	private static readonly string KEY_ACCEPTED_LEGAL = "legal";

	private static readonly string KEY_LAST_PLAYED_MAP = "lastPlayedMap";

	/// <summary>
	/// Six keys hold LastTimeDailySurvey one component each. A stored year of 0 means no time was
	/// ever saved.
	/// </summary>
	private static readonly string KEY_SURVEY_DAILY_YEAR = "surveyDailyYear_v2";

	private static readonly string KEY_SURVEY_DAILY_MONTH = "surveyDailyMonth_v2";

	private static readonly string KEY_SURVEY_DAILY_DAY = "surveyDailyDay_v2";

	private static readonly string KEY_SURVEY_DAILY_HOUR = "surveyDailyHour_v2";

	private static readonly string KEY_SURVEY_DAILY_MINUTE = "surveyDailyMinute_v2";

	private static readonly string KEY_SURVEY_DAILY_SECOND = "surveyDailySecond_v2";

	private static readonly string KEY_SURVEY_DAILY_BATTLES = "surveyDailyBattles";

	private static readonly string KEY_SURVEY_HARD = "surveyHard";

	private static readonly string KEY_SHOW_GLOW_GOD_ALTAR_LEVEL_UP = "showGlowGodAltar_LevelUp";

	private static readonly string KEY_SHOW_GLOW_GOD_ALTAR_RANK_UP = "showGlowGodAltar_RankUp";

	private static readonly string KEY_SHOW_GLOW_GOD_ALTAR_SKILL_UP = "showGlowGodAltar_SkillUp";

	private static readonly string KEY_SHOW_GLOW_GOD_ALTAR_EVOLVE = "showGlowGodAltar_Evolve";

	private static readonly string KEY_ALLOW_NOTIFICATIONS = "allowNotifications";

	private static readonly string KEY_NEW_CREATURES = "newCreatures";

	private static readonly string KEY_FIRST_LOAD = "firstLoad";

	private static readonly string KEY_HAS_SUCCESSFULL_PURCHASES = "HasSuccessfullPurchases";

	private static readonly string KEY_SC_EARNED = "SCEarned";

	private static readonly string KEY_HC_EARNED = "HCEarned";

	private static readonly string KEY_BATTLE_SPEED = "BattleSpeed";

	private static readonly string KEY_SAVED_TEAM_1 = "SavedTeam1";

	private static readonly string KEY_SAVED_TEAM_2 = "SavedTeam2";

	private static readonly string KEY_SAVED_TEAM_3 = "SavedTeam3";

	private static readonly string KEY_LAST_TEAM_USED = "LastTeamUsed";

	private static readonly string KEY_MISSIONS_SHOWN = "MissionsShown";

	private static readonly string KEY_LOADING_FUNNEL_FRESH_INSTALL = "LoadingFunnelFreshInstall";

	private static readonly string KEY_CAN_OPEN_OB_SURVEY = "CanOpenOBSurvey";

	private static readonly string KEY_OB_SURVEY_DISABLED = "OBSurveyDisabled";

	private bool mAutoButtonEnabled;

	/// <summary>
	/// Stays 1 unless a battle speed key is found on disk.
	/// </summary>
	private int mSpeedSelected = 1;

	private bool mShowOOS = true;

	private string mLanguage = string.Empty;

	private bool mChatGreetingsMsgShown;

	private string mLastMapPlayed = string.Empty;

	private DateTime mLastTimeDailySurvey;

	private int mSurveyDailyBattles;

	private bool mHardSurvey;

	private bool mAcceptedLegal;

	private bool mShowGlowGodAltar_LevelUp = true;

	private bool mShowGlowGodAltar_RankUp = true;

	private bool mShowGlowGodAltar_SkillUp = true;

	private bool mShowGlowGodAltar_Evolve = true;

	private bool mNotifications = true;

	private bool mNewCreatures = true;

	/// <summary>
	/// Makes setDefaults reset and load only on its first call.
	/// </summary>
	private bool mLoadOnce = true;

	private bool mFirstLoad = true;

	private static PersistenceManager sInstance;

	private bool mHasSuccessfullPurchases;

	private int mSCEarned;

	private int mHCEarned;

	private string mSavedTeam1 = string.Empty;

	private string mSavedTeam2 = string.Empty;

	private string mSavedTeam3 = string.Empty;

	private int mLastTeamUsed = 1;

	private string mMissionsShown = string.Empty;

	private bool mLoadingFunnelFreshInstall;

	/// <summary>
	/// Cycles back to 0 when 3 is assigned through CanOpenOBSurvey.
	/// </summary>
	private int mCanOpenOBSurvey;

	private bool mOBSurveyDisabled;

	/// <summary>
	/// The constructor makes the first call, so the reset and disk load run once per singleton.
	/// Later calls only clear mLoadOnce again. __loadFromDisk runs after the resets, so stored
	/// values override them.
	/// </summary>
	public void setDefaults()
	{
		if (mLoadOnce)
		{
			mAutoButtonEnabled = false;
			mSpeedSelected = 1;
			mShowOOS = true;
			mShowGlowGodAltar_LevelUp = true;
			mShowGlowGodAltar_RankUp = true;
			mShowGlowGodAltar_SkillUp = true;
			mShowGlowGodAltar_Evolve = true;
			mNotifications = true;
			mFirstLoad = true;
			__loadFromDisk();
		}
		mLoadOnce = false;
	}

	public bool AutoButtonEnabled
	{
		get
		{
			return mAutoButtonEnabled;
		}
		set
		{
			mAutoButtonEnabled = value;
		}
	}

	public int SpeedSelected
	{
		get
		{
			return mSpeedSelected;
		}
		// Writes the key without calling Save. It is flushed by the next PlayerPrefs.Save from any
		// other setter.
		set
		{
			mSpeedSelected = value;
			PlayerPrefs.SetInt(KEY_BATTLE_SPEED, mSpeedSelected);
		}
	}

	public bool ShowOOS
	{
		get
		{
			return mShowOOS;
		}
		set
		{
			mShowOOS = value;
		}
	}

	public bool ChatGreetingsMsgShown
	{
		get
		{
			return mChatGreetingsMsgShown;
		}
		set
		{
			mChatGreetingsMsgShown = value;
		}
	}

	public string ISOLanguage
	{
		get
		{
			return mLanguage;
		}
		set
		{
			mLanguage = value;
			PlayerPrefs.SetString(KEY_PLAYER_PROFILE_LANGUAGE, mLanguage);
			PlayerPrefs.Save();
		}
	}

	public float FXVolume
	{
		get
		{
			return GameAudioManager.SharedInstance.globalSfxVolume;
		}
		set
		{
			// No field backs this. The value read back from the audio manager is the one stored.
			GameAudioManager.SharedInstance.globalSfxVolume = value;
			PlayerPrefs.SetFloat(KEY_PLAYER_FX_VOLUME, GameAudioManager.SharedInstance.globalSfxVolume);
			PlayerPrefs.Save();
		}
	}

	public float MusicVolume
	{
		get
		{
			return GameAudioManager.SharedInstance.globalMusicVolume;
		}
		set
		{
			GameAudioManager.SharedInstance.globalMusicVolume = value;
			PlayerPrefs.SetFloat(KEY_PLAYER_MUSIC_VOLUME, GameAudioManager.SharedInstance.globalMusicVolume);
			PlayerPrefs.Save();
		}
	}

	public bool AcceptedLegal
	{
		get
		{
			return mAcceptedLegal;
		}
		set
		{
			mAcceptedLegal = value;
			PlayerPrefs.SetInt(KEY_ACCEPTED_LEGAL, mAcceptedLegal ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public string LastMapPlayed
	{
		get
		{
			return mLastMapPlayed;
		}
		set
		{
			mLastMapPlayed = value;
			PlayerPrefs.SetString(KEY_LAST_PLAYED_MAP, mLastMapPlayed);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// PlayerPrefs has no date type, so the time is split into six integers and sub-second parts
	/// are dropped, e.g. 14:05:30.750 reloads as 14:05:30.
	/// </summary>
	public DateTime LastTimeDailySurvey
	{
		get
		{
			return mLastTimeDailySurvey;
		}
		set
		{
			mLastTimeDailySurvey = value;
			PlayerPrefs.SetInt(KEY_SURVEY_DAILY_YEAR, mLastTimeDailySurvey.Year);
			PlayerPrefs.SetInt(KEY_SURVEY_DAILY_MONTH, mLastTimeDailySurvey.Month);
			PlayerPrefs.SetInt(KEY_SURVEY_DAILY_DAY, mLastTimeDailySurvey.Day);
			PlayerPrefs.SetInt(KEY_SURVEY_DAILY_HOUR, mLastTimeDailySurvey.Hour);
			PlayerPrefs.SetInt(KEY_SURVEY_DAILY_MINUTE, mLastTimeDailySurvey.Minute);
			PlayerPrefs.SetInt(KEY_SURVEY_DAILY_SECOND, mLastTimeDailySurvey.Second);
			PlayerPrefs.Save();
		}
	}

	public int BattlesDailySurvey
	{
		get
		{
			return mSurveyDailyBattles;
		}
		set
		{
			mSurveyDailyBattles = value;
			PlayerPrefs.SetInt(KEY_SURVEY_DAILY_BATTLES, mSurveyDailyBattles);
			PlayerPrefs.Save();
		}
	}

	public bool HardSurvey
	{
		get
		{
			return mHardSurvey;
		}
		set
		{
			mHardSurvey = value;
			PlayerPrefs.SetInt(KEY_SURVEY_HARD, mHardSurvey ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public bool ShowGlowGodAltar_LevelUp
	{
		get
		{
			return mShowGlowGodAltar_LevelUp;
		}
		set
		{
			mShowGlowGodAltar_LevelUp = value;
			PlayerPrefs.SetInt(KEY_SHOW_GLOW_GOD_ALTAR_LEVEL_UP, mShowGlowGodAltar_LevelUp ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public bool ShowGlowGodAltar_RankUp
	{
		get
		{
			return mShowGlowGodAltar_RankUp;
		}
		set
		{
			mShowGlowGodAltar_RankUp = value;
			PlayerPrefs.SetInt(KEY_SHOW_GLOW_GOD_ALTAR_RANK_UP, mShowGlowGodAltar_RankUp ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public bool ShowGlowGodAltar_SkillUp
	{
		get
		{
			return mShowGlowGodAltar_SkillUp;
		}
		set
		{
			mShowGlowGodAltar_SkillUp = value;
			PlayerPrefs.SetInt(KEY_SHOW_GLOW_GOD_ALTAR_SKILL_UP, mShowGlowGodAltar_SkillUp ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public bool ShowGlowGodAltar_Evolve
	{
		get
		{
			return mShowGlowGodAltar_Evolve;
		}
		set
		{
			mShowGlowGodAltar_Evolve = value;
			PlayerPrefs.SetInt(KEY_SHOW_GLOW_GOD_ALTAR_EVOLVE, mShowGlowGodAltar_Evolve ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public bool Notifications
	{
		get
		{
			return mNotifications;
		}
		set
		{
			mNotifications = value;
			PlayerPrefs.SetInt(KEY_ALLOW_NOTIFICATIONS, mNotifications ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public bool NewCreatures
	{
		get
		{
			return mNewCreatures;
		}
		set
		{
			mNewCreatures = value;
			PlayerPrefs.SetInt(KEY_NEW_CREATURES, mNewCreatures ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public bool FirstLoad
	{
		get
		{
			return mFirstLoad;
		}
		set
		{
			mFirstLoad = value;
			PlayerPrefs.SetInt(KEY_FIRST_LOAD, mFirstLoad ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Read from disk at load, but the setter does not write to PlayerPrefs, so a new value lasts
	/// only until the instance is rebuilt.
	/// </summary>
	public bool HasSuccessfullPurchases
	{
		get
		{
			return mHasSuccessfullPurchases;
		}
		set
		{
			mHasSuccessfullPurchases = value;
		}
	}

	public int HCEarned
	{
		get
		{
			return mHCEarned;
		}
		set
		{
			mHCEarned = value;
			PlayerPrefs.SetInt(KEY_HC_EARNED, mHCEarned);
			PlayerPrefs.Save();
		}
	}

	public int SCEarned
	{
		get
		{
			return mSCEarned;
		}
		set
		{
			mSCEarned = value;
			PlayerPrefs.SetInt(KEY_SC_EARNED, mSCEarned);
			PlayerPrefs.Save();
		}
	}

	public string SavedTeam1
	{
		get
		{
			return mSavedTeam1;
		}
		set
		{
			mSavedTeam1 = value;
			PlayerPrefs.SetString(KEY_SAVED_TEAM_1, mSavedTeam1);
			PlayerPrefs.Save();
		}
	}

	public string SavedTeam2
	{
		get
		{
			return mSavedTeam2;
		}
		set
		{
			mSavedTeam2 = value;
			PlayerPrefs.SetString(KEY_SAVED_TEAM_2, mSavedTeam2);
			PlayerPrefs.Save();
		}
	}

	public string SavedTeam3
	{
		get
		{
			return mSavedTeam3;
		}
		set
		{
			mSavedTeam3 = value;
			PlayerPrefs.SetString(KEY_SAVED_TEAM_3, mSavedTeam3);
			PlayerPrefs.Save();
		}
	}

	public int LastTeamUsed
	{
		get
		{
			return mLastTeamUsed;
		}
		set
		{
			mLastTeamUsed = value;
			PlayerPrefs.SetInt(KEY_LAST_TEAM_USED, mLastTeamUsed);
			PlayerPrefs.Save();
		}
	}

	public string MissionsShown
	{
		get
		{
			return mMissionsShown;
		}
		set
		{
			mMissionsShown = value;
			PlayerPrefs.SetString(KEY_MISSIONS_SHOWN, mMissionsShown);
			PlayerPrefs.Save();
		}
	}

	public bool LoadingFunnelFreshInstall
	{
		get
		{
			return mLoadingFunnelFreshInstall;
		}
		// LoadingFunnelManager reads this for every step and sets it false after E_FINISH.
		set
		{
			mLoadingFunnelFreshInstall = value;
			PlayerPrefs.SetInt(KEY_LOADING_FUNNEL_FRESH_INSTALL, LoadingFunnelFreshInstall ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public int CanOpenOBSurvey
	{
		get
		{
			return mCanOpenOBSurvey;
		}
		// Values cycle 0, 1, 2: assigning 3 stores 0. Any other value, including 4 or a negative,
		// is stored as given.
		set
		{
			mCanOpenOBSurvey = value;
			if (mCanOpenOBSurvey == 3)
			{
				mCanOpenOBSurvey = 0;
			}
			PlayerPrefs.SetInt(KEY_CAN_OPEN_OB_SURVEY, mCanOpenOBSurvey);
			PlayerPrefs.Save();
		}
	}

	public bool OBSurveyDisabled
	{
		get
		{
			return mOBSurveyDisabled;
		}
		set
		{
			mOBSurveyDisabled = value;
			PlayerPrefs.SetInt(KEY_OB_SURVEY_DISABLED, mOBSurveyDisabled ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	private PersistenceManager()
	{
		setDefaults();
	}

	private void __loadFromDisk()
	{
		// Volumes default to 1 when nothing is stored and go straight to the audio manager.
		GameAudioManager.SharedInstance.globalMusicVolume = PlayerPrefs.GetFloat(KEY_PLAYER_MUSIC_VOLUME, 1f);
		GameAudioManager.SharedInstance.globalSfxVolume = PlayerPrefs.GetFloat(KEY_PLAYER_FX_VOLUME, 1f);
		mLanguage = PlayerPrefs.GetString(KEY_PLAYER_PROFILE_LANGUAGE);
		// A missing language key reads as empty and becomes "en".
		if (mLanguage == string.Empty)
		{
			mLanguage = "en";
		}
		// HasKey keeps the default of 1 when no speed was saved, since a bare GetInt would give 0.
		if (PlayerPrefs.HasKey(KEY_BATTLE_SPEED))
		{
			mSpeedSelected = PlayerPrefs.GetInt(KEY_BATTLE_SPEED);
		}
		// Missing keys read 0, so legal acceptance and the hard survey default to false. Only a
		// stored 1 counts as true.
		int acceptedLegal = PlayerPrefs.GetInt(KEY_ACCEPTED_LEGAL);
		mAcceptedLegal = acceptedLegal == 1;
		mLastMapPlayed = PlayerPrefs.GetString(KEY_LAST_PLAYED_MAP);
		int year = PlayerPrefs.GetInt(KEY_SURVEY_DAILY_YEAR);
		int month = PlayerPrefs.GetInt(KEY_SURVEY_DAILY_MONTH);
		int day = PlayerPrefs.GetInt(KEY_SURVEY_DAILY_DAY);
		int hour = PlayerPrefs.GetInt(KEY_SURVEY_DAILY_HOUR);
		int minute = PlayerPrefs.GetInt(KEY_SURVEY_DAILY_MINUTE);
		int second = PlayerPrefs.GetInt(KEY_SURVEY_DAILY_SECOND);
		// With no saved year, the current time becomes the survey reference. For example, a first
		// launch starts the daily survey clock now.
		if (year == 0)
		{
			mLastTimeDailySurvey = DateTime.Now;
		}
		else
		{
			mLastTimeDailySurvey = new DateTime(year, month, day, hour, minute, second);
		}
		// Goes through the setter so that the loaded or defaulted time is written back and saved
		// right away. A first launch therefore persists "now".
		LastTimeDailySurvey = mLastTimeDailySurvey;
		mSurveyDailyBattles = PlayerPrefs.GetInt(KEY_SURVEY_DAILY_BATTLES);
		int hardSurvey = PlayerPrefs.GetInt(KEY_SURVEY_HARD);
		mHardSurvey = hardSurvey == 1;
		// These flags fall back to 1 and so default to true. Any stored value other than 1 reads
		// as false.
		int flag = PlayerPrefs.GetInt(KEY_SHOW_GLOW_GOD_ALTAR_LEVEL_UP, 1);
		mShowGlowGodAltar_LevelUp = flag == 1;
		flag = PlayerPrefs.GetInt(KEY_SHOW_GLOW_GOD_ALTAR_RANK_UP, 1);
		mShowGlowGodAltar_RankUp = flag == 1;
		flag = PlayerPrefs.GetInt(KEY_SHOW_GLOW_GOD_ALTAR_SKILL_UP, 1);
		mShowGlowGodAltar_SkillUp = flag == 1;
		flag = PlayerPrefs.GetInt(KEY_SHOW_GLOW_GOD_ALTAR_EVOLVE, 1);
		mShowGlowGodAltar_Evolve = flag == 1;
		flag = PlayerPrefs.GetInt(KEY_ALLOW_NOTIFICATIONS, 1);
		mNotifications = flag == 1;
		flag = PlayerPrefs.GetInt(KEY_NEW_CREATURES, 1);
		mNewCreatures = flag == 1;
		flag = PlayerPrefs.GetInt(KEY_FIRST_LOAD, 1);
		mFirstLoad = flag == 1;
		flag = PlayerPrefs.GetInt(KEY_HAS_SUCCESSFULL_PURCHASES, 0);
		mHasSuccessfullPurchases = flag == 1;
		mHCEarned = PlayerPrefs.GetInt(KEY_HC_EARNED, 0);
		mSCEarned = PlayerPrefs.GetInt(KEY_SC_EARNED, 0);
		mSavedTeam1 = PlayerPrefs.GetString(KEY_SAVED_TEAM_1, string.Empty);
		mSavedTeam2 = PlayerPrefs.GetString(KEY_SAVED_TEAM_2, string.Empty);
		mSavedTeam3 = PlayerPrefs.GetString(KEY_SAVED_TEAM_3, string.Empty);
		mLastTeamUsed = PlayerPrefs.GetInt(KEY_LAST_TEAM_USED, 1);
		mMissionsShown = PlayerPrefs.GetString(KEY_MISSIONS_SHOWN, string.Empty);
		// Defaults to true, so a first launch reports a fresh install until LoadingFunnelManager
		// clears it.
		flag = PlayerPrefs.GetInt(KEY_LOADING_FUNNEL_FRESH_INSTALL, 1);
		mLoadingFunnelFreshInstall = flag == 1;
		// Read as stored, without the wrap to 0 that the setter applies.
		mCanOpenOBSurvey = PlayerPrefs.GetInt(KEY_CAN_OPEN_OB_SURVEY, 0);
		flag = PlayerPrefs.GetInt(KEY_OB_SURVEY_DISABLED, 0);
		mOBSurveyDisabled = flag == 1;
	}

	public static PersistenceManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new PersistenceManager();
			}
			return sInstance;
		}
	}

	/// <summary>
	/// Returns -1 when no id has been saved for this type.
	/// </summary>
	public int loadID(IDManager.eKeyType _type)
	{
		return PlayerPrefs.GetInt(KEY_PLAYER_PROFILE_ID + _type, -1);
	}

	public void saveID(IDManager.eKeyType _type, int _id)
	{
		// Overwrites any id already stored for the type and saves at once.
		PlayerPrefs.SetInt(KEY_PLAYER_PROFILE_ID + _type, _id);
		PlayerPrefs.Save();
	}
}
