/*
 * Runs the game server session and batches gameplay actions for sending. Initialise loads the
 * persisted keys, hooks up the Game Center callbacks and registers the merge and game endpoints
 * with the network layer. LogInToServer then picks fake, stored anonymous or fresh anonymous
 * authentication. Once logged in, SendGamePlayAction queues actions under m_kMutex. The per-frame
 * GamePlayActionsLogicUpdate counts down a min/max timer pair and calls FlushGamePlayActionsNow,
 * which packs the queue into one actionList command with sequential action ids. The Merge methods
 * send account-merge requests, and their responses come back through the registered callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;

public partial class GameSessionManager : MonoBehaviour
{	
	#region Public Functions
	/// <summary>
	/// Must run before anything else in the manager; the SharedInstance getter calls it once, right
	/// after creating the component. LoadKeys runs first so the persisted anonymous id, cancel flag
	/// and last merge-popup id are loaded before the Game Center listener is added.
	/// </summary>
	public void Initialise()
	{
		// The merge code lowercases this key to look up the anonymous id inside an account's
		// "mappings" object.
		m_strAnonymousPlatform = "game";
		LoadKeys();

		m_kGameCenterListener = new GameCenterDelegate(this);
		GameCenterManager.SharedInstance.AddGameCenterListener(m_kGameCenterListener);

		// One shared handler for these statuses; OnErrorCodeResponse logs out on most of them.
		NetworkManager.SharedInstance.RegistryErrorCodeCallBack(new int[]{ 400, 403, 404, 412, 423, 426, 440, 498, 500, 503 }, OnErrorCodeResponse);

		// Each merge endpoint is AES-encrypted, and the int array lists the response statuses that
		// its handler receives.
		NetworkManager.SharedInstance.RegistryEndPoint("/api/merge/c", 
		                                               NetworkManager.EPacketEncryption.E_ENCRYPTION_AES, 
		                                               new int[]{ 200, 201, 205, 300, 302, 400, 401, 403, 409 }, 
		                                               OnMergeResponse);
		NetworkManager.SharedInstance.RegistryEndPoint("/api/merge/d", 
		                                               NetworkManager.EPacketEncryption.E_ENCRYPTION_AES, 
		                                               new int[]{ 201 }, 
		                                               OnMergeXPlatformPass);
		NetworkManager.SharedInstance.RegistryEndPoint("/api/merge/e", 
		                                               NetworkManager.EPacketEncryption.E_ENCRYPTION_AES, 
		                                               new int[]{ 200, 205, 401, 403, 404, 409 }, 
		                                               OnMergeXPlatformResponse);

		// Non-production builds send /game unencrypted and production uses simple encryption.
		// GameSession_OnAuth may register it again from the server's gameplayActionsEncrypted
		// flag, with only 200 accepted.
		if (ServerManager.SharedInstance.GetServerConfig().m_eBuildEnvironment < CaletyConstants.eBuildEnvironments.BUILD_PRODUCTION)
		{
			NetworkManager.SharedInstance.RegistryEndPoint(GAME_END_POINT, 
			                                               NetworkManager.EPacketEncryption.E_ENCRYPTION_NONE, 
			                                               new int[]{ 200, 423 }, 
			                                               OnGameResponse);
		}
		else
		{
			NetworkManager.SharedInstance.RegistryEndPoint(GAME_END_POINT, 
			                                               NetworkManager.EPacketEncryption.E_ENCRYPTION_SIMPLE, 
			                                               new int[]{ 200, 423 }, 
			                                               OnGameResponse);
		}

		// Commands on /game are told apart by their cmd parameter, and after a 200 OnGameResponse
		// looks up these handlers by it.
		NetworkManager.SharedInstance.RegistryCmdToEndPoint(GAME_END_POINT, CMD_ACTIONSLIST, OnGamePlayActionsResponse);
		NetworkManager.SharedInstance.RegistryCmdToEndPoint(GAME_END_POINT, CMD_LOGIN, OnLoginActionResponse);
	}

	/// <summary>
	/// A non-empty fake id wins and is used for fake auth. Otherwise a stored anonymous id is
	/// reused. If none is stored, the server is asked to create one.
	/// </summary>
	public void LogInToServer(string strFakePlatformUserID = "")
	{
		if (strFakePlatformUserID.Length > 0)
		{
			m_strAnonymousPlatformUserID = strFakePlatformUserID;
			ServerManager.SharedInstance.RequestFakeAuth(m_strAnonymousPlatformUserID);
		}
		else if (!string.IsNullOrEmpty(m_strAnonymousPlatformUserID))
		{
			ServerManager.SharedInstance.SetNetworkPlatform("game");
			Debug.Log("authentication by anonymous platform: " + m_strAnonymousPlatformUserID);
			ServerManager.SharedInstance.Server_SendAuth(m_strAnonymousPlatformUserID, string.Empty);
		}
		else
		{
			ServerManager.SharedInstance.SetNetworkPlatform("game");
			Debug.Log("asking server for an user ID for authentication anonymous");
			ServerManager.SharedInstance.RequestAuth();
		}
	}

	/// <summary>
	/// The flag and the queue are cleared before the listener runs, so the listener sees a
	/// logged-out manager. Action ids restart at 1 for the next session. bLoginWasFailed only
	/// chooses which callback fires.
	/// </summary>
	public void LogOutFromServer(bool bLoginWasFailed = false)
	{
		m_bIsLogged = false;
		ClearGameActionsStack();

		if (m_kGameSessionListener != null)
		{
			if (bLoginWasFailed)
			{
				m_kGameSessionListener.onLogInFailed();
			}
			else
			{
				m_kGameSessionListener.onLogOutFromServer();
			}
		}

		ServerManager.SharedInstance.ResetSession();
		m_iActionId = 1;
	}

	/// <summary>
	/// At app start, a remembered declined-merge id or a remembered cancel stops the automatic
	/// login. An explicit call (bIsAppInit false) always goes ahead and clears the cancel flag in
	/// memory and in PlayerPrefs.
	/// </summary>
	public void LogInToGameCenter(bool bIsAppInit)
	{
		if (bIsAppInit && m_bLastMergePopupID.Length > 0)
		{
			return;
		}

		if (bIsAppInit && m_bIsGameCenterLoginCancelled)
		{
			return;
		}

		m_bGameCenterLoginProcessFinished = false;
		m_bIsGameCenterLoginCancelled = false;
		PlayerPrefs.SetInt(KEY_EXTERNAL_AUTH_CANCELLED, 0);
		PlayerPrefs.Save();

		// Authentication starts only when not already signed in. The delegate's callbacks set
		// m_bGameCenterLoginProcessFinished back to true.
		if (!GameCenterManager.SharedInstance.CheckIfAuthenticated())
		{
			GameCenterManager.SharedInstance.AuthenticateLocalPlayer();
		}
	}

	public void LogOutFromGameCenter()
	{
		if (GameCenterManager.SharedInstance.CheckIfAuthenticated())
		{
			GameCenterManager.SharedInstance.UnauthenticateLocalPlayer();
		}

		m_bGameCenterLoginProcessFinished = false;
	}

	/// <summary>
	/// Drops queued actions unsent and cancels any pending forced flush; the timers are left as
	/// they are.
	/// </summary>
	public void ClearGameActionsStack()
	{
		m_bForceSendAllNow = false;

		lock (m_kMutex)
		{
			m_kGamePlayActionsStack.Clear();
		}
	}

	/// <summary>
	/// Does nothing unless logged in, because uid and token come from login. The body is
	/// {targetPlatform, targetPlatformId, targetPlatformCredentials?, targetPlatformData?{name,
	/// alias:""}}, and the optional parts are added only when present. The result arrives in
	/// OnMergeResponse.
	/// </summary>
	public void MergeGameAccounts(string strTargetPlatform, string strTargetUserId, string strTargetUserName, JSONNode kPlatformTokenDataJSON)
	{
		if (IsLogged())
		{
			Dictionary<string, string> kParams = new Dictionary<string, string>();
			kParams["uid"] = m_strUID;
			kParams["token"] = m_strUserToken;

			JSONClass kBody = new JSONClass();
			kBody["targetPlatform"] = strTargetPlatform;
			kBody["targetPlatformId"] = strTargetUserId;

			if (kPlatformTokenDataJSON != null)
			{
				kBody["targetPlatformCredentials"] = kPlatformTokenDataJSON;
			}

			if (!string.IsNullOrEmpty(strTargetUserName))
			{
				JSONClass kPlatformData = new JSONClass();
				kPlatformData["name"] = StringUtils.EncodeNonAsciiCharacters(strTargetUserName);
				kPlatformData["alias"] = string.Empty;
				kBody["targetPlatformData"] = kPlatformData;
			}

			string strBody = kBody.ToString();
			ServerManager.SharedInstance.SendCommand("/api/merge/c", kParams, strBody);
		}
	}

	/// <summary>
	/// Asks the server for a temporary migration pass; OnMergeXPlatformPass hands it to the
	/// listener.
	/// </summary>
	public void MergeXPlatformRequestPass()
	{
		if (IsLogged())
		{
			Dictionary<string, string> kParams = new Dictionary<string, string>();
			kParams["uid"] = m_strUID;
			kParams["token"] = m_strUserToken;

			ServerManager.SharedInstance.SendCommand("/api/merge/d", kParams);
		}
	}

	/// <summary>
	/// Sends a pass obtained elsewhere together with this device's Game Center id and the token
	/// stored by OnGetGameCenterToken. Unlike the other merge calls it sends no uid/token params.
	/// The reply goes to OnMergeXPlatformResponse.
	/// </summary>
	public void MergeXPlatformSendPass(string pass)
	{
		if (IsLogged())
		{
			Dictionary<string, string> kParams = new Dictionary<string, string>();
			kParams["migrationPass"] = pass;
			kParams["targetPlatform"] = ServerManager.SharedInstance.GetServerConfig().m_strSocialPlatform;
			kParams["targetPlatformId"] = GameCenterManager.SharedInstance.GetUserId(false);
			kParams["targetPlatformToken"] = (string)m_kGameCenterTokenDataJSON;

			ServerManager.SharedInstance.SendCommand("/api/merge/e", kParams);
		}
	}

	/// <summary>
	/// On confirm, the anonymous id switches to the one captured from the 300 response, so the next
	/// login uses the online account. On decline, the current Game Center id is remembered so
	/// LogInToGameCenter and OnGetGameCenterToken skip the popup for that player, and Game Center
	/// is signed out.
	/// </summary>
	public void MergeConfirmAfterPopup(bool bConfirmed)
	{
		if (bConfirmed)
		{
			ResetMergePopupRestriction();
			m_strAnonymousPlatformUserID = m_strMergeMultipleChoiceAnonymousUserID;
			StoreCachedMergedSocialPlatform(EMergeType.E_MERGE_SELECTED_GC);
			SaveKeys();
		}
		else
		{
			m_bLastMergePopupID = GameCenterManager.SharedInstance.GetUserId(true);
			SaveKeys();
			GameCenterManager.SharedInstance.UnauthenticateLocalPlayer();
		}
	}

	public void ResetMergePopupRestriction()
	{
		m_bLastMergePopupID = string.Empty;
		SaveKeys();
	}

	/// <summary>
	/// Copies each string pair into a JSON object; null data gives an empty object.
	/// </summary>
	public void SendGamePlayAction(string strActionName, Dictionary<string, string> kActionData = null, bool bSendNow = false, bool bIsDebugAction = false)
	{
		JSONClass kJSONData = new JSONClass();
		
		if (kActionData != null)
		{
			foreach(string strKey in kActionData.Keys)
			{
				kJSONData[strKey] = kActionData[strKey];
			}
		}
		
		SendGamePlayActionInJSON(strActionName, kJSONData, bSendNow, bIsDebugAction);
	}
	
	/// <summary>
	/// Nothing is queued when logged out or when bIsDebugAction is true. m_iSeconds is whole
	/// seconds since login, so 65,400 ms elapsed gives 65.
	/// </summary>
	public void SendGamePlayActionInJSON(string strActionName, JSONClass kActionData = null, bool bSendNow = false, bool bIsDebugAction = false)
	{
		if (!IsLogged())
		{
			return;
		}

		if (kActionData == null)
		{
			kActionData = new JSONClass();
		}
		
		ActionsStack kActionData4Stack;
		kActionData4Stack.m_strAction = strActionName;
		kActionData4Stack.m_kDatas = kActionData;
        kActionData4Stack.m_iSeconds = (ServerManager.SharedInstance.GetCurrentTimeMillis() - m_iCurrentTimeMillisOnLogin) / 1000;
		
		if (!bIsDebugAction)
		{
			lock (m_kMutex)
			{
				// The first action into an idle queue starts both windows (2 s min, 7 s max).
				// While the max window runs, each action raises min back to at least 2 s, so
				// bursts are batched; afterwards new actions no longer extend it. Trace: actions
				// at 0 s and 6.9 s give a flush at 8.9 s. An action at 7.5 s leaves min alone, so
				// the flush still comes at 8.9 s.
				if (m_kGamePlayActionsStack.Count == 0 && m_iCacheUpdatesMinTimer == 0)
				{
					m_iCacheUpdatesMinTimer = STACK_ACTIONS_MIN_TIME;
					m_iCacheUpdatesMaxTimer = STACK_ACTIONS_MAX_TIME;
				}
				else if (m_iCacheUpdatesMaxTimer > 0)
				{
					m_iCacheUpdatesMinTimer = Mathf.Max(m_iCacheUpdatesMinTimer, STACK_ACTIONS_MIN_TIME);
				}
				
				m_kGamePlayActionsStack.Add(kActionData4Stack);
				
				// Forces a flush on the next Update rather than sending right away.
				if (bSendNow)
				{
					m_bForceSendAllNow = true;
				}
			}
		}
	}
	#endregion
	
	#region Private Functions
	/// <summary>
	/// Called every frame from Update. Both timers count down and clamp at 0. Expiry of the min
	/// timer, or a bSendNow request, triggers a flush. If actions were queued between the flush and
	/// the check below, min is raised to 2 s so they go in a later batch.
	/// </summary>
	private void GamePlayActionsLogicUpdate()
	{
		// At 60 fps deltaTime is about 0.0167 s, giving 16 ms, so the 2000 ms window ends after
		// about 125 frames.
		int iDeltaMS = (int)(Time.deltaTime*1000);

		if (m_iCacheUpdatesMaxTimer > 0)
		{
			if ((m_iCacheUpdatesMaxTimer -= iDeltaMS) <= 0)
			{
				m_iCacheUpdatesMaxTimer = 0;
			}
		}
		
		if (m_iCacheUpdatesMinTimer > 0)
		{
			if ((m_iCacheUpdatesMinTimer -= iDeltaMS) <= 0)
			{
				m_iCacheUpdatesMinTimer = 0;
				m_bForceSendAllNow = true;
			}
		}
		
		if (m_bForceSendAllNow)
		{
			m_bForceSendAllNow = false;
			FlushGamePlayActionsNow();
			
			lock (m_kMutex)
			{
				if (m_kGamePlayActionsStack.Count == 0)
				{
					m_iCacheUpdatesMinTimer = 0;
				}
				else
				{
					m_iCacheUpdatesMinTimer = Mathf.Max(m_iCacheUpdatesMinTimer, STACK_ACTIONS_MIN_TIME);
				}
			}
		}
	}
	
	/// <summary>
	/// The empty check and the build use separate lock sections, so the build works on whatever is
	/// queued at that moment.
	/// </summary>
	private void FlushGamePlayActionsNow()
	{
		// Send cached actions into the server, and flush the cache. this works best if this function is called from the main thread
		// Packs the array of commands into server message and clears up the buffer
		bool bNoActionsOnStack = false;
		lock (m_kMutex)
		{
			if (m_kGamePlayActionsStack.Count == 0)
			{
				bNoActionsOnStack = true;
			}
		}
		
		if (bNoActionsOnStack)
		{
			// No actions to flush
			return;
		}
		
		int iActionCount = 0;
		// Generate commands list
		lock (m_kMutex)
		{
            // The copy is taken first because GenerateActionList clears the list it is given by
            // ref. Example: with m_iActionId 5 and three actions, the batch gets aid 5, 6, 7 and
            // m_iActionId becomes 8.
            List<ActionsStack> kDebugActionsStack = new List<ActionsStack>(m_kGamePlayActionsStack);
            JSONNode kActionListJSON = GenerateActionList(m_iActionId, ref m_kGamePlayActionsStack, false, ref iActionCount);
            JSONNode kActionListJSONDebug = null;

            // With messaging tracking on, a second list is built from the copy in debug mode,
            // where "debug/" actions carry no aid.
            if (ServerManager.SharedInstance.GetServerConfig().m_bUseMessagingTracking)
            {
                int iActionDebugCount = 0;
                kActionListJSONDebug = GenerateActionList(m_iActionId, ref kDebugActionsStack, true, ref iActionDebugCount);
            }
		
			m_iActionId += iActionCount;
			m_iActionId += m_kGamePlayActionsStack.Count;

			// Building, sending and clearing all happen under one lock, so no action can be queued
			// in between.
			ServerManager.SharedInstance.FlushActionsNow(GAME_END_POINT, CMD_ACTIONSLIST, kActionListJSON, kActionListJSONDebug);
			
			m_kGamePlayActionsStack.Clear();
		}
		
		m_iCacheUpdatesMinTimer = 0;
	}


	/// <summary>
	/// Sends pending actions and makes the server manager process its commands at once, for a pause
	/// or close where no further Update may run. Does nothing when logged out or when the queue is
	/// empty.
	/// </summary>
	public void FlushAllGamePlayActions()
	{
		// Called when the application is moving into the background or is closed. This is the graceful way to kill the app where it attempts to send the last commands
        bool bHasActions = false;
        lock (m_kMutex)
		{
			if (m_kGamePlayActionsStack.Count > 0)
			{
				bHasActions = true;
			}
		}
	
        if (IsLogged() && bHasActions)
		{
			FlushGamePlayActionsNow();
			ServerManager.SharedInstance.CommandsLogicUpdate(true);
		}
	}

	/// <summary>
	/// Builds {"sid": session id, "args": [{aid?, action, args}, ...]}. The aid is iAID plus the
	/// running count, so the ids are contiguous. In debug mode, entries starting with "debug/" get
	/// no aid and use up no number. Clears the list it is given.
	/// </summary>
	private JSONNode GenerateActionList(int iAID, ref List<ActionsStack> kActionsStack, bool bHasDebugActions, ref int iActionCount)
	{
		JSONNode kGASData = new JSONClass();

		// Session ID
		kGASData.Add("sid", new JSONData(GetSessionID()));

		// Array args
		JSONArray kGASArr = new JSONArray();

		for (int i=0; i<kActionsStack.Count; ++i)
		{
			JSONNode kData = new JSONClass();
			
			ActionsStack stack = (ActionsStack)kActionsStack[i];

            if (!bHasDebugActions || !stack.m_strAction.StartsWith("debug/"))
            {
			    kData["aid"] = new JSONData(iAID + iActionCount);

                iActionCount++;
            }

			kData["action"] = stack.m_strAction;
			kData["args"] = stack.m_kDatas;
			
			kGASArr.Add(kData);
		}
		
		kActionsStack.Clear();
		
		kGASData.Add("args", kGASArr);

		return kGASData;
	}
    #endregion
}
