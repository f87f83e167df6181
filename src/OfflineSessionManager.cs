/*
 * Tracks a session id counter for offline play in PlayerPrefs and handles the server's reply to
 * the "sync" command. Awake registers OnOfflineSyncResponse for that command on the game end point
 * and loads the cached id. SendSyncCommand posts the previous session id, last save and progress.
 * The reply is mapped to eOfflineSessionSyncResult, its "sid" becomes both the cached id and the
 * GameSessionManager session id, and the single listener is told the result.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class OfflineSessionManager : MonoBehaviour {
	
	// Constants
	private static readonly string CMD_SYNC = "sync";
	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so the first id handed out by
	/// GetNewOfflineSessionID is 1.
	/// </summary>
	private static readonly string KEY_CACHED_OFFLINE_SESSION_ID = "CachedOfflineSessionID";
	
    public static OfflineSessionManager s_pInstance;
	
	public enum eOfflineSessionSyncResult
	{
		E_DOWNLOAD_REQUIRED = 0,
		E_UPLOAD_REQUIRED,
		E_USER_ACTION_REQUIRED,
		E_SYNC_MATCH,
	}
	
	/// <summary>
	/// Only one listener is held at a time; SetListener replaces any earlier one.
	/// </summary>
	public class OfflineSessionListener
	{
		public virtual void onSyncReceived(eOfflineSessionSyncResult eResult)	{}
	}
	
    // Singleton
    public static OfflineSessionManager SharedInstance
    {
        get
        {
			if ( OfflineSessionManager.s_pInstance == null )
			{
                s_pInstance = GameContext.AddMainComponent<OfflineSessionManager>();
			}
			return s_pInstance;
        }
    }
	
	// Response managing
	bool OnOfflineSyncResponse(string strResponse, string strCmd, int iResponseCode)
	{				
		JSONNode kResponse = JSON.Parse(strResponse);
		if ( kResponse != null )
		{
			if ( iResponseCode == 200 )
			{
				// Stays the result for any status other than the three matched below.
				eOfflineSessionSyncResult eResult = eOfflineSessionSyncResult.E_DOWNLOAD_REQUIRED;
				string strResult = (string) kResponse["res"]["status"];
				if ( strResult.CompareTo("UPLOAD_REQUIRED") == 0 )
				{
					eResult = eOfflineSessionSyncResult.E_UPLOAD_REQUIRED;
				}
				else if ( strResult.CompareTo("USER_ACTION_REQUIRED") == 0 )
				{
					eResult = eOfflineSessionSyncResult.E_USER_ACTION_REQUIRED;
				}
				else if ( strResult.CompareTo("SYNC_MATCH") == 0 )
				{
					eResult = eOfflineSessionSyncResult.E_SYNC_MATCH;
				}
				
				// Retrieve our new session ID and store it for future offline sessions
				int iSessionID = kResponse["sid"].AsInt;
				
				// SetLastOnlineSessionID runs first so the old cached id is kept as the previous
				// id before the new sid overwrites it.
				SetLastOnlineSessionID(iSessionID);				
				GameSessionManager.SharedInstance.SetSessionID(iSessionID);
				
				// Discard all current logs
				if ( eResult == eOfflineSessionSyncResult.E_DOWNLOAD_REQUIRED )
				{
					// Tracking logs are dropped only when a download is required.
					TrackingManager.SharedInstance.DiscardAllCurrentTrackingLogs();
				}
				
				if ( m_kOfflineSessionListener != null)
				{
					m_kOfflineSessionListener.onSyncReceived(eResult);
				}
			}
			else
			{
				// Failed: Logout from server (lets retry on next notification GCM or app reopen)

				GameSessionManager.SharedInstance.LogOutFromServer();
			}
		}
		else
		{
		}
		return true;			
	}
	
	// Public methods
	
	// Send a sync call
	public void SendSyncCommand(int iLastSave , JSONNode kJSONProgress)
	{
		Dictionary<string,string> kParams = new Dictionary<string, string>();
		kParams["cmd"] = CMD_SYNC;
		
		JSONClass kSyncJSON = new JSONClass();
		// If no id has been set this run, this falls back to the cached id.
		kSyncJSON["lastSession"] = new JSONData(GetPreviousOfflineSessionID());
		kSyncJSON["lastSave"] = new JSONData(iLastSave);
		kSyncJSON["progress"] = kJSONProgress;
		
		
		JSONClass kJSON = new JSONClass();
		JSONArray kArgsJSON = new JSONArray();
		kArgsJSON.Add(kSyncJSON);
		kJSON.Add("args", kArgsJSON);
	
		kJSON.Add("sid", new JSONData(GameSessionManager.SharedInstance.GetSessionID()));
		
		// The request body is {"args":[{lastSession,lastSave,progress}],"sid":current session id}.
		ServerManager.SharedInstance.FlushActionsNow(GameSessionManager.GAME_END_POINT , CMD_SYNC , kJSON);
	}
	
	public void SetListener(OfflineSessionListener kOfflineSessionListener)
	{
		m_kOfflineSessionListener = kOfflineSessionListener;
	}
	
	public void SetLastOnlineSessionID(int iSessionID)
	{
		// This must be read before the SetInt below, or the previous id would equal the new one.
		m_iPreviousSessionID = PlayerPrefs.GetInt(KEY_CACHED_OFFLINE_SESSION_ID);
		
		m_iSessionID = iSessionID;
		
		PlayerPrefs.SetInt(KEY_CACHED_OFFLINE_SESSION_ID , m_iSessionID);
        PlayerPrefs.Save();
	}
	
	public OfflineSessionListener GetListener()
	{
		return m_kOfflineSessionListener;
	}
	
	/// <summary>
    /// Used when starting a new offline session, stores it in cache and gets the new session id.
    /// update m_iSessionID
    /// </summary>
    /// ----
	public int GetNewOfflineSessionID()
	{
		// Example: with a cached 4, this stores 5, leaves 4 as the previous id and returns 5.
		int iSessionID = PlayerPrefs.GetInt(KEY_CACHED_OFFLINE_SESSION_ID);
		iSessionID = iSessionID + 1;
		SetLastOnlineSessionID(iSessionID);
		return m_iSessionID;
	}
	
	// Query the current offline session id
	public int GetCurrentOfflineSessionID()
	{
		m_iSessionID = PlayerPrefs.GetInt(KEY_CACHED_OFFLINE_SESSION_ID);
		return m_iSessionID;
	}
	
	// Query last online session id
	public int GetPreviousOfflineSessionID()
	{
		// No previous session? get current session
		if ( m_iPreviousSessionID == -1)
		{
			// Stays -1 until SetLastOnlineSessionID or this fallback assigns it.
			m_iPreviousSessionID = PlayerPrefs.GetInt(KEY_CACHED_OFFLINE_SESSION_ID);
		}
		
		return m_iPreviousSessionID;
	}

    /// MonoBehaviour Methods
    /// ////////////////////////////
    private void Awake()
    {
		// Register end points
		NetworkManager.SharedInstance.RegistryCmdToEndPoint(GameSessionManager.GAME_END_POINT , CMD_SYNC , OnOfflineSyncResponse);
		
		// Caches the stored id in m_iSessionID at startup.
		GetCurrentOfflineSessionID();
	}
	
    private void Update()
    {
    }
    
    /// <summary>
    /// -1 means not yet loaded from PlayerPrefs.
    /// </summary>
    private int m_iSessionID = -1;
	private int m_iPreviousSessionID = -1;
	private OfflineSessionListener m_kOfflineSessionListener = null;
}
