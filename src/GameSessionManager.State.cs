/*
 * Holds the session manager's state, accessors and Unity hooks, plus the Game Center adapter. The
 * game overrides the no-op listener class and installs it with SetListener; calls on it are
 * guarded by null checks. Update drives the action-batching timers and OnApplicationPause(true)
 * flushes pending actions. GameCenterDelegate forwards Game Center events to the listener, and on
 * a token it passes control to OnGetGameCenterToken to start merging. Anonymous-user and
 * merge-popup state is persisted under the PlayerPrefs keys declared here.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using System;

public partial class GameSessionManager : MonoBehaviour
{	
	/// <summary>
	/// Stored with the tracking manager: DIRECT after a successful merge response, NEW_USER_WITH_GC
	/// when the online account's id is adopted, SELECTED_GC when the player confirms the merge
	/// popup.
	/// </summary>
	public enum EMergeType
	{
		E_MERGE_DIRECT,
		E_MERGE_NEW_USER_WITH_GC,
		E_MERGE_SELECTED_GC,
		E_MERGE_UNKNOWN
	};

	/// <summary>
	/// Every callback does nothing by default, so a subclass overrides only the events it needs.
	/// </summary>
	public class GameSessionListener
	{
		public virtual void onLogInToServer(){}
		public virtual void onLogInFailed(){}
		public virtual void onLogOutFromServer(){}
		
		public virtual void onGameCenterAuthenticationFinished(){}
		public virtual void onGameCenterNotAuthenticatedException(){}
		public virtual void onGameCenterAuthenticationCancelled(){}
		public virtual void onGameCenterAuthenticatedFailed(){}
		public virtual void onGameCenterUnauthenticated(){}
		
		public virtual void onMergeShowPopupNeeded(CaletyConstants.PopupMergeType eType, JSONNode kLocalAccount, JSONNode kCloudAccount){}
		public virtual void onMergeSucceeded(){}
		public virtual void onMergeFailed(){}
        
        public virtual void onMergeXPlatformPass(string pass) {}
        public virtual void onMergeXPlatformSucceeded(string platform, string platformUserId) {}
        public virtual void onMergeXPlatformFailed() {}
        
		public virtual void onNewAppVersionNeeded(){}
		
		public virtual void onShowMaintenanceMode(){}
		
		public virtual void onUserBlackListed(){}
		
        public virtual void onGetAchievementsInfo(Dictionary<string, GameCenterManager.GameCenterAchievement> kAchievementsInfo){}
        public virtual void onGetLeaderboardScore(string strLeaderboardSKU, int iScore, int iRank){}

        public virtual void onRequestGameReset(){}

        public virtual void onGamePlayActionProcessed(string strAction, string strResponseData){}
        public virtual void onGamePlayActionFailed(string strAction, int iErrorStatus){}

        public virtual void onShowAccountsConflict(){}
        public virtual void onShowLostConnection(){}
        public virtual void onShowLostConnectionRecovery(){}
	}
	
	#region Getters and Setters
	// Getters
	public bool IsLogged()
	{
		return m_bIsLogged;
	}
	
    public string GetUID()
	{
		return m_strUID;
	}
	
    public string GetUserToken()
	{
		return m_strUserToken;
	}
	
    public int GetSessionID()
	{
		return m_iSessionId;
	}
	
	public long GetCurrentTimeMillisOnLogin()
	{
		return m_iCurrentTimeMillisOnLogin;
	}
	
	public GameSessionListener GetListener()
	{
		return m_kGameSessionListener;
	}

	public JSONNode GetMergeLocalAccount()
	{
		return m_kMergeLocalAccount;
	}
	
	public JSONNode GetMergeOnlineAccount()
	{
		return m_kMergeOnlineAccount;
	}
	
	public bool IsGameCenterLoginProcessFinished()
	{
		return m_bGameCenterLoginProcessFinished;
	}

	/// <summary>
	/// Social platform stored at the last recorded merge, or empty if none.
	/// </summary>
	public string GetStoreCachedMergedSocialPlatform()
	{
		if(PlayerPrefs.HasKey(KEY_MERGED_PLATFORM))
		{
			return PlayerPrefs.GetString(KEY_MERGED_PLATFORM);
		}
		return string.Empty;
	}
	
	// Setters
	public void SetListener(GameSessionListener kGameSessionListener)
	{
		m_kGameSessionListener = kGameSessionListener;
	}

	public void SetAnonymousPlatformUserID(string strAnonymousPlatformUserID)
	{
		m_strAnonymousPlatformUserID = strAnonymousPlatformUserID;
		SaveKeys();
	}
	
	/// <summary>
	/// Also clears the merge-popup restriction, so a later Game Center login can show the popup
	/// again.
	/// </summary>
	public void ResetAnonymousPlatformUserID()
	{
        ResetMergePopupRestriction();
		m_strAnonymousPlatformUserID = string.Empty;
        SaveKeys();
	}

    /// <summary>
    /// Adopts the online account captured from a 300 or 302 merge response as this device's
    /// identity. Its "mappings" entry for the anonymous platform becomes the stored id, so the next
    /// LogInToServer authenticates as that account. Does nothing if no online account was captured.
    /// </summary>
    public void SetAnonymousPlatformUserIDFromMergeOnlineAccount()
    {
        Debug.Log("SetAnonymousPlatformUserIDFromMergeOnlineAccount " + m_strAnonymousPlatformUserID);
        if (m_kMergeOnlineAccount != null)
        {
            // This resetGameCenterCancelState is needed because sometimes player cancel GC login and then
            // it restart the app, and popup merge pop-ups. But server sent this popup without GC user mapped  and user accept this.
            // This is needed to force a GC login window after mege procces. Then OnGetGameCenterToken is called
            ResetGameCenterCancelState();
            
            Debug.Log("SetAnonymousPlatformUserIDFromMergeOnlineAccount " + m_strAnonymousPlatformUserID + " " + (string)m_kMergeOnlineAccount["mappings"][m_strAnonymousPlatform.ToLower()]);

            m_strAnonymousPlatformUserID = (string)m_kMergeOnlineAccount["mappings"][m_strAnonymousPlatform.ToLower()];
            StoreCachedMergedSocialPlatform(EMergeType.E_MERGE_NEW_USER_WITH_GC);

            // With no mapping the id becomes empty, so the next LogInToServer asks the server for
            // a new anonymous user.
            if (m_strAnonymousPlatformUserID == null)
            {
                m_strAnonymousPlatformUserID = string.Empty;
            }

            SaveKeys();
        }
    }
	
	public string GetAnonymousPlatformUserID()
	{
		return m_strAnonymousPlatformUserID;
	}

    public void SetSessionID(int iSessionID)
    {
        m_iSessionId = iSessionID;
    }
	#endregion
	
	#region Unity Functions
	void Awake()
	{
	}
	
	/// <summary>
	/// Drives action batching each frame on the main thread, where flushing is meant to happen.
	/// </summary>
	void Update()
	{
		GamePlayActionsLogicUpdate();
	}
	
	/// <summary>
	/// Only pausing flushes; resuming does nothing here.
	/// </summary>
	void OnApplicationPause(bool bPause)
	{
		if (bPause)
		{
			FlushAllGamePlayActions();
		}
	}
	#endregion
	
	#region Class Atributes
	/// <summary>
	/// The full 300 merge response, with one entry per account keyed by uid.
	/// </summary>
	private JSONClass m_kMergeMultipleChoicesObject;

	private string m_strUID;
	private string m_strUserToken;

	private JSONNode m_kMergeLocalAccount;
	private JSONNode m_kMergeOnlineAccount;
	
	private bool m_bIsLogged;
	
	// Game Center
	private bool m_bGameCenterLoginProcessFinished;
	/// <summary>
	/// Persisted under KEY_EXTERNAL_AUTH_CANCELLED so a cancel survives a restart and blocks the
	/// automatic login at app start.
	/// </summary>
	private bool m_bIsGameCenterLoginCancelled;
    /// <summary>
    /// Token data from the last onGetToken. ProcessMergeAccounts requires it and
    /// MergeXPlatformSendPass sends it.
    /// </summary>
    public JSONNode m_kGameCenterTokenDataJSON;

	// Extras
	private int m_iSessionId;
	
	/// <summary>
	/// Server time at login in milliseconds, the base for each queued action's elapsed seconds.
	/// </summary>
	private long m_iCurrentTimeMillisOnLogin;

	private readonly UnityEngine.Object m_kMutex = new UnityEngine.Object();

	#region Actions Stack
	/// <summary>
	/// One queued action: its name, its JSON args and the seconds since login.
	/// </summary>
	public struct ActionsStack
	{
		public string m_strAction;
		public JSONNode m_kDatas;
        public long m_iSeconds;
	};
	/// <summary>
	/// In milliseconds. A flush happens once the min timer runs out, and new actions can re-arm it
	/// only during the max window that starts with the first action into an empty queue.
	/// </summary>
	private const int STACK_ACTIONS_MIN_TIME = 2000;
	private const int STACK_ACTIONS_MAX_TIME = 7000;
	private List<ActionsStack> m_kGamePlayActionsStack = new List<ActionsStack>();
	
	/// <summary>
	/// Next action id. It starts at 1, resets to 1 on logout and grows by the number of
	/// aid-carrying actions per flush.
	/// </summary>
	private int m_iActionId = 1;
	private int m_iCacheUpdatesMinTimer;
	private int m_iCacheUpdatesMaxTimer;
	private bool m_bForceSendAllNow;
	#endregion
	
	#region Anonymous Platform Info
	private string m_strAnonymousPlatform = string.Empty;
	private string m_strAnonymousPlatformUserID = string.Empty;
	/// <summary>
	/// Captured from a 300 response and applied only when the merge popup is confirmed.
	/// </summary>
	private string m_strMergeMultipleChoiceAnonymousUserID = string.Empty;
    /// <summary>
    /// Game Center user id whose merge popup was declined, persisted so the popup is not offered
    /// again for that player.
    /// </summary>
    private string m_bLastMergePopupID = string.Empty;

    /// <summary>
    /// Game Center player id seen on the last token callback.
    /// </summary>
    private string m_strCurrentGameCenterPlayerID = string.Empty;
	#endregion
    
	#region Player Prefs Keys
	/// <summary>
	/// RemoveKeys deletes the first three of these keys but leaves KEY_MERGED_PLATFORM.
	/// </summary>
	private static readonly string KEY_ANONYMOUS_PLATFORM_USER_ID = "Login.AnonymousPlatformUserID";
    private static readonly string KEY_EXTERNAL_AUTH_CANCELLED = "GameCenter.CancelledAuth";
    private static readonly string KEY_LAST_MERGE_POPUP_ID = "Merge.LastGCID";
	private static readonly string KEY_MERGED_PLATFORM = "Merge.SocialPlatform";
	#endregion
	#endregion
	
	#region GameCenter Subclass
	/// <summary>
	/// Registered in Initialise. As a nested class it writes the manager's private fields. Failure,
	/// cancel, unauthentication, exception and token each set m_bGameCenterLoginProcessFinished,
	/// which IsGameCenterLoginProcessFinished exposes.
	/// </summary>
	private class GameCenterDelegate : GameCenterManager.GameCenterListenerBase
	{
		private GameSessionManager m_pGameSessionManager;
		
		public GameCenterDelegate(GameSessionManager manager)
		{
			m_pGameSessionManager = manager;
		}
		
		/// <summary>
		/// Success is not final here: the token is requested, and the process ends in onGetToken.
		/// </summary>
		public override void onAuthenticationFinished()
		{
			Debug.Log("GameCenterDelegate onAuthenticationFinished");
			GameCenterManager.SharedInstance.RequestUserToken();
		}
		
		public override void onAuthenticationFailed()
		{
            Debug.Log("GameCenterDelegate onAuthenticationFailed");
			if (m_pGameSessionManager.GetListener() != null)
			{
				m_pGameSessionManager.GetListener().onGameCenterAuthenticatedFailed();
			}
			
			m_pGameSessionManager.m_bGameCenterLoginProcessFinished = true;
		}
		
		/// <summary>
		/// The cancel is persisted at once so LogInToGameCenter skips auto-login after a restart.
		/// </summary>
		public override void onAuthenticationCancelled()
		{
            Debug.Log("GameCenterDelegate onAuthenticationCancelled");
            m_pGameSessionManager.m_bIsGameCenterLoginCancelled = true;
            PlayerPrefs.SetInt(KEY_EXTERNAL_AUTH_CANCELLED, 1);
            PlayerPrefs.Save();
            
			if (m_pGameSessionManager.GetListener() != null)
			{
				m_pGameSessionManager.GetListener().onGameCenterAuthenticationCancelled();
			}
			
			m_pGameSessionManager.m_bGameCenterLoginProcessFinished = true;
		}
		
		public override void onUnauthenticated()
		{
            Debug.Log("GameCenterDelegate onUnauthenticated");
			if (m_pGameSessionManager.GetListener() != null)
			{
				m_pGameSessionManager.GetListener().onGameCenterUnauthenticated();
			}
			
			m_pGameSessionManager.m_bGameCenterLoginProcessFinished = true;
		}
		
		/// <summary>
		/// OnGetGameCenterToken runs before the listener hears of success, so the token is stored
		/// and any merge request is sent first.
		/// </summary>
		public override void onGetToken(JSONNode kTokenDataJSON)
		{
			Debug.Log("GameCenterDelegate onGetToken");
            
			GameSessionManager.SharedInstance.OnGetGameCenterToken(kTokenDataJSON);

			if (m_pGameSessionManager.GetListener() != null)
			{
				m_pGameSessionManager.GetListener().onGameCenterAuthenticationFinished();
			}
			
			m_pGameSessionManager.m_bGameCenterLoginProcessFinished = true;
		}

		public override void onNotAuthenticatedException()
		{
            Debug.Log("GameCenterDelegate onNotAuthenticatedException");
			if (m_pGameSessionManager.GetListener() != null)
			{
				m_pGameSessionManager.GetListener().onGameCenterNotAuthenticatedException();
			}
			
			m_pGameSessionManager.m_bGameCenterLoginProcessFinished = true;
		}

        public override void onGetAchievementsInfo(Dictionary<string, GameCenterManager.GameCenterAchievement> kAchievementsInfo)
        {
            if (m_pGameSessionManager.GetListener() != null)
            {
                m_pGameSessionManager.GetListener().onGetAchievementsInfo(kAchievementsInfo);
            }
        }

        public override void onGetLeaderboardScore(string strLeaderboardSKU, int iScore, int iRank)
        {
            if (m_pGameSessionManager.GetListener() != null)
            {
                m_pGameSessionManager.GetListener().onGetLeaderboardScore(strLeaderboardSKU, iScore, iRank);
            }
        }
	}
	#endregion
	
	#region Custom Functions
	/// <summary>
	/// Records the merge type for tracking and stores the current social platform, which
	/// GetStoreCachedMergedSocialPlatform reads back.
	/// </summary>
	private void StoreCachedMergedSocialPlatform(EMergeType eMergeType)
	{
		TrackingManager.SharedInstance.StorePreviousMergeInfo(eMergeType);
		PlayerPrefs.SetString(KEY_MERGED_PLATFORM, ServerManager.SharedInstance.GetServerConfig().m_strSocialPlatform);
		PlayerPrefs.Save();
	}
    #endregion
}
