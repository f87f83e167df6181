/*
 * Bridges a native game-services plugin to Unity. Calls go out through the imported functions, and
 * results come back as JSON strings to onNativeEventGameCenter, which updates the authentication
 * state and passes each event to every registered listener. Initialise must run first, because
 * every native call after GameCenter_Initialise is guarded by CheckIfInitialised, and most also
 * require m_bAuthenticated. Screen requests made before the player is authenticated start
 * authentication and are queued; Update drains that queue one entry at a time once an
 * authenticated event has arrived. The achievement and leaderboard tables map a game SKU to
 * per-market IDs, chosen by the Android market read from settings.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class GameCenterManager : MonoBehaviour {
	
	/// <summary>
	/// Kinds of deferred screen requests. UNKNOWN is the idle value of m_eCurrentRequest and has no
	/// case in CheckPendingRequests, so a queued UNKNOWN entry would simply be removed without
	/// effect.
	/// </summary>
	public enum EGameCenterRequestType {
		GC_REQUEST_SHOW_ACHIEVEMENTS,
		GC_REQUEST_SHOW_LEADERBOARDS,
		GC_REQUEST_SHOW_GAMECENTER,
		GC_REQUEST_UNKNOWN
	}

	public struct sGameCenterRequest {
		public EGameCenterRequestType m_eType;
	}

	/// <summary>
	/// One entry of the achievement or leaderboard tables: m_strSKU is the game's own key and the
	/// ID fields are the per-store names for it. The constructor fills placeholder strings and an
	/// amount of -1, so an entry left unset carries those values rather than nulls.
	/// </summary>
	public class GameCenterItemData {
	    public string m_strSKU;
		public string m_strAppleID;
		public string m_strGoogleID;
		public string m_strAmazonID;
		public int	m_iAmount;

		public GameCenterItemData() {
			m_strSKU = "SKU_Unknown";
			m_strAppleID = "AppleID_Unknown";
			m_strGoogleID = "GoogleID_Unknown";
			m_strAmazonID = "AmazonID_Unknown";
			m_iAmount = -1;
		}
	}

    public class GameCenterAchievement {
		public string m_strSKU;
		public string m_strDescription;
		public float m_fPercentComplete;
		public bool m_iIsUnlocked;
		public int m_iCurrentAmount;
		public int m_iTotalAmount;
	}

	/// <summary>
	/// Listeners override only the callbacks they need, since every hook is empty by default.
	/// Callbacks run synchronously, inside onNativeEventGameCenter or the calling method, in the
	/// order the listeners were added.
	/// </summary>
	public class GameCenterListenerBase {
		public virtual void onAuthenticationFinished() {}
		public virtual void onAuthenticationFailed() {}
		public virtual void onAuthenticationCancelled() {}
		public virtual void onUnauthenticated() {}
		public virtual void onGetToken(JSONNode kTokenDataJSON) {}
		public virtual void onNotAuthenticatedException() {}
		public virtual void onGetAchievementsInfo(Dictionary<string, GameCenterAchievement> kAchievementsInfo) {}
		public virtual void onGetLeaderboardScore(string strLeaderboardSKU, int iScore, int iRank) {}
	}

	// Attributes
	private		bool					m_bInitialised;
	/// <summary>
	/// m_bAuthenticating is set when authentication starts and cleared by the authenticated, failed
	/// or cancelled events or by ResetAuthenticatingState. While it is set, no second native
	/// authentication is started.
	/// </summary>
	private		bool					m_bAuthenticated;
	private		bool					m_bAuthenticating;
	private		EGameCenterRequestType	m_eCurrentRequest			= EGameCenterRequestType.GC_REQUEST_UNKNOWN;
	private		string 					m_strLoggedUserID			= string.Empty;
	private		string 					m_strLoggedUserName			= string.Empty;
	/// <summary>
	/// Holds requests queued while unauthenticated. The list is created only in Awake, so the Show
	/// methods rely on Awake having run.
	/// </summary>
	private		List<sGameCenterRequest>m_kPendingRequests;
	/// <summary>
	/// Holds Time.time multiplied by c_fPendingRequestInterval, so with 1000 it is in milliseconds.
	/// The same constant is also the minimum gap of 1000 ms between replayed requests.
	/// </summary>
	private		float					m_fLastPendingRequest;
	private const float					c_fPendingRequestInterval	= 1000f;
	private		List<GameCenterListenerBase>
										m_pGameCenterListeners		= new List<GameCenterListenerBase>();
	private 	JSONNode				m_kGameCenterTokenDataJSON;
	/// <summary>
	/// The market constant from the settings asset. It stays 0 if the asset is absent, and it
	/// decides which ID field is used for leaderboards.
	/// </summary>
	private		int						m_iAndroidMarketSelected;
	public		GameCenterItemData[]	m_kAchievements;
	public		GameCenterItemData[]	m_kLeaderboards;
    private		static GameCenterManager s_pInstance = null;

	/// <summary>
	/// Creates the component through GameContext on the first access and caches it in s_pInstance;
	/// later accesses return the cached instance.
	/// </summary>
	public static GameCenterManager SharedInstance {
		get {
			if (s_pInstance == null) {
				s_pInstance = GameContext.AddMainComponent<GameCenterManager>();				
			}
			
			return s_pInstance;
		}
	}

	//----------------------------------------------------------------
	// Unity calls for .dll
	[DllImport ("Calety")]
	private static extern void GameCenter_Initialise( [In]string strAchievementsDataJSON );

	[DllImport ("Calety")]
	private static extern void GameCenter_Authenticate( );
        
	[DllImport ("Calety")]
	private static extern void GameCenter_Unauthenticate( );
        
	[DllImport ("Calety")]
	private static extern bool GameCenter_CheckIfAuthenticated( );

	[DllImport ("Calety")]
	private static extern void GameCenter_GetUserToken( );

	[DllImport ("Calety")]
	private static extern void GameCenter_LaunchGameCenterApp( );

	[DllImport ("Calety")]
	private static extern void GameCenter_ShowAchievements( );

	[DllImport ("Calety")]
	private static extern void GameCenter_ShowLeaderboards( );

	[DllImport ("Calety")]
	private static extern void GameCenter_ReportAchievement( [In]string strAchievementSKU, int iAmount );

	[DllImport ("Calety")]
	private static extern void GameCenter_ReportAchievementTotal( [In]string strAchievementSKU, int iTotalAmount );

	[DllImport ("Calety")]
	private static extern void GameCenter_ReportLeaderboardScore( [In]string strLeaderboardSKU, int iScore );

	[DllImport ("Calety")]
	private static extern void GameCenter_RequestAchievementsInfo( );

	[DllImport ("Calety")]
	private static extern void GameCenter_RequestLeaderboardScoreAndRank( [In]string strLeaderboardSKU);

	[DllImport ("Calety")]
	private static extern void GameCenter_ResetAchievements(  );
	
	//----------------------------------------------------------------
	// Phone calls. Native Events returned from Calety.m

	public void 		onNativeEventGameCenter(string strJSONEvent) {
		
		// Entry point for native callbacks. The payload is a JSON object whose EVENT_NAME selects
		// a branch and whose EVENT_PARAMS carries that event's data. A null parse result or an
		// unrecognised name falls through with no effect.
		Debug.Log("onNativeEventGameCenter: " + strJSONEvent);
		// Decode JSON event
		JSONNode kNodeJSON = JSONNode.Parse(strJSONEvent);

		if (kNodeJSON != null)
		{
			string strEvent = (string)kNodeJSON["EVENT_NAME"];
			if (strEvent != null)
			{
				if (strEvent == "GameCenterAuthenticated")
				{
					JSONNode kParamsJSON = kNodeJSON["EVENT_PARAMS"];

					// The flags are updated before the listeners run, so a listener calling
					// CheckIfAuthenticated or GetUserName already sees the new state. This also
					// lets CheckPendingRequests start draining the queue on the next Update.
					m_bAuthenticated = true;
					m_bAuthenticating = false;
						
					string strCurrentUserID = kParamsJSON["userID"];
					string strCurrentUserName = kParamsJSON["userName"];

					m_strLoggedUserID = strCurrentUserID;
					// The name is passed through StringUtils decoding before storage, so
					// GetUserName returns the decoded form.
					m_strLoggedUserName = StringUtils.DecodeEncodedNonAsciiCharacters(strCurrentUserName);
					foreach (GameCenterListenerBase kGameCenterListener in m_pGameCenterListeners)
					{
						if (kGameCenterListener != null)
						{
							kGameCenterListener.onAuthenticationFinished();
						}
					}
				}
				else if (strEvent == "GameCenterAuthenticationFailed")
				{
					// handle the result
					foreach (GameCenterListenerBase kGameCenterListener in m_pGameCenterListeners)
					{
						if (kGameCenterListener != null)
						{
							kGameCenterListener.onAuthenticationFailed();
						}
					}
					// Failure and cancellation clear only the authenticating flag. Queued requests
					// stay queued until ResetAuthenticatingState is called or a later
					// authentication succeeds.
					m_bAuthenticating = false;
				}
				else if (strEvent == "GameCenterAuthenticationCancelled")
				{
					// handle the result
					foreach (GameCenterListenerBase kGameCenterListener in m_pGameCenterListeners)
					{
						if (kGameCenterListener != null)
						{
							kGameCenterListener.onAuthenticationCancelled();
						}
					}
					m_bAuthenticating = false;
				}
				else if(strEvent == "GameCenterAchievementsInfo")
				{
					if(m_pGameCenterListeners != null)
					{
						JSONNode kNode = kNodeJSON["EVENT_PARAMS"];
						JSONNode kAchievementsNode = kNode["achievements"];
						if( kAchievementsNode != null )
						{
							Dictionary<string, GameCenterAchievement> kLocalAchievementsInfo = new Dictionary<string, GameCenterAchievement>();
							// Entries are keyed by "sku", so if two entries share a SKU the later
							// one overwrites the earlier. An empty array still notifies listeners,
							// with an empty dictionary.
							for( int i = 0; i < kAchievementsNode.Count; ++ i )
							{
								GameCenterAchievement kAchievement = new GameCenterAchievement();
								kAchievement.m_strSKU = (string) kAchievementsNode[i]["sku"];
								kAchievement.m_strDescription = (string) kAchievementsNode[i]["desc"];
								kAchievement.m_fPercentComplete = kAchievementsNode[i]["percent"].AsFloat;
								kAchievement.m_iIsUnlocked = kAchievementsNode[i]["unlocked"].AsBool;
								kAchievement.m_iCurrentAmount = kAchievementsNode[i]["current"].AsInt;
								kAchievement.m_iTotalAmount = kAchievementsNode[i]["amount"].AsInt;
								kLocalAchievementsInfo[kAchievement.m_strSKU] = kAchievement;
							}
							foreach (GameCenterListenerBase kGameCenterListener in m_pGameCenterListeners)
							{
								if (kGameCenterListener != null)
								{
									kGameCenterListener.onGetAchievementsInfo(kLocalAchievementsInfo);
								}
							}
						}
					}
				}
				else if(strEvent == "GameCenterLeaderboardScore")
				{
					if(m_pGameCenterListeners != null)
					{
						JSONNode kNode = kNodeJSON["EVENT_PARAMS"];

						string strLeaderboardSKU = (string) kNode["leaderboardSKU"];
						// Native code reports the store-specific ID, which is mapped back to the
						// game SKU by scanning m_kLeaderboards for the selected market. For
						// example, with Google Play selected and an entry with SKU "lb_1" and
						// GoogleID "g_1", an event for "g_1" reaches listeners as "lb_1". An ID
						// with no match, or any other market, is passed on unchanged.
						if (m_iAndroidMarketSelected == CaletyConstants.MARKET_GOOGLE_PLAY)
						{
							for (int i = 0; i < m_kLeaderboards.Length; ++ i)
							{
								if (m_kLeaderboards[i].m_strGoogleID == strLeaderboardSKU)
								{
									strLeaderboardSKU = m_kLeaderboards[i].m_strSKU;
									break;
								}
							}
						}
						else if (m_iAndroidMarketSelected == CaletyConstants.MARKET_AMAZON)
						{
							for (int i = 0; i < m_kLeaderboards.Length; ++ i)
							{
								if (m_kLeaderboards[i].m_strAmazonID == strLeaderboardSKU)
								{
									strLeaderboardSKU = m_kLeaderboards[i].m_strSKU;
									break;
								}
							}
						}
						int iScore = kNode["score"].AsInt;
						int iRank = kNode["rank"].AsInt;
						foreach (GameCenterListenerBase kGameCenterListener in m_pGameCenterListeners)
						{
							if (kGameCenterListener != null)
							{
								kGameCenterListener.onGetLeaderboardScore(strLeaderboardSKU, iScore, iRank);
							}
						}
					}
				}
				else if(strEvent == "GameCenterGetToken")
				{
					if(m_pGameCenterListeners != null)
					{
						JSONNode kNode = kNodeJSON["EVENT_PARAMS"];
						// The token node is kept so that GetTokenDataJSON can return it later, and
						// each new token event replaces it.
						m_kGameCenterTokenDataJSON = kNode["tokenData"];
						foreach (GameCenterListenerBase kGameCenterListener in m_pGameCenterListeners)
						{
							if (kGameCenterListener != null)
							{
								kGameCenterListener.onGetToken(m_kGameCenterTokenDataJSON);
							}
						}
					}
				}
			}
		}
	}

	//----------------------------------------------------------------

	public bool CheckIfInitialised() {
		// Logs on every call while uninitialised, so each guarded public call made before
		// Initialise leaves a log line.
		if (!m_bInitialised) {
			Debug.Log("GameCenterManager is not initialised!");	
		}
		
		return m_bInitialised;
	}
	//----------------------------------------------------------------

	public bool CheckIfAuthenticated() {
		return m_bAuthenticated;
	}

	//----------------------------------------------------------------
	
	//Initialise the manager with the achievements
	public void Initialise(ref GameCenterItemData[]kAchievementsData , ref GameCenterItemData[]kLeaderboardsData) {

		// The arrays are stored by reference, so later changes to their entries affect the SKU
		// lookups made here.
		m_kAchievements = kAchievementsData;
		m_kLeaderboards = kLeaderboardsData;

		//Build a json string with the achievement data to pass to the native code.
		// JSON :
		//		"Achievement_SKU" 
		//		{
		//			"appleID"
		//			"googleID"
		//			"amount"
		//		}
		string strJSON = "{}";
		// The native side receives an object keyed by SKU, each value holding appleID, googleID
		// and amount; the Amazon ID is not sent. A null array sends "{}", and a repeated SKU keeps
		// only its last entry.
		if (kAchievementsData != null) {
			JSONClass kNodeAchievementsData = new JSONClass();
			for (int i = 0; i < kAchievementsData.Length; ++ i)
			{
				JSONClass kNodeDefinitionData = new JSONClass();
				kNodeDefinitionData["appleID"] = kAchievementsData[i].m_strAppleID;
				kNodeDefinitionData["googleID"] = kAchievementsData[i].m_strGoogleID;		
				kNodeDefinitionData["amount"] = new JSONData(kAchievementsData[i].m_iAmount);
				kNodeAchievementsData[kAchievementsData[i].m_strSKU] = kNodeDefinitionData;
			}
			strJSON = kNodeAchievementsData.ToString();
		}

		Debug.Log(strJSON);
		GameCenter_Initialise(strJSON);

		// The manager is marked initialised right after the native call and before the settings
		// load. If the asset is missing, the market keeps its previous value, which is 0 on the
		// first run.
		m_bInitialised = true;

		CaletySettings kCaletySettings = (CaletySettings)Resources.Load("CaletySettings");
		if (kCaletySettings != null) {
			m_iAndroidMarketSelected = kCaletySettings.m_iAndroidMarketSelected;
		}
	}

	//----------------------------------------------------------------
	
	// Call to authenticate the user
	public void AuthenticateLocalPlayer()
	{
		// Does nothing when the player is already authenticated or an attempt is in flight, so
		// repeated calls start at most one native authentication. The outcome arrives later as an
		// event.
		if (CheckIfInitialised() && !m_bAuthenticated && !m_bAuthenticating) {
			m_bAuthenticating = true;
			GameCenter_Authenticate();
		}
	}

	//----------------------------------------------------------------
	
	// Call to unauthenticate the user
	public void UnauthenticateLocalPlayer()
	{
		if (CheckIfInitialised() && m_bAuthenticated) {
			// The state is cleared and listeners are told synchronously, without waiting for a
			// native event. The stored user ID and name are kept.
			GameCenter_Unauthenticate();
			m_bAuthenticated = false;
			
			foreach (GameCenterListenerBase kGameCenterListener in m_pGameCenterListeners)
			{
				if (kGameCenterListener != null)
				{
					kGameCenterListener.onUnauthenticated();
				}
			}
		}
	}

	//----------------------------------------------------------------
	
	// Retrieve the user Id
	public string GetUserId(bool bForceUnAutenticatedPlayerInfo = false)
	{
		// The force flag skips both checks and returns whatever ID the last authenticated event
		// stored, which is empty before any such event.
		if ((CheckIfInitialised() && m_bAuthenticated) || bForceUnAutenticatedPlayerInfo) {
			return m_strLoggedUserID;
		}
		
		return string.Empty;
	}

	//----------------------------------------------------------------
	
	public JSONNode GetTokenDataJSON()
	{
		// Null until a GameCenterGetToken event arrives, normally after RequestUserToken.
		return m_kGameCenterTokenDataJSON;
	}

	//----------------------------------------------------------------
	
	// Retrieve the user Name
	public string GetUserName(bool bForceUnAutenticatedPlayerInfo = false)
	{
		if ((CheckIfInitialised() && m_bAuthenticated) || bForceUnAutenticatedPlayerInfo) {
			return m_strLoggedUserName;
		}
		
		return string.Empty;
	}
	
	//----------------------------------------------------------------

	// Call to ask for the user token	
	public void RequestUserToken()
	{
		// The token is not returned here; it arrives asynchronously through the GameCenterGetToken
		// event and onGetToken.
		if (CheckIfInitialised() && m_bAuthenticated) {
			GameCenter_GetUserToken();
		}
	}

	//----------------------------------------------------------------
	
	// Call to launch Apple's GameCenter default screen
	public void LaunchGameCenterApp(bool bIsPendingRequest = false) {
		// There are three outcomes. When authenticated, the screen opens now. A fresh call while
		// unauthenticated starts authentication if needed and queues the request. A call replayed
		// from the queue (bIsPendingRequest true) that finds no authentication notifies
		// onNotAuthenticatedException instead, so a request is never queued twice.
		if (CheckIfInitialised()) {
			if (m_bAuthenticated) {
				GameCenter_LaunchGameCenterApp();
			} else if (!bIsPendingRequest) { 
				
				if (!m_bAuthenticating) {
					AuthenticateLocalPlayer();
				}

				// Each unauthenticated call adds its own entry, so two calls queue two screens,
				// replayed at least one second apart.
				sGameCenterRequest kNewRequest;
				kNewRequest.m_eType = EGameCenterRequestType.GC_REQUEST_SHOW_GAMECENTER;

				m_kPendingRequests.Add(kNewRequest);
				
			} else {
				foreach (GameCenterListenerBase kGameCenterListener in m_pGameCenterListeners)
				{
					if (kGameCenterListener != null)
					{
						kGameCenterListener.onNotAuthenticatedException();
					}
				}
			}
		}
	}

    //----------------------------------------------------------------
	
	// Call to open a game center screen with achievements
	public void ShowAchievements(bool bIsPendingRequest = false) {
		if (CheckIfInitialised()) {
			// Same three outcomes as LaunchGameCenterApp, queueing GC_REQUEST_SHOW_ACHIEVEMENTS
			// when unauthenticated.
			if (m_bAuthenticated) {
				GameCenter_ShowAchievements();
			} else if (!bIsPendingRequest) {
				
				if (!m_bAuthenticating) {
					AuthenticateLocalPlayer();
				}
				
				sGameCenterRequest kNewRequest;
				kNewRequest.m_eType = EGameCenterRequestType.GC_REQUEST_SHOW_ACHIEVEMENTS;
				
				m_kPendingRequests.Add(kNewRequest);
				
			} else {
				foreach (GameCenterListenerBase kGameCenterListener in m_pGameCenterListeners) {
					if (kGameCenterListener != null) {
						kGameCenterListener.onNotAuthenticatedException();
					}
				}
			}
		}
    }

    //----------------------------------------------------------------

    // Call to open a game center screen with leaderboards
    public void ShowLeaderboards(bool bIsPendingRequest = false) {
		if (CheckIfInitialised())
		{
			// Same three outcomes as LaunchGameCenterApp, queueing GC_REQUEST_SHOW_LEADERBOARDS
			// when unauthenticated.
			if (m_bAuthenticated) {
				GameCenter_ShowLeaderboards();
			} else if (!bIsPendingRequest) {
				
				if (!m_bAuthenticating) {
					AuthenticateLocalPlayer();
				}
				
				sGameCenterRequest kNewRequest;
				kNewRequest.m_eType = EGameCenterRequestType.GC_REQUEST_SHOW_LEADERBOARDS;
				
				m_kPendingRequests.Add(kNewRequest);
				
			} else {
				foreach (GameCenterListenerBase kGameCenterListener in m_pGameCenterListeners)
				{
					if (kGameCenterListener != null)
					{
						kGameCenterListener.onNotAuthenticatedException();
					}
				}
			}
		}
    }

    //----------------------------------------------------------------

    // Report an achievement being unlocked / reached
    public void ReportAchievement(string strAchievementSKU, int iAmount = 1) {
		// Native code receives the full table SKU with the same amount for each match. For
		// example, given "ach_kill", the entries "ach_kill_10" and "ach_kill_50" are both
		// reported.
		if (CheckIfInitialised() && m_bAuthenticated)
		{
			for (int i = 0; i < m_kAchievements.Length; ++ i)
			{
				// Every achievement whose SKU contains the given SKU is reported; pending logic is left to native code
				if (m_kAchievements[i].m_strSKU.Contains(strAchievementSKU))
				{
					GameCenter_ReportAchievement( m_kAchievements[i].m_strSKU, iAmount );
				}
			}
		}
	}

	//----------------------------------------------------------------

	// Report an incremental achievement with the TOTAL amount of the achievement, not the incremental one.
	public void ReportAchievementTotal(string strAchievementSKU, int iTotalAmount) 
	{
		// Unlike ReportAchievement, the SKU must match exactly, and at most one report is sent,
		// using the caller's string.
		if (CheckIfInitialised() && m_bAuthenticated)
		{
			for (int i = 0; i < m_kAchievements.Length; ++ i)
			{
				if (m_kAchievements[i].m_strSKU == strAchievementSKU)
				{
					GameCenter_ReportAchievementTotal( strAchievementSKU, iTotalAmount);
					break;
				}
			}		
		}
	}
	
	//----------------------------------------------------------------

    // Call to report an score for a given leaderboard
    public void ReportLeaderboardScore(string strLeaderboardSKU, int iScore) {
		// The game SKU is translated to the Google Play or Amazon ID; with any other market value,
		// nothing is sent. The loop does not stop at the first match, so every table entry with
		// this SKU is reported.
		if (CheckIfInitialised() && m_bAuthenticated)
		{
			for (int i = 0; m_kLeaderboards != null && i < m_kLeaderboards.Length; ++ i)
			{
				if (m_kLeaderboards[i].m_strSKU == strLeaderboardSKU)
				{
					if (m_iAndroidMarketSelected == CaletyConstants.MARKET_GOOGLE_PLAY) {
						GameCenter_ReportLeaderboardScore( m_kLeaderboards[i].m_strGoogleID, iScore );
					} else if (m_iAndroidMarketSelected == CaletyConstants.MARKET_AMAZON) {
						GameCenter_ReportLeaderboardScore( m_kLeaderboards[i].m_strAmazonID, iScore );
					}
				}
			}
		}
	}

	//----------------------------------------------------------------

    // Call to reset all achievements
    public void ResetAchievements()
	{
		if (CheckIfInitialised() && m_bAuthenticated) {
			GameCenter_ResetAchievements();
		}
	}

	//----------------------------------------------------------------

	public void ResetAuthenticatingState()
	{
		// Also drops every queued screen request, so after a failed or cancelled authentication
		// those screens do not appear when a later attempt succeeds.
		m_bAuthenticating = false;
		m_kPendingRequests.Clear();
	}
	
	//----------------------------------------------------------------

	public void AddGameCenterListener(GameCenterListenerBase pListener)
	{
		// Duplicate registrations are ignored, so a listener receives each callback once. A null
		// listener can be added once and is then skipped by the null checks at dispatch.
		if (!m_pGameCenterListeners.Contains(pListener)) {
			m_pGameCenterListeners.Add( pListener );
		}
	}

	//----------------------------------------------------------------
	
	public void RequestAchievementsInfo()
	{
		if (CheckIfInitialised() && m_bAuthenticated) {
			// Results arrive through the GameCenterAchievementsInfo event as a dictionary keyed by
			// SKU.
			GameCenter_RequestAchievementsInfo();
		}
	}

	//----------------------------------------------------------------

	// Request the score and rank of a leaderboard
	public void RequestLeaderboardScoreAndRank(string strLeaderboardSKU)
	{
		if (CheckIfInitialised() && m_bAuthenticated)
		{
			// Sends the market-specific ID and stops at the first match. The reply comes back
			// through the GameCenterLeaderboardScore event, which maps the ID back to this SKU.
			for (int i = 0; m_kLeaderboards != null && i < m_kLeaderboards.Length; ++ i)
			{
				if (m_kLeaderboards[i].m_strSKU == strLeaderboardSKU)
				{
					if (m_iAndroidMarketSelected == CaletyConstants.MARKET_GOOGLE_PLAY)
					{
						GameCenter_RequestLeaderboardScoreAndRank(m_kLeaderboards[i].m_strGoogleID);
					}
					else if (m_iAndroidMarketSelected == CaletyConstants.MARKET_AMAZON)
					{
						GameCenter_RequestLeaderboardScoreAndRank(m_kLeaderboards[i].m_strAmazonID);
					}
					break;
				}
			}
		}
	}

	//----------------------------------------------------------------
	
	public int GetAndroidMarketSelected() {
		return m_iAndroidMarketSelected;
	}

	//----------------------------------------------------------------
	
	public bool GetAuthenticatingState() {
		return m_bAuthenticating;
	}

	//----------------------------------------------------------------

	void Awake()
	{
		// Resets all state; this is the only place the pending queue is created.
		m_bInitialised = false;
		m_bAuthenticated = false;
		m_bAuthenticating = false;
		m_kPendingRequests = new List<sGameCenterRequest>();
		m_fLastPendingRequest = 0.0f;
		m_eCurrentRequest = EGameCenterRequestType.GC_REQUEST_UNKNOWN;
	}

	//----------------------------------------------------------------
	
	private void CheckPendingRequests() {
		// Only one entry is handled per interval. For example, with Time.time 2.5, fTime is 2500;
		// if the last replay was at 1200, then 2500 > 2200, so the head entry runs and 2500
		// becomes the new mark.
		float fTime = Time.time * c_fPendingRequestInterval;
		if (m_bInitialised && m_bAuthenticated && m_kPendingRequests.Count > 0 && fTime > m_fLastPendingRequest + c_fPendingRequestInterval) {

			// Only the head entry is handled, and each replay passes true so it cannot queue
			// itself again. The entry is removed after dispatch, whatever its type.
			switch (m_kPendingRequests[0].m_eType)
			{
			case EGameCenterRequestType.GC_REQUEST_SHOW_ACHIEVEMENTS:
				ShowAchievements(true);
				break;

			case EGameCenterRequestType.GC_REQUEST_SHOW_LEADERBOARDS:
				ShowLeaderboards(true);
				break;

			case EGameCenterRequestType.GC_REQUEST_SHOW_GAMECENTER:
				LaunchGameCenterApp(true);
				break;
			}
			m_kPendingRequests.RemoveAt(0);
			m_fLastPendingRequest = fTime;
		}
	}

	//----------------------------------------------------------------
	
	void Update()
	{
		// Polled every frame, so queued requests go out at most one per second once the player is
		// authenticated.
		CheckPendingRequests();
	}

	//----------------------------------------------------------------
}
