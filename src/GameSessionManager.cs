using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
using Facebook.Unity;

public partial class GameSessionManager : MonoBehaviour
{
	private GameCenterDelegate	m_kGameCenterListener;
	private GameSessionListener	m_kGameSessionListener;
	
	/// <summary>
	/// Set only on the creation path below, which also runs Initialise, so endpoint and listener
	/// registration happen once per created instance.
	/// </summary>
	public static GameSessionManager s_pInstance;
	
	public static GameSessionManager SharedInstance 
	{
		get
		{
			if(s_pInstance == null)
			{
				s_pInstance = GameContext.AddMainComponent<GameSessionManager>();
				s_pInstance.Initialise();
			}
			
			return s_pInstance;
		}
	}

	
	#region NetworkManager
	
	// Static
	public static readonly string	GAME_END_POINT		= "/game";
	public static readonly string	CMD_LOGIN			= "login";
	public static readonly string	CMD_ACTIONSLIST		= "actionList";

	// -----------------------------------------------
	// OnResponse functions
	private bool OnErrorCodeResponse(string strResponse, string strCmd, int iResponseCode)
	{
        Debug.Log("NET OnErrorCodeResponse strResponse: " + strResponse);
        string strLog = "NET OnErrorCodeResponse: ";
		strLog += "\n\tiResponseCode: " + iResponseCode;

        int iInternalResponseCode = -1;
		
		JSONNode kRes = JSON.Parse(strResponse);
		if (kRes != null)
		{
            JSONNode kJsonIResponseCode = kRes["error"]["response_code"];
            if (kJsonIResponseCode != null)
            {
                iInternalResponseCode = kJsonIResponseCode.AsInt;
            }

            strLog += "\tiInternalResponseCode: " + iInternalResponseCode;

            if (kRes["error"]["error_data"].ContainsKey("report"))
            {
                bool reportNeeded = kRes["error"]["error_data"]["report"].AsBool;

                // The error report is only flushed when the server asked for it and messaging
                // tracking is on; the HTTP code is passed along.
                if (reportNeeded && ServerManager.SharedInstance.GetServerConfig().m_bUseMessagingTracking)
                {
                    ServerMessageTraceManager.SharedInstance.FlushToServer(iResponseCode);
                }
            }
		}
        else
        {
            iInternalResponseCode = 63;
        }

		switch (iResponseCode)
		{
		case 403:
            // The listener hears about the blacklist before LogOutFromServer fires its own
            // onLogOutFromServer callback. Any other 403 logs out without that notice.
            if (iInternalResponseCode == 1337)
            {
                strLog += "\terror desc: USER_IS_BLACKLISTED";

                if (m_kGameSessionListener != null)
                {
                    m_kGameSessionListener.onUserBlackListed();
                }

                LogOutFromServer();
            }
            else
            {
                LogOutFromServer();
            }
			
			break;
        // 423 is only logged here; no logout and no callback.
        case 423:
            strLog += "\terror desc: SESSION_LOCK_ERROR";
		    break;
        case 426:
            strLog += "\terror desc: WRONG_APP_VERSION";
		    
            if (m_kGameSessionListener != null)
            {
                m_kGameSessionListener.onNewAppVersionNeeded();
            }
		    break;
		case 503:
			strLog += "\terror desc: MAINTENANCE_MODE";
			
			if(m_kGameSessionListener != null)
            {
				m_kGameSessionListener.onShowMaintenanceMode();
			}
			break;
		case 511:
			break;
		// Of the registered codes, 400, 404, 412, 440, 498 and 500 land here and end the session.
		default:
			// Elsewhere, Login out from server
			LogOutFromServer();
            break;
		}
		
		Debug.Log(strLog);
		return true;
	}
	
	
	/// <summary>
	/// Each entry in data.res is reported on its own. An entry with a "status" field is a failure
	/// with that code; without one it is a success carrying "ares" as JSON text, or an empty string
	/// when "ares" is absent. Always returns true.
	/// </summary>
	private bool OnGamePlayActionsResponse(string strResponse, string strCmd, int iResponseCode)
	{
		JSONNode kRes = JSON.Parse(strResponse);
		if (kRes != null)
		{
			if (iResponseCode == 200)
			{
				JSONNode kDataJson = kRes["data"];
				JSONArray kResponseActions = kDataJson["res"].AsArray;
				
				if (kResponseActions.Count > 0)
				{
					foreach( JSONNode kRespData in kResponseActions.Childs )
					{
						string strActionName = (string)kRespData["action"];
						
						int iStatusCode=-1;
						if (kRespData["status"] != null)
						{
							iStatusCode = kRespData["status"].AsInt;
						}
						
						string strADataJSON=string.Empty;
						if (kRespData["ares"] != null)
						{
							JSONNode kAData = kRespData["ares"];
							strADataJSON = kAData.ToString();
						}
						
						if (m_kGameSessionListener != null)
						{
							// -1 stands for "no status field", so a server status of exactly -1
							// would also be treated as success.
							if (iStatusCode != -1)
							{
								m_kGameSessionListener.onGamePlayActionFailed(strActionName, iStatusCode);
							}
							else
							{
								m_kGameSessionListener.onGamePlayActionProcessed(strActionName, strADataJSON);
							}
						}
					}
				}
				
				if (ServerManager.SharedInstance.GetServerConfig().m_bUseMessagingTracking && 
				    ServerManager.SharedInstance.GetServerConfig().m_bAllowSendDebugActionsInWarningReports)
				{
					// "warning" must be "true" or "false" when present; any other non-empty text
					// makes bool.Parse throw.
					if (!string.IsNullOrEmpty((string)kDataJson["warning"]) && bool.Parse((string)kDataJson["warning"]))
					{
						ServerMessageTraceManager.SharedInstance.FlushToServer(200);
					}
				}
				
			}
            else
            {
                // A non-200 reply to the batch drops every action still queued before logging out,
                // so nothing from the old session is sent later.
                lock (m_kMutex)
                {
                    m_kGamePlayActionsStack.Clear();
                }
			    SharedInstance.LogOutFromServer(); // If error we return to login screen
            }
		}
		
		return true;
	}
	
	
	/// <summary>
	/// 200 replies are routed by the "cmd" query parameter of strCmd to the handler registered for
	/// it, e.g. "login" or "actionList"; that handler's return value is ignored. Returns false only
	/// when a login command fails, true otherwise.
	/// </summary>
	private bool OnGameResponse(string strResponse, string strCmd, int iResponseCode)
	{
		JSONNode kRes = JSON.Parse(strResponse);
		if (kRes != null)
		{
			switch (iResponseCode)
			{
			case 200:
				
                if (ServerManager.SharedInstance.GetServerConfig().m_bUseMessagingTracking)
                {
                    ServerMessageTraceManager.SharedInstance.AddMessage(kRes, true);
                }

                Dictionary<string, string> dataList = StringUtils.GetURLParams(strCmd);
				if (dataList.ContainsKey("cmd") && 
				    dataList["cmd"] != null)
				{
					NetworkManager.OnResponse pOnGameCommandResponse = 
						NetworkManager.SharedInstance.GetRegisteredCmd(GAME_END_POINT, dataList["cmd"]);
					
					if (pOnGameCommandResponse != null)
					{
                        pOnGameCommandResponse(strResponse, strCmd, iResponseCode);
					}
				}
				break;
			// 423 on this endpoint means an account conflict rather than the session-lock message
			// logged in OnErrorCodeResponse.
			case 423:
				if (m_kGameSessionListener != null)
                {
					m_kGameSessionListener.onShowAccountsConflict();
				}
				break;
			default:
                bool forceErrorManagement = false;

                Dictionary<string, string> qsList = StringUtils.GetURLParams(strCmd);
                // A failing login always logs out with bLoginWasFailed, so the listener gets
                // onLogInFailed instead of onLogOutFromServer.
                if (qsList.ContainsKey("cmd") && qsList["cmd"] != null &&
                    qsList["cmd"].CompareTo(GameSessionManager.CMD_LOGIN) == 0)
                {
                    forceErrorManagement = true;
                }

                if (forceErrorManagement)
                {
                    SharedInstance.LogOutFromServer(forceErrorManagement); // If error we return to login screen
                }
                else
                {
                    // For other commands, when the network layer reports the server as down, the
                    // session is kept and only the lost-connection prompt is shown.
                    if (NetworkManager.SharedInstance.IsServerDownReportingNeeded())
                    {
				        if (m_kGameSessionListener != null)
                        {
					        m_kGameSessionListener.onShowLostConnection();
				        }
                    }
                    else
                    {
                        SharedInstance.LogOutFromServer(forceErrorManagement); // If error we return to login screen
                    }
                }

                if (forceErrorManagement)
                {
                    return false;
                }
				break;
			}
		}
		
		return true;
	}

	
	/// <summary>
	/// Stores the session ID and user token from data.sid and data.res.token. Always returns false,
	/// also on success.
	/// </summary>
	private bool OnLoginActionResponse(string strResponse, string strCmd, int iResponseCode)
	{
		JSONNode kRes = JSON.Parse(strResponse);
		if (kRes != null)
		{
			if (ServerManager.SharedInstance.GetServerConfig().m_bUseMessagingTracking)
			{
				ServerMessageTraceManager.SharedInstance.AddMessage(kRes, true);
			}
			
			if (iResponseCode == 200)
			{
				JSONNode kData = kRes["data"];
				
				SharedInstance.GameSession_OnLogInToServer(kData["sid"].AsInt, (string)kData["res"]["token"]);
				
				if (ServerManager.SharedInstance.GetServerConfig().m_bUseMessagingTracking && 
				    ServerManager.SharedInstance.GetServerConfig().m_bAllowSendDebugActionsInWarningReports)
                {
					// Unlike the actions-list reply, the warning flag is read one level deeper,
					// from data.data.warning.
					JSONNode kDataJson = kData["data"];
					if (kDataJson != null)
                    {
						if (!string.IsNullOrEmpty((string)kDataJson["warning"]) && bool.Parse((string)kDataJson["warning"]))
                        {
							ServerMessageTraceManager.SharedInstance.FlushToServer(200);
						}
					}
				}
			}
		}
		
		return false;
	}

    /// <summary>
    /// Handles the codes registered for /api/merge/c in Initialise; other codes do nothing here.
    /// </summary>
    bool OnMergeResponse(string strResponse, string strCmd, int iResponseCode)
    {
        Debug.Log("OnMergeResponse statusCode=" + iResponseCode);

        switch (iResponseCode)
        {
        case 200:
        case 201:
        case 205:
        {
            // 200: you already play with this identity. this is the last session
            // 205: you already play with this other identity, we need to restart
            // the app to make it the active identity
            // 201: No progress on accounts. You can safely switch accounts.

            StoreCachedMergedSocialPlatform(EMergeType.E_MERGE_DIRECT);

            if (m_kGameSessionListener != null)
            {
                m_kGameSessionListener.onMergeSucceeded();
            }
        }
            break;
        case 300:
        {
            // you have 2 characters (accounts) one of them is competing with you. Do you want to merge them?

            JSONNode kJSONData = JSON.Parse(strResponse);
            GameSession_OnMergeResponse300(kJSONData);
        }
            break;
        case 302:
        {
            // does the player want to switch accounts to the games previous session? this is a request from the game server

            JSONNode kJSONData = JSON.Parse(strResponse);
            GameSession_OnMergeResponse302(kJSONData);
        }
            break;
        case 401:
            // Unauthorized: Access is denied due to a failed merge authentication
            // Technically speaking, client already has a GC token, but the server don't have that merged,
            // since the client got the token, we just unauth client and re-auth to get new token with 
            // server merge platform setttings
            GameCenterManager.SharedInstance.UnauthenticateLocalPlayer();
            GameCenterManager.SharedInstance.AuthenticateLocalPlayer();
            break;
        case 400:
        case 403:
            // 400: the current identity is already merged
            // 403: you are already merged with this authenticated identity
            
            if (m_kGameSessionListener != null)
            {
                m_kGameSessionListener.onMergeFailed();
            }
            break;
        case 409:
            // you have an account without progress on it and a progress account
            
            if (m_kGameSessionListener != null)
            {
                // onMergeFailed is always sent before the popup request, so the listener sees the
                // failure first.
                m_kGameSessionListener.onMergeFailed();

                m_kGameSessionListener.onMergeShowPopupNeeded(CaletyConstants.PopupMergeType.POPUP_MERGE_DIFFERENT_GAMECENTER_ACOUNT_WITHOUT_PROGRESS, null, null);
            }
            break;
        default:
            break;
        }

        return false; // Stop propagation cos NetworkManager::onResponse already handled generics errors
    }

    /// <summary>
    /// Registered only for 201. The "pass" value is handed to the listener as is.
    /// </summary>
    bool OnMergeXPlatformPass(string strResponse, string strCmd, int iResponseCode)
    {
        // 201 OK the temporal pass has been created

        JSONNode kJSONData = JSON.Parse(strResponse);
        string pass = (string)kJSONData["pass"];

        if (m_kGameSessionListener != null)
        {
            m_kGameSessionListener.onMergeXPlatformPass(pass);
        }

        return false; // Stop propagation cos NetworkManager::onResponse already handled generics errors
    }

    /// <summary>
    /// 200 and 409 are registered for this endpoint but reach no listener callback.
    /// </summary>
    bool OnMergeXPlatformResponse(string strResponse, string strCmd, int iResponseCode)
    {
        if (m_kGameSessionListener != null)
        {
            if (iResponseCode == 205)
            {
                JSONNode kJSONData = JSON.Parse(strResponse);
                JSONClass log = kJSONData["loginWith"].AsObject;

                // The first key of "loginWith" is taken as the platform and its value as that
                // platform's user ID, e.g. {"loginWith":{"x":"123"}} gives "x" and "123".
                var array = log.GetKeys();

                string platform = array[0].ToString();
                string platformUserId = (string)log[platform];

                m_kGameSessionListener.onMergeXPlatformSucceeded(platform, platformUserId);
            }
            else if (iResponseCode == 401)
            {
                // 401 UNAUTHORIZED the pass is not valid or doesn't correspond to the principal identity
                m_kGameSessionListener.onMergeXPlatformFailed();
            }
            else if (iResponseCode == 403)
            {
                // 403 FORBIDDEN A merge occurred between these identities (perhaps on the other device)
                m_kGameSessionListener.onMergeXPlatformFailed();
            }
            else if (iResponseCode == 404)
            {
                m_kGameSessionListener.onMergeXPlatformFailed();
            }
        }

        return false; // Stop propagation cos NetworkManager::onResponse already handled generics errors
    }
	
	#endregion

    #region GameCenter

    /// <summary>
    /// The token is stored before any check, so ProcessMergeAccounts can use it later even when no
    /// merge is started here.
    /// </summary>
    public void OnGetGameCenterToken(JSONNode kGameCenterTokenDataJSON)
    {
        m_kGameCenterTokenDataJSON = kGameCenterTokenDataJSON;
        Debug.Log("[ GameSessionManager ] OnGetGameCenterToken External Authenticated. \nauthenticated: " + GameCenterManager.SharedInstance.CheckIfAuthenticated() + "\naccess token received: " + (m_kGameCenterTokenDataJSON != null));
        
        // At this point the GameCenter User is authenticated on the device, but
        // the game doesn't know about that, it only LOGGED IN to the game server.
        // We need check and merge both accounts (anonymous and GameCenter account)
        if (GameCenterManager.SharedInstance.CheckIfAuthenticated())
        {
            Debug.Log("[ GameSessionManager ] OnGetGameCenterToken: " + m_strCurrentGameCenterPlayerID + " != " + GameCenterManager.SharedInstance.GetUserId(false) + "   " + m_bLastMergePopupID);
            // Before start the merge, if the current user if different with previous logged into GC, we need to re-login into the game server
            // using a game userId or the GameCenter userId.
            // This is for multiple users on the device with GC. First logged player will log into GC and server. When the game restarts
            // only first player will be logged into server, unless we do it manually.
            m_strCurrentGameCenterPlayerID = GameCenterManager.SharedInstance.GetUserId(false);
            
            bool bShowMergePopup = true;

            // Check if we already asked for GC before and have social platform as Google on previous popup:
            // This player already have google play games social platform and don't want to do any merge popup. 
            // If the player login again on the game but don't logout from google play games, we don't need to ask again
            if (ServerManager.SharedInstance.GetServerConfig().m_strSocialPlatform == CaletyConstants.SOCIAL_PLATFORM_ANDROID_GOOGLE ||
                ServerManager.SharedInstance.GetServerConfig().m_strSocialPlatform == CaletyConstants.SOCIAL_PLATFORM_ANDROID_AMAZON ||
                ServerManager.SharedInstance.GetServerConfig().m_strSocialPlatform == CaletyConstants.SOCIAL_PLATFORM_IOS_GAMECENTER)
            {
                if (m_bLastMergePopupID.Length > 0)
                {
                    if (GameCenterManager.SharedInstance.GetUserId(false).CompareTo(m_bLastMergePopupID) == 0)
                    {
                        bShowMergePopup = false;

                        // On this way we need to log out to avoid to stuck on login in google play games screen
                        GameCenterManager.SharedInstance.UnauthenticateLocalPlayer();
                    }
                    else
                    {
                        ResetMergePopupRestriction();
                    }
                }
            }

            Debug.Log("[ GameSessionManager ] OnGetGameCenterToken: bShowMergePopup: " + bShowMergePopup);
            if (bShowMergePopup)
            {
                ProcessMergeAccounts();
            }
        }
    }

    /// <summary>
    /// Needs a non-empty user ID, a non-empty user name and a stored platform token. True means a
    /// merge request was attempted; MergeGameAccounts still drops it when not logged in.
    /// </summary>
    public bool ProcessMergeAccounts(bool bForceUnAutenticatedPlayerInfo = false)
    {
        string strGameCenterUserId = GameCenterManager.SharedInstance.GetUserId(bForceUnAutenticatedPlayerInfo);
        string strGameCenterUserName = GameCenterManager.SharedInstance.GetUserName(bForceUnAutenticatedPlayerInfo);
        Debug.Log("ProcessMergeAccounts: " + strGameCenterUserId + " " + strGameCenterUserName);
        if (strGameCenterUserId.Length > 0 && strGameCenterUserName.Length > 0 && m_kGameCenterTokenDataJSON != null)
        {
            MergeGameAccounts(ServerManager.SharedInstance.GetServerConfig().m_strSocialPlatform,
                              strGameCenterUserId,
                              strGameCenterUserName,
                              m_kGameCenterTokenDataJSON);

            return true;
        }

        return false;
    }

    public void ResetGameCenterCancelState()
    {
        m_bIsGameCenterLoginCancelled = false;
        ResetMergePopupRestriction();
    }

    /// <summary>
    /// Clears the cancel flag and the declined-popup ID first, so the next token received leads to
    /// a merge popup again.
    /// </summary>
    public void ProcessGameCenterSettingsButton()
    {
        ResetGameCenterCancelState();

        if (GameCenterManager.SharedInstance.CheckIfAuthenticated())
        {
            GameCenterManager.SharedInstance.LaunchGameCenterApp(false);
        }
        else
        {
            // When no merge can be built even from unauthenticated player info, the authenticating
            // state is reset before the platform app is opened.
            if (!ProcessMergeAccounts(true))
            {
                GameCenterManager.SharedInstance.ResetAuthenticatingState();
                GameCenterManager.SharedInstance.LaunchGameCenterApp(false);
            }
        }
    }
    #endregion


    #region Custom Functions
    // Public General Functions
    public void GameSession_OnAuth(JSONNode kResponse)
	{
        Debug.Log("onAuth network.platform=" + ServerManager.SharedInstance.GetNetworkPlatform() + " anonymousPlatformUserId=" + m_strAnonymousPlatformUserID);
	    
	    m_strUID = (string)kResponse["uid"];
        
        Dictionary<string,string> kExtraHeaders = new Dictionary<string, string>();
        
        if (IsLogged())
        {
            LogOutFromServer();
        }
        ClearGameActionsStack();
        
        JSONNode config = kResponse["config"].AsObject;
        if (config != null)
        {
            // This registration lists only 200, whereas Initialise also lists 423 for the same
            // endpoint.
            if (config.ContainsKey("gameplayActionsEncrypted"))
            {
                bool gameplayActionsEncrypted = config["gameplayActionsEncrypted"].AsBool;
                if (gameplayActionsEncrypted)
                {
                    NetworkManager.SharedInstance.RegistryEndPoint(GAME_END_POINT, 
                                                                   NetworkManager.EPacketEncryption.E_ENCRYPTION_SIMPLE, 
                                                                   new int[]{ 200 }, 
                                                                   OnGameResponse);
                }
                else
                {
                    NetworkManager.SharedInstance.RegistryEndPoint(GAME_END_POINT, 
                                                                   NetworkManager.EPacketEncryption.E_ENCRYPTION_NONE, 
                                                                   new int[]{ 200 }, 
                                                                   OnGameResponse);
                }
            }
        }
        
        ServerManager.SharedInstance.Server_SendLogin(GAME_END_POINT, m_strUID, kExtraHeaders, (string)kResponse["token"]);
	}

	
	/// <summary>
	/// The login time recorded here is the base for the seconds stamped on each queued action.
	/// Signatures are reset before the session is marked as logged in and the listener is told.
	/// </summary>
	public void GameSession_OnLogInToServer(int iSessionID, string strUserToken)
	{
		m_iSessionId = iSessionID;
		m_strUserToken = strUserToken;

        Debug.Log("Token received from login");
		m_iCurrentTimeMillisOnLogin = ServerManager.SharedInstance.GetCurrentTimeMillis();
		Debug.Log("GameSession_OnLogInToServer m_strAnonymousPlatformUserID = " + m_strAnonymousPlatformUserID);
		
		ServerManager.SharedInstance.ForceCmdSignatureReset();
		m_bIsLogged = true;
		
		// Call back to listener
		if (m_kGameSessionListener != null)
        {
			m_kGameSessionListener.onLogInToServer();
		}
	}

	/// <summary>
	/// Each key of the response is a user ID. An entry whose key is not the current UID and has
	/// "mappings" is the online account; its mapping for the anonymous platform is the UID used if
	/// the player confirms. Otherwise an entry with "lastSession" is the local account. If several
	/// entries match, the last one wins.
	/// </summary>
	private void GameSession_OnMergeResponse300(JSONNode kJSONData)
    {
        m_strMergeMultipleChoiceAnonymousUserID = string.Empty;
        m_kMergeMultipleChoicesObject = kJSONData.AsObject;
        m_kMergeLocalAccount = null;
        m_kMergeOnlineAccount = null;

        Debug.Log("OnMergeResponse response 300 : " + kJSONData.ToString());
        foreach (KeyValuePair<string, JSONNode> kKeyValue in m_kMergeMultipleChoicesObject.m_Dict)
        {
            if (kKeyValue.Key != m_strUID && kKeyValue.Value["mappings"] != null)
            {
                Debug.Log("m_kMergeOnlineAccount: " + kKeyValue.Key + " " + kKeyValue.Value.ToString());
                // Reparsed from its text, so the stored account is a separate node from the
                // response.
                m_kMergeOnlineAccount = JSONNode.Parse(kKeyValue.Value.ToString());

                JSONClass kMappings = kKeyValue.Value["mappings"].AsObject;
                m_strMergeMultipleChoiceAnonymousUserID = (string)kMappings[m_strAnonymousPlatform.ToLower()];
                if (m_strMergeMultipleChoiceAnonymousUserID == null)
                {
                    m_strMergeMultipleChoiceAnonymousUserID = string.Empty;
                }
            }
            else if (kKeyValue.Value["lastSession"] != null)
            {
                Debug.Log("m_kMergeLocalAccount: " + kKeyValue.Key + " " + kKeyValue.Value.ToString());
                m_kMergeLocalAccount = JSONNode.Parse(kKeyValue.Value.ToString());
            }
        }
        
        // Call back to listener
        if (m_kGameSessionListener != null)
        {
            bool bIsNewAccount = false;
            if (ServerManager.SharedInstance.GetServerAuthBConfig() != null)
            {
                // A new account has no local progress worth offering, so the popup shows only the
                // online account.
                bIsNewAccount = ServerManager.SharedInstance.GetServerAuthBConfig()["new"].AsBool;
            }
            
            if (!bIsNewAccount)
            {
                m_kGameSessionListener.onMergeShowPopupNeeded(CaletyConstants.PopupMergeType.POPUP_MERGE_LOCAL_OR_ONLINE_ACCOUNTS, 
                                                              m_kMergeLocalAccount, 
                                                              m_kMergeOnlineAccount);
            }
            else
            {
                m_kGameSessionListener.onMergeShowPopupNeeded(CaletyConstants.PopupMergeType.POPUP_MERGE_DIFFERENT_GAMECENTER_ACOUNT_WITH_PROGRESS, 
                                                              null,
                                                              m_kMergeOnlineAccount);
            }
        }
	}
	
	private void GameSession_OnMergeResponse302(JSONNode kJSONData)
	{
		m_kMergeOnlineAccount = JSONNode.Parse(kJSONData.ToString());

        // Call back to listener
		if (m_kGameSessionListener != null)
        {
            m_kGameSessionListener.onMergeShowPopupNeeded(CaletyConstants.PopupMergeType.POPUP_MERGE_DIFFERENT_GAMECENTER_ACOUNT_WITH_PROGRESS, 
                                                          null, 
                                                          m_kMergeOnlineAccount);
		}
	}

    /// <summary>
    /// Missing keys read as an empty string or 0, so a fresh install starts with no anonymous ID,
    /// no cancel flag and no declined popup.
    /// </summary>
    private void LoadKeys()
    {
        m_strAnonymousPlatformUserID = PlayerPrefs.GetString(KEY_ANONYMOUS_PLATFORM_USER_ID);

        // This variable is in PlayerPrefs because we need to know when device restarts if the player cancelled
        // GC login or not
        m_bIsGameCenterLoginCancelled = (PlayerPrefs.GetInt(KEY_EXTERNAL_AUTH_CANCELLED) == 1) ? true : false;

        // This variable is in PlayerPrefs because we need to know when device restarts if the player cancelled
        // Merge dialog (POPUP_MERGE_DIFFERENT_GAMECENTER_ACOUNT_WITH_PROGRESS)
        m_bLastMergePopupID = PlayerPrefs.GetString(KEY_LAST_MERGE_POPUP_ID, string.Empty);
    }

    private void SaveKeys()
    {
        PlayerPrefs.SetString(KEY_ANONYMOUS_PLATFORM_USER_ID, m_strAnonymousPlatformUserID);
        
        if (m_bIsGameCenterLoginCancelled)
        {
            PlayerPrefs.SetInt(KEY_EXTERNAL_AUTH_CANCELLED, 1);
        }
        else
        {
            PlayerPrefs.SetInt(KEY_EXTERNAL_AUTH_CANCELLED, 0);
        }

        PlayerPrefs.SetString(KEY_LAST_MERGE_POPUP_ID, m_bLastMergePopupID);
        
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Merge.SocialPlatform is not removed, and the in-memory fields are unchanged, so a later
    /// SaveKeys writes them back.
    /// </summary>
    public static void RemoveKeys()
    {
        PlayerPrefs.DeleteKey(KEY_ANONYMOUS_PLATFORM_USER_ID);
        PlayerPrefs.DeleteKey(KEY_EXTERNAL_AUTH_CANCELLED);
        PlayerPrefs.DeleteKey(KEY_LAST_MERGE_POPUP_ID);

        PlayerPrefs.Save();
    }
    #endregion
}
