/*
 * Groups shared constants and small data types. These cover the simulated device storage folder,
 * social platform ids, build environments, Android market ids, popup merge kinds, popup contents,
 * Android API levels and orientations.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaletyConstants
{
	public readonly static string DESKTOP_DEVICE_STORAGE_PATH_SIMULATED = "DeviceStorageSimulated/";
	
	// Social platform constants
	public static string SOCIAL_PLATFORM_IOS_GAMECENTER = "gamecenter";
	public static string SOCIAL_PLATFORM_ANDROID_GOOGLE = "google";   
	public static string SOCIAL_PLATFORM_ANDROID_AMAZON = "gamecircle";
	public static string SOCIAL_PLATFORM_FACEBOOK = "facebook";

	// Build Environments
    public enum eBuildEnvironments
    {
        /// <summary>
        /// Ordered from local to production, starting at 0.
        /// </summary>
        BUILD_LOCAL = 0,
        BUILD_INTEGRATION,
        BUILD_DEV,
        BUILD_STAGE_QC,
		BUILD_STAGE,
        BUILD_PRODUCTION,
    };
	
	// android markets
	public static int MARKET_GOOGLE_PLAY = 0;
	/// <summary>
	/// These ints carry the same values as eAndroidMarkets below: Google Play 0, Amazon 1.
	/// </summary>
	public static int MARKET_AMAZON = 1;

	// Popup Constants

	// Merge options for GameCenter
	public enum PopupMergeType
	{
		POPUP_MERGE_LOCAL_OR_ONLINE_ACCOUNTS = 0,
		POPUP_MERGE_DIFFERENT_GAMECENTER_ACOUNT_WITH_PROGRESS ,
		POPUP_MERGE_DIFFERENT_GAMECENTER_ACOUNT_WITHOUT_PROGRESS ,
	}

	// pop up help constants
	public class PopupButton
	{
		public string m_strText;					// Text
		public string m_strParam;					// Param for specific behavior
	}
	public class PopupConfig
	{
		public string m_strTitle;				// Title
		public string m_strMessage;				// Message
		public string m_strIconURL;				// Url for the icon load
		/// <summary>
		/// Starts empty so buttons can be added without a null check.
		/// </summary>
		public List<PopupButton> m_kPopupButtons = new List<PopupButton>();
	}

	// Android API levels
	public enum eAndroidAPIs
	{
		/// <summary>
		/// Ordinals are offset from the real API level. API_LEVEL_9 is 0, so level n has ordinal n
		/// - 9 and API_LEVEL_24 is 15.
		/// </summary>
		API_LEVEL_9 = 0,
		API_LEVEL_10,
		API_LEVEL_11,
		API_LEVEL_12,
		API_LEVEL_13,
		API_LEVEL_14,
		API_LEVEL_15,
		API_LEVEL_16,
		API_LEVEL_17,
		API_LEVEL_18,
		API_LEVEL_19,
		API_LEVEL_20,
		API_LEVEL_21,
		API_LEVEL_22,
		API_LEVEL_23,
		API_LEVEL_24
	}

	public enum eAndroidMarkets
	{
		MARKET_GOOGLE_PLAY = 0,
		MARKET_AMAZON
	}

	public enum eAndroidOrientations
	{
		/// <summary>
		/// Ordinals start at 0 in the listed order.
		/// </summary>
		fullSensor = 0,
		sensorPortrait,
		sensorLandscape,
		userPortrait,
		userLandscape
	}
}
