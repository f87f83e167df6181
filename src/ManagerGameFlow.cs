/*
 * Drives the game's screen flow as a state machine and holds the queue of pending server and
 * download actions. A request made through changeState is stored in one reused TTransition and
 * handled by Update, which calls __updateChanging. That method looks up the (current state,
 * target) pair, opens the matching screen or popup, sets mState and calls __done, which frees the
 * machine and runs the caller's callback. Queued actions are posted through the add methods,
 * updated in __updateActions every frame, and removed when they report Finished or when a server
 * response names them; the blocker login screen stays locked while any remain. Nested listener
 * classes chain server login, content deltas and customizations into the logged-in status.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

/// <summary>
/// Central screen-flow state machine. Callers ask for a move with changeState. Only the (current
/// state, target) pairs listed in __updateChanging do anything; any other request is dropped
/// without effect. It also owns the queue of server actions shown behind the login blocker.
/// </summary>
public class ManagerGameFlow : MonoBehaviour
{
	//
	// Enums
	//
	public enum eLoginStatus
	{
		/// <summary>
		/// Zero is the default, so a new manager starts in this status and keeps it until
		/// addActionLogin runs.
		/// </summary>
		E_NOT_LOGGED = 0,											
		/// <summary>
		/// Set by addActionLogin before the login action is posted. IsLogged is still false in this
		/// status, so __postAction drops any game action posted now without queuing it.
		/// </summary>
		E_LOGGING,											
		/// <summary>
		/// The only status for which IsLogged is true, and so the only one in which __postAction
		/// queues game actions.
		/// </summary>
		E_LOGGED											
	};

	/// <summary>
	/// Each value is one screen state of the flow. Several names are turned into text with ToString
	/// and handed to popups and screens as arguments, so renaming a value changes what they
	/// receive. A new value does nothing until __updateChanging has a case or branch that reaches
	/// it.
	/// </summary>
	public enum eGameState											
	{	
		/// <summary>
		/// Start state, also forced by reset. While mState holds it, Update configures the frame
		/// rate and calls startGame on every frame.
		/// </summary>
		E_INIT,
		/// <summary>
		/// Reached only from E_INIT and left only back to E_SPLASH. That return restores the music
		/// and effects volumes that were muted on entry.
		/// </summary>
		E_PERFORMANCE_TEST,
		E_SPLASH,
		E_LEGAL_TERMS,
		E_CITY_BUILDING,
		E_ARENA,
		E_ARENA_SELECT,
		E_CITY_BUILDING_INFO,
		E_CITY_BUILDING_SETTINGS,
		E_CITY_BUILDING_SETTINGS_LANGUAGE,
		E_INBOX,
		E_MISSIONS,
		E_MISSION_DETAIL,
		E_GOD_ALTAR,
		E_GOD_ALTAR_INFO,
		E_GOD_ALTAR_LEVEL_UP,
		E_GOD_ALTAR_RANK_UP,
		E_GOD_ALTAR_SKILL_UP,
		E_GOD_ALTAR_RESULT,
		E_RESOURCES_POPUP,
		E_CHAT,
		E_AVATAR,
		E_AVATAR_CUSTOMIZE,
		E_AVATAR_PROGRESSION,
		E_AVATAR_PROGRESSION_PREVIEW,
		E_AVATAR_PROGRESSION_CHOOSE,
		E_LOTTERY,
		E_GATCHA,
		E_GATCHA_ITEM_REWARD,
		E_GATCHA_CREATURE_REWARD,
		E_FRIENDS_MANAGEMENT,
		E_CHARACTER_MANAGEMENT,
		E_CHARACTER_MANAGEMENT_RUNES,
		E_CHARACTER_MANAGEMENT_RUNES_DESTROY,
		E_CHARACTER_MANAGEMENT_RUNES_SELL,
		E_CHARACTER_MANAGEMENT_RUNES_UNGRAVE,
		E_CHARACTER_MANAGEMENT_RUNES_POWER_UP,
		E_CHARACTER_MANAGEMENT_COMPARE,
		E_CHARACTER_COLLECTION,
		E_CREATURE_VIEWER,
		E_MAP,
		E_MAP_DETAIL,
		E_PLAY_INSTANT_TICKETS,
		E_PLAY_INSTANT_TICKETS_REWARDS,
		E_TEAM_SELECTION,
		/// <summary>
		/// Every branch that enters this state sets __CanDim to false, so the screen stays awake
		/// during the battle. The moves out are victory, defeat and the settings popup.
		/// </summary>
		E_PLAYING,
		E_SETTINGS,
		E_EXIT_BATTLE,
		E_VICTORY,
		E_NEW_CREATURE,
		E_NEW_RUNE,
		E_VICTORY_CONTINUE,
		E_FAILURE,
		E_FAILURE_LOOT,
		E_FAILURE_CONTINUE,
		/// <summary>
		/// Intermediate state set after a battle scene has been unloaded and destroyed. The final
		/// destination is reached by a second move from here, which enqueues that destination's
		/// screen.
		/// </summary>
		E_EXITING_BATTLE,
		E_SD_MAP,
		E_SD_MAP_DETAIL,
		E_QUESTS,
		E_QUESTS_MISSION_END,
		E_QUESTS_MISSION_END_RARE_REWARD,
		E_TRADE_SYSTEM,
		E_AVATAR_LEVEL_UP,
		/// <summary>
		/// Not reached through changeState. openShop sets it directly, and closeShop replaces it
		/// with mPrevState.
		/// </summary>
		E_SHOP,
		/// <summary>
		/// Handled before the per-state switch, so it is accepted from any current state.
		/// __updateChanging does not write it into mState.
		/// </summary>
		E_SPEND
	};
	
	/// <summary>
	/// E_READY_TO_CHANGE accepts a new request. E_CHANGING means mTransition is being processed.
	/// E_WAITING is checked in Update through __updateWaiting.
	/// </summary>
	private enum eInternalState										
	{
		E_READY_TO_CHANGE,
		E_CHANGING,
		E_WAITING
	};
	
	//
	// Classes
	//
	private class TTransition
	{
		/// <summary>
		/// Target of the pending move. Both changeState variants compare it with mState before
		/// storing anything, so a request for the current state is ignored.
		/// </summary>
		public ManagerGameFlow.eGameState mTo;
		/// <summary>
		/// The six parameters carry text whose format each branch of __updateChanging defines, such
		/// as a comma list, key:value pairs joined by ';', or a cost string for E_SPEND.
		/// </summary>
		public string mParam1;
		public string mParam2;
		public string mParam3;
		public string mParam4;
		public string mParam5;
		public string mParam6;
		/// <summary>
		/// Called by __done only when a branch completes the move. A request that no branch
		/// matches, and a spend the player cannot afford, never call it.
		/// </summary>
		public System.Action mCallbackWhenDone;
	}
	
	//
	// Members
	//
	private TTransition mTransition;
	/// <summary>
	/// Written by addActionLogin, by the customizer and logout listeners, and through the public
	/// LoginStatus setter.
	/// </summary>
	private eLoginStatus mLoginStatus;
	/// <summary>
	/// Set by makeOfflineState and cleared by reset. Other code reads it only through IsOffline.
	/// </summary>
	private bool mIsOffline;
	/// <summary>
	/// False from construction until startGame, so pause and resume events that arrive earlier are
	/// ignored.
	/// </summary>
	private bool mCanDoApplicationPauses;
	/// <summary>
	/// Filled by getThis on its first call. Nothing in this class clears it.
	/// </summary>
	private static ManagerGameFlow mThis;
	/// <summary>
	/// Current screen state. Besides the branches of __updateChanging, openShop, closeShop, reset
	/// and __updateWaiting also write it.
	/// </summary>
	private eGameState mState;
	/// <summary>
	/// Gate for new requests. changeState and __changeState act only while this is
	/// E_READY_TO_CHANGE; __done and the no-match path at the end of __updateChanging set it back.
	/// </summary>
	private eInternalState mInternalState;
	/// <summary>
	/// Return state for the shop. openShop and the spend confirmation store mState here; closeShop
	/// and __updateWaiting copy it back into mState.
	/// </summary>
	private eGameState mPrevState;
	private DeltaTimer mChangeResTimer = new DeltaTimer(false);
	private enum eChangeResState { E_CHANGE_RES_WAIT_1, E_CHANGE_RES_WAIT_2 };
	private eChangeResState mChangeResState;

	/// <summary>
	/// Milliseconds, assuming DeltaTimer counts in milliseconds.
	/// </summary>
	private readonly float CHANGE_RES_STEP_TIME = 400.0f;
	/// <summary>
	/// Index of the loading screen. It rotates through 0..mNumLoadingScreen-1 on every dungeon
	/// battle start.
	/// </summary>
	private static int mLoadingScreen = 0;
	/// <summary>
	/// Divisor for the loading screen rotation at battle start. It must stay above zero, or the
	/// modulo there throws a DivideByZeroException.
	/// </summary>
	private static int mNumLoadingScreen  = 3;
	/// <summary>
	/// Filled from the comma-separated mParam1 of a PvP battle start and handed to the scenario
	/// loader.
	/// </summary>
	private List<string> mAllySkus;
	/// <summary>
	/// Set from mParam4 when a battle starts from team selection. An empty mParam4 keeps the value
	/// from the previous battle.
	/// </summary>
	private bool mAllyAvatar = false;
	/// <summary>
	/// Set from mParam5 the same way and passed to loadScenario as its fourth argument.
	/// </summary>
	private bool mEnemyAvatar = false;
	/// <summary>
	/// Saved when the performance test starts and both global volumes are muted. Written back when
	/// the test returns to the splash; a second test overwrites the copy.
	/// </summary>
	private float mMusicVolumeCopy;
	private float mSFXVolumeCopy;
	/// <summary>
	/// Server and download actions still awaiting completion. While it is not empty, the login
	/// blocker screen stays locked.
	/// </summary>
	private List<IManagerGameFlowAction> mAwaitingActions = new List<IManagerGameFlowAction>();
	/// <summary>
	/// Created on the first queued action by __preAddAction and reused after that. __postAction and
	/// the action updates set its Locked flag and status text.
	/// </summary>
	private ScreenLogin mScreenLogin;


	//
	// Accessors
	//
	public eLoginStatus LoginStatus
	{
		get { return mLoginStatus; }
		set { mLoginStatus = value; }
	}
	
	//
	public bool IsLogged
	{
		get { return (mLoginStatus == eLoginStatus.E_LOGGED); }
	}
	
	public bool IsOffline
	{
		get { return mIsOffline; }
	}

	//
	public bool CanChangeState
	{
		// Callers can check this before changeState. A request made while a move is in progress is
		// ignored, not queued.
		get { return (mInternalState == eInternalState.E_READY_TO_CHANGE); }
	}
	
	//
	private bool __CanDim
	{
		// True restores the system sleep timeout. False keeps the screen awake, which is used
		// while a battle is running.
		set 
		{
			if(value==true)
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
			else
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
	}

	//
	// Methods
	//
	public static ManagerGameFlow getThis()
	{
		// The lookup relies on Awake having renamed the object to "GameFlowManager". Calling this
		// before that object exists makes go null.
		if(mThis == null)
		{
			// GameObject.Find returns only active objects, so an inactive manager object also
			// leaves go null here.
			GameObject go = GameObject.Find("GameFlowManager");
			// The component is cached in mThis, so later calls skip the scene search.
			mThis = go.GetComponent<ManagerGameFlow>();
		}
		
		return mThis;
	}
	
	//
	void Awake()
	{
		// getThis finds the manager by this exact name, so the rename must happen before any
		// lookup.
		gameObject.name = "GameFlowManager";
		// The listeners are registered here so that login, content delta and customizer callbacks
		// reach this class from the first frame.
		m_pContentDeltasListener = new ContentDeltasListener();
		// Each listener is kept in a field of this manager. The session delegate field is also
		// read by simulateMergeAccount.
		ContentDeltaManager.SharedInstance.SetListener(m_pContentDeltasListener);

		m_kCustomizerDelegate = new CustomizerDelegate();
		// The customizer listener's finished callback is the point where the login status becomes
		// E_LOGGED.
		CustomizerManager.SharedInstance.SetListener(m_kCustomizerDelegate);

		m_kGameSessionDelegate = new GameSessionDelegate();
		// The session listener receives server login, logout, merge and gameplay action results.
		// It forwards action results to onGameActionSuccess and onGameActionFailure.
		GameSessionManager.SharedInstance.SetListener(m_kGameSessionDelegate);
	}

	//
	public void startGame()
	{
		// Quality settings are started through their own manager before pause handling is switched
		// on.
		ManagerQualitySettings.getThis().startGame();
		// OnApplicationPause ignores pause and resume events until this is set, so nothing is
		// tracked or saved before the game has started.
		mCanDoApplicationPauses = true;
	}
	
	//
	public void reset()
	{
		// The running game scene is destroyed before screens are closed, while the "UI" screen
		// that owns it still exists.
		if(ScreenManager.Instance.exists("UI"))
		{
			// exists is checked first, so enqueue is called for "UI" only when that screen is
			// already there, and its GameScene can be destroyed.
			ScreenUI lScreenUI = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
			lScreenUI.GameScene.destroy();
		}
		
		if (GlobalConfiguration.TUTORIAL_ENABLED)
		{
			// The tutorial's current state is cleared only when tutorials are enabled in the
			// global configuration.
			TutorialManager.Instance.ResetCurrentState();
		}

		// Chat leaves its room and logs out before the screens are closed.
		ManagerChat.getThis().leaveRoomAndLogout();

		// Screens are closed before popups, and both are emptied before the splash is requested
		// below.
		ScreenManager.Instance.closeAll();
		PopupManager.Instance.closeAll();

		// Queued server actions are dropped, so none of their callbacks fire after the reset.
		mAwaitingActions.Clear();
		
		// A reset always returns the manager to online mode, whatever makeOfflineState set
		// earlier.
		mIsOffline = false;
		
		// The state is forced back to E_INIT so that the only accepted move is INIT to SPLASH. The
		// internal state is forced ready so a move that was cut off cannot block this one.
		mState 			= eGameState.E_INIT;
		mPrevState 		= eGameState.E_INIT;
		mInternalState 	= eInternalState.E_READY_TO_CHANGE;
		
		// This uses the private variant, which does not run Update. The splash is therefore built
		// on the next frame.
		__changeState(eGameState.E_SPLASH);
		
		// Restores normal screen dimming in case the reset cut off a battle, which had turned
		// dimming off.
		__CanDim = true;
		
		// Mission notifications stay off until the splash moves on to the town, which turns them
		// back on.
		MissionsManager.Instance.CanShowNotifications = false;
	}
	
	//
	public void makeOfflineState()
	{
		mIsOffline = true;
	}
	
	//
	private void OnApplicationPause(bool bPauseStatus)
	{
		// Events that arrive before startGame are ignored in both directions.
		if(mCanDoApplicationPauses)
		{
			// Going to background saves defaults and closes the tracking session. The last
			// tutorial step is reported as failed in case the app never comes back.
			if(bPauseStatus)
			{
				// Defaults are saved before the session is closed, in case the app is suspended
				// after going to the background.
				PersistenceManager.Instance.setDefaults();
				BackgroundForegroundManager.Instance.toBackground();
				TrackingStatesManager.TrackEndSessionEvent();
				// The same failed-step report is sent from OnDestroy and from the logout listener.
				// It is built from the tutorial's last tracked step, total duration, step duration
				// and click count.
				TrackingStatesManager.TrackMainTutoFailedStep(TutorialManager.Instance.GetLastTrackingStepCompleted(), TutorialManager.Instance.GetLastTrackingTutorialDuration(), TutorialManager.Instance.GetLastTrackingStepDuration(), TutorialManager.Instance.GetLastTrackingStepClicksCounter());
			}
			else
			{
				// A new session is tracked only when no lost-connection popup is shown on return.
				bool lShowLostConnectionNetSwitch = BackgroundForegroundManager.Instance.toForeground();
				// The result of toForeground tells whether the lost-connection popup is being
				// shown.
				if(!lShowLostConnectionNetSwitch)
				{
					TrackingStatesManager.TrackStartSessionEvent();
				}
			}
		}
	}
	
	/// <summary>
	/// Closes the tracking session when the manager is destroyed, mirroring the background path.
	/// </summary>
	private void OnDestroy()
	{
		// Runs whether or not startGame was ever called, unlike the pause handler, which waits for
		// it.
		TrackingStatesManager.TrackEndSessionEvent();
		TrackingStatesManager.TrackMainTutoFailedStep(TutorialManager.Instance.GetLastTrackingStepCompleted(), TutorialManager.Instance.GetLastTrackingTutorialDuration(), TutorialManager.Instance.GetLastTrackingStepDuration(), TutorialManager.Instance.GetLastTrackingStepClicksCounter());
	}
	
	//
	public bool openCheats()
	{
		// The popup goes on the debug layer. A null result means nothing was opened, and false is
		// returned with no tab added.
		GameObject lPopup = PopupManager.Instance.enqueue("Cheats", "Debug", "", UIManager.eUILayer.E_DEBUG_UI);
		
		if(lPopup != null)
		{
			// A single tab is added once the popup exists.
			PopupManager.Instance.addTab("Cheats", "Tab1", "Cheats", "Cheats", "");
			return true;
		}
		
		return false;
	}
	
	//
	public bool openShop(string _buttonName)
	{
		// _buttonName feeds only tracking; it does not choose the tab or change the flow.
		TrackingStatesManager.TrackShopEntry(_buttonName);

		// The store entry is tracked only when the screen was not already open. The shop entry
		// itself is tracked on every call.
		if (!ScreenManager.Instance.exists("Shop"))
		{
			TrackingStatesManager.TrackStoreEntry();
		}

		GameObject lScreenShop = ScreenManager.Instance.enqueue("Shop");
		
		// mState changes and true is returned only when the Shop screen object has a ScreenShop
		// component.
		if(lScreenShop != null && lScreenShop.GetComponent<ScreenShop>() != null)
		{
			// Tab 0 is shown. The overload below takes the tab from the caller.
			lScreenShop.GetComponent<ScreenShop>().fill(0);
			
			// The return state is stored only on the first entry. Reopening the shop while it is
			// already open would otherwise make E_SHOP its own return state, and closeShop could
			// never leave it.
			if(mState != eGameState.E_SHOP)
			{
				mPrevState = mState;
				mState = eGameState.E_SHOP;
			}

			return true;
		}
		
		// On false, mState and mPrevState are left unchanged, although the shop entry has already
		// been tracked.
		return false;
	}

	//
	public bool openShop(string _buttonName, int _tab)
	{

		// Same steps as the single-argument overload except for the tab, so changes to one
		// overload apply to the other as well.
		TrackingStatesManager.TrackShopEntry(_buttonName);

		if (!ScreenManager.Instance.exists("Shop"))
		{
			TrackingStatesManager.TrackStoreEntry();
		}
	
		GameObject lScreenShop = ScreenManager.Instance.enqueue("Shop");
		
		if(lScreenShop != null && lScreenShop.GetComponent<ScreenShop>() != null)
		{
			// _tab is passed to fill unchanged; ScreenShop decides which values are valid.
			lScreenShop.GetComponent<ScreenShop>().fill(_tab);

			// Same first-entry guard as the other overload. For example, from E_MAP the first call
			// stores E_MAP; a second call keeps it, and closeShop returns to E_MAP.
			if(mState != eGameState.E_SHOP)
			{
				mPrevState = mState;
				mState = eGameState.E_SHOP;
			}
			return true;
		}
		
		return false;
	}
	
	//
	public bool closeShop()
	{
		// The store exit is tracked on every call, even when no shop was opened.
		TrackingStatesManager.TrackStoreExit();

		// Returns to whatever state opened the shop. No transition is run and no screen is
		// enqueued.
		mState = mPrevState;
		
		// Always true. mState becomes mPrevState whether or not the current state was E_SHOP.
		return true;
	}
	
	//
	public void openConfirmPopup(System.Action _yes, System.Action _no, string _bodyTID)
	{
		// _bodyTID is passed to the popup as its third argument.
		GameObject lPopup = PopupManager.Instance.enqueue("DialogConfirm", "DialogConfirm", _bodyTID);
		
		if(lPopup != null)
		{
			// If the popup or its PopupDialogConfirm component is missing, no callbacks are
			// attached, so neither _yes nor _no will run.
			PopupDialogConfirm lConfirmPopup = lPopup.GetComponent<PopupDialogConfirm>();
			
			if(lConfirmPopup != null)
			{
				lConfirmPopup.setCallbacks(_yes, _no);
			}
		}
	}
	
	//
	public void openOOS()
	{
		// The first out-of-sync event resets the game without a message. Every later one shows the
		// popup, because the flag is set to true below.
		if(PersistenceManager.Instance.ShowOOS)
		{
			// Shows the system message of type E_OOS instead of resetting.
			PopupDialogSystemMessage.OpenDialogSystemMessage(PopupDialogSystemMessage.eType.E_OOS);
		}
		else 
		{
			// Calls reset through getThis, which returns this manager once the instance is cached.
			ManagerGameFlow.getThis().reset();
		}
		
		// Set after either branch, so the event after a silent reset shows the popup.
		PersistenceManager.Instance.ShowOOS = true;
	}
	
	//
	// System
	//	
	
	// 
	public void changeState(ManagerGameFlow.eGameState _to, System.Action _callbackWhenOK = null, string _param1 = "", string _param2 = "", string _param3 = "", string _param4 = "", string _param5 = "", string _param6 = "")
	{
		// Ignored when the target equals the current state or another move is in progress. This
		// keeps double taps from stacking transitions.
		if (_to != mState && mInternalState == eInternalState.E_READY_TO_CHANGE)
		{
			// A single TTransition is reused and overwritten. Only one move can be pending at a
			// time.
			if (mTransition == null)
				mTransition = new TTransition();
			
			// The target and all six parameters are overwritten, so no parameter carries over from
			// the previous request made through this method.
			mTransition.mTo = _to;
			
			mTransition.mParam1 = _param1;
			mTransition.mParam2 = _param2;
			mTransition.mParam3 = _param3;
			mTransition.mParam4 = _param4;
			mTransition.mParam5 = _param5;
			mTransition.mParam6 = _param6;
			
			// A null callback is allowed; __done checks for null before calling it.
			mTransition.mCallbackWhenDone = _callbackWhenOK;
			
			// From here until __done or the clear at the end of __updateChanging, further requests
			// are ignored. Calling Update below also runs the E_INIT check and updates the queued
			// actions once more in this frame. For example, from E_MISSIONS,
			// changeState(E_MISSION_DETAIL, cb, "m1") enqueues MissionDetail with "m1", sets
			// mState, and cb runs before changeState returns.
			mInternalState = eInternalState.E_CHANGING;

			// Update runs at once, so the screen switch happens inside this call rather than on
			// the next frame.
			Update();		
		}
	}
	
	//
	private void __changeState(ManagerGameFlow.eGameState _to)
	{
		// This variant sets only the target and leaves the parameters from any earlier transition
		// in place. Update processes it on the next frame.
		if (_to != mState && mInternalState == eInternalState.E_READY_TO_CHANGE)
		{
			if (mTransition == null)
				mTransition = new TTransition();
			
			// Only the target is written. A TTransition created here has null parameters and a
			// null callback.
			mTransition.mTo = _to;
			
			// No inline Update here, unlike changeState, so the move waits for the next Update
			// call.
			mInternalState = eInternalState.E_CHANGING;
		}
	}
	
	//
	private void __done(bool _done = true)
	{
		// The state is marked ready before the callback runs, so the callback may request another
		// state change.
		mInternalState = eInternalState.E_READY_TO_CHANGE;
		// With _done false the callback is skipped, but the machine is still freed and the
		// transition cleared.
		if(_done && mTransition.mCallbackWhenDone != null)
			mTransition.mCallbackWhenDone();
		// The callback may call changeState itself, which reuses this same object; the field is
		// cleared after the callback returns either way.
		mTransition = null;
	}
	
	//
	private void __popupSpendCurrencyConfirmationYes()
	{
		// The confirmation popup is closed only when it is open. When a cost without hard currency
		// comes straight here, no popup was opened and this finds nothing.
		if(PopupManager.Instance.exists("DialogConfirmSpendCurrency"))
		{
			GameObject lPopup = PopupManager.Instance.enqueue("DialogConfirmSpendCurrency", "DialogConfirmSpendCurrency");
			
			if(lPopup != null && lPopup.GetComponent<IPopup>() != null)
			{
				lPopup.GetComponent<IPopup>().close();
			}
		}

		// Needs to be the same as the one in Close, (if self opened shop, we need mPrevState = mState)
		if(mState != eGameState.E_SHOP)
		{
			mPrevState = mState; // Needed to store who opened the shop
		}

		// mParam1 is the cost string passed to changeState(E_SPEND, ...). It is still available
		// here because the hard-currency confirmation path keeps mTransition until the player
		// answers.
		ShopManager.spend(mTransition.mParam1);
		
		mInternalState = eInternalState.E_WAITING;
		
		// The caller's callback runs through __done after spend has been called with the cost. For
		// example, an affordable cost without hard currency is spent and its callback runs inside
		// the same changeState call.
		__done();
	}
	private void __popupSpendCurrencyConfirmationNo()
	{
		if(PopupManager.Instance.exists("DialogConfirmSpendCurrency"))
		{
			GameObject lPopup = PopupManager.Instance.enqueue("DialogConfirmSpendCurrency", "DialogConfirmSpendCurrency");
			
			if(lPopup != null && lPopup.GetComponent<IPopup>() != null)
			{
				lPopup.GetComponent<IPopup>().close();
			}
		}
		
		// Cancelling drops the pending spend. Nothing is charged and the state is not changed.
		mInternalState 	= eInternalState.E_READY_TO_CHANGE;
		mTransition 	= null;
	}
	/// <summary>
	/// _hc is the hard-currency amount of the cost, taken with ShopManager.getHC by the E_SPEND
	/// branch.
	/// </summary>
	private void openPopupSpendCurrencyConfirmation(int _hc)
	{
		GameObject lPopup = PopupManager.Instance.enqueue("DialogConfirmSpendCurrency", "DialogConfirmSpendCurrency");
		
		if(lPopup != null && lPopup.GetComponent<PopupDialogConfirmSpendCurrency>() != null)
		{
			lPopup.GetComponent<PopupDialogConfirmSpendCurrency>().setHC(_hc);
			// Yes and No are this class's handlers. If the popup or its component is missing,
			// neither handler is attached, though the machine is still freed below.
			lPopup.GetComponent<PopupDialogConfirmSpendCurrency>().setCallbacks(__popupSpendCurrencyConfirmationYes, __popupSpendCurrencyConfirmationNo);
		}
		
		// The machine is freed while the popup is open, but mTransition is kept so the Yes handler
		// can still read the cost in mParam1.
		mInternalState = eInternalState.E_READY_TO_CHANGE;
	}
	
	//
	private void __popupGoToShopConfirmationYes()
	{
		if(PopupManager.Instance.exists("DialogConfirmGoToShop"))
		{
			GameObject lPopup = null;
			lPopup = PopupManager.Instance.enqueue("DialogConfirmGoToShop", "DialogConfirmGoToShop");
			
			if(lPopup != null && lPopup.GetComponent<IPopup>() != null)
			{
				lPopup.GetComponent<IPopup>().close();
			}
		}
		
		// The button name is passed to the shop for tracking.
		openShop("ButtonContinue");
	}
	private void __popupGoToShopConfirmationNo()
	{
		if(PopupManager.Instance.exists("DialogConfirmGoToShop"))
		{
			GameObject lPopup = PopupManager.Instance.enqueue("DialogConfirmGoToShop", "DialogConfirmGoToShop");
			
			if(lPopup != null && lPopup.GetComponent<IPopup>() != null)
			{
				lPopup.GetComponent<IPopup>().close();
			}
		}
	}
	/// <summary>
	/// _currencies is the same cost string the E_SPEND request carried in mParam1.
	/// </summary>
	private void openPopupGoToShopConfirmation(string _currencies)
	{
		// Get Currency that lack
		Currency.eType lMissingCurrencyType = Currency.eType.E_NONE;
		int aMissingAmmount = 0;
		// Checks currency types 0..10 in enum order and stops at the first shortfall. For example,
		// a cost of 50 against 30 owned reports 20 of that type. If nothing is short, the type
		// stays E_NONE and the amount stays 0.
		for(int i=0;i<11;i++)
		{
			// getAmountFromStr is called twice for a type that falls short, once to compare and
			// once to compute the gap.
			if(ShopManager.getAmountFromStr(_currencies, (Currency.eType)i) > PlayerProfile.Instance.getCurrency((Currency.eType)i))
			{
				aMissingAmmount = (int)(ShopManager.getAmountFromStr(_currencies, (Currency.eType)i) - PlayerProfile.Instance.getCurrency((Currency.eType)i));
				lMissingCurrencyType = (Currency.eType)i;
				// break keeps only the first short type in enum order; shortfalls in later types
				// are not reported or tracked.
				break;
			}
		}
		
		// Track the missing currency
		TrackingStatesManager.TrackRuneEcoSpent(lMissingCurrencyType, TrackingStatesManager.eWhere.NEC, "", aMissingAmmount, aMissingAmmount);
		
		GameObject lPopup = null;
		// Only buyable currencies offer a trip to the shop. Everything else, including E_NONE,
		// gets the not-enough-resources dialog.
		switch(lMissingCurrencyType)
		{
		// Currency to buy
		case Currency.eType.E_SOFT:
		case Currency.eType.E_HARD:
		case Currency.eType.E_ENERGY:
		case Currency.eType.E_PVP_ENERGY:
		case Currency.eType.E_TICKETS:
			// The full cost string is passed to the popup, not only the missing type.
			lPopup = PopupManager.Instance.enqueue("DialogConfirmGoToShop", "DialogConfirmGoToShop", _currencies);
			break;
		// Currency uncollectable or combat prices
		default:
			// The not-enough-resources dialog receives the same cost string.
			lPopup = PopupManager.Instance.enqueue("DialogNotEnoughResources", "DialogNotEnoughResources", _currencies);
			break;
		}
		
		
		// The dialog callbacks are attached only when the popup has a PopupDialogConfirmGoToShop
		// component.
		if(lPopup != null && lPopup.GetComponent<PopupDialogConfirmGoToShop>() != null)
		{
			lPopup.GetComponent<PopupDialogConfirmGoToShop>().setCallbacks(__popupGoToShopConfirmationYes, __popupGoToShopConfirmationNo);
		}
	}
	
	//
	private void __updateChanging()
	{
		// Every branch that handles the move sets this to true and calls __done itself. If it
		// stays false, no pair matched; the request is then discarded and the machine is freed
		// without running the callback.
		bool lSkipCallbacks = false;
        // mTransition is read here without a null check; Update calls this method only when
        // mTransition is set.
        Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Changing to state <color=#ffffff>" + mTransition.mTo + "</color> from <color=#ffffff>" + mState + "</color>");
		// E_SPEND is handled before the per-state switch, so it is accepted from any state.
		// mParam1 holds the cost string.
		if (mTransition.mTo == eGameState.E_SPEND)
		{
			lSkipCallbacks = true;
			// The whole cost string is checked at once against the player's balances.
			if(ShopManager.enought(mTransition.mParam1))
			{
				// Costs in hard currency ask for confirmation first. Other costs are spent at
				// once.
				if(ShopManager.hasHC(mTransition.mParam1))
				{
					// getHC extracts the hard-currency amount that the confirmation popup shows.
					openPopupSpendCurrencyConfirmation(ShopManager.getHC(mTransition.mParam1));
				}
				else
				{
					// A cost without hard currency calls the Yes handler directly, so spending and
					// the callback happen inside this call without a popup.
					__popupSpendCurrencyConfirmationYes();
				}
			}
			else
			{
				// The shortfall popup opens whether or not the missing currency can be bought; the
				// choice between the two dialogs is made inside.
				openPopupGoToShopConfirmation(mTransition.mParam1);
				// False skips the caller's callback, because nothing was spent.
				__done(false);
			}
		}
		else
		{
			switch(mState)
			{
			// From E_INIT only E_SPLASH and E_PERFORMANCE_TEST are accepted; any other target is
			// dropped.
			case eGameState.E_INIT:
				if(mTransition.mTo == eGameState.E_SPLASH)
				{
					// The funnel start step is also sent when the performance test returns to the
					// splash.
					LoadingFunnelManager.Instance.send(LoadingFunnelManager.eSteps.E_START);
					
					SurveyManager.tweakSurvey(SurveyManager.eType.E_OPEN_BETA);
					
					// The splash is enqueued with no argument.
					ScreenManager.Instance.enqueue("Splash");

					mState = eGameState.E_SPLASH;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_PERFORMANCE_TEST)
				{
					// The UI screen is created first; later branches reach the running scene
					// through its ScreenUI.GameScene.
					ScreenManager.Instance.enqueue("UI");
					GameObject lScreenScenarioLoader = ScreenManager.Instance.enqueue("ScenarioLoader");
					// mParam1 and mParam2 are passed as scenario arguments.
					lScreenScenarioLoader.GetComponent<ScreenScenarioLoader>().loadScenario(mTransition.mParam1, mTransition.mParam2, null, true, true);
					// The performance overlay goes on the front layer, above the normal screens.
					ScreenManager.Instance.enqueue("PerformanceUI", "", UIManager.eUILayer.E_FRONT_UI);
					// Volumes are saved before being muted, so leaving the performance test can
					// restore them.
					mMusicVolumeCopy = GameAudioManager.SharedInstance.globalMusicVolume ;
					mSFXVolumeCopy = GameAudioManager.SharedInstance.globalSfxVolume ;
					GameAudioManager.SharedInstance.globalSfxVolume = 0.0f;
					GameAudioManager.SharedInstance.globalMusicVolume = 0.0f;
					mState = eGameState.E_PERFORMANCE_TEST;	
					lSkipCallbacks = true;
					__done();
				}
				break;

			// The performance test can only go back to the splash.
			case eGameState.E_PERFORMANCE_TEST:
				if(mTransition.mTo == eGameState.E_SPLASH)
				{
					LoadingFunnelManager.Instance.send(LoadingFunnelManager.eSteps.E_START);
					
					SurveyManager.tweakSurvey(SurveyManager.eType.E_OPEN_BETA);

					// Without the "UI" screen nothing happens, and the machine is freed while the
					// state stays E_PERFORMANCE_TEST.
					if(ScreenManager.Instance.exists("UI"))
					{
						GameObject go = ScreenManager.Instance.enqueue("UI");
						ScreenUI lScreenUI =  go.GetComponent<ScreenUI>();
						// The test scene is destroyed before its overlay is closed and the splash
						// is enqueued.
						lScreenUI.GameScene.destroy();
						// The time scale may have been changed during the test. It is reset before
						// the splash screen is shown.
						Time.timeScale = 1;
						ScreenManager.Instance.close("PerformanceUI");
						GameObject lScreenSplash = ScreenManager.Instance.enqueue("Splash");
						// Moves the splash screen down within its layer so that later screens are
						// not hidden behind it.
						UIManager.Instance.moveElementDownInLayer( lScreenSplash, UIManager.eUILayer.E_NORMAL_UI );
						// Restored from the copies taken on entry; entering the test again would
						// overwrite those copies.
						GameAudioManager.SharedInstance.globalMusicVolume = mMusicVolumeCopy;
						GameAudioManager.SharedInstance.globalSfxVolume = mSFXVolumeCopy;
						 

						mState = eGameState.E_SPLASH;
						lSkipCallbacks = true;
						__done();
					}
				}
				break;
				
			// From the splash the flow goes to the town or to the legal terms popup.
			case eGameState.E_SPLASH:
				if(mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					// Mission notifications are allowed only once the town is reached. reset turns
					// them off again.
					MissionsManager.Instance.CanShowNotifications = true;
					// This move creates the CityBuilding screen; several later returns to town do
					// not enqueue it again.
					GameObject lScreenCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");
					
					// Moves the town screen down within its layer so the screens opened from it
					// appear above it.
					UIManager.Instance.moveElementDownInLayer( lScreenCityBuilding, UIManager.eUILayer.E_NORMAL_UI );
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_LEGAL_TERMS)
				{
                    // Legal terms are a popup over the splash; nothing else is enqueued.
                    PopupManager.Instance.enqueue("DialogConfirmLegal", "DialogConfirmLegal");					
					mState = eGameState.E_LEGAL_TERMS;
					
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Returning from legal terms only changes mState; the splash screen is not enqueued
			// again.
			case eGameState.E_LEGAL_TERMS:
				if(mTransition.mTo == eGameState.E_SPLASH)
				{
					mState = eGameState.E_SPLASH;
					lSkipCallbacks = true;
					__done();
				}
				break;

			// Town hub. The lottery, friends, chat, resources, settings, inbox and building-info
			// targets open with PopupManager, the rest with ScreenManager. From those popup states
			// the way back only sets mState, while several screen states enqueue CityBuilding
			// again on the way back.
			case eGameState.E_CITY_BUILDING:
				if(mTransition.mTo == eGameState.E_LOTTERY)
				{
					GameObject lPopupLottery = PopupManager.Instance.enqueue("Lottery", "Lottery");
					
					mState = eGameState.E_LOTTERY;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_AVATAR)
				{
					GameObject lScreenAvatarMain = ScreenManager.Instance.enqueue("AvatarMain");
					
					mState = eGameState.E_AVATAR;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_FRIENDS_MANAGEMENT)
				{
					GameObject lPopupFriendManagement = PopupManager.Instance.enqueue("FriendManagement", "FriendManagement");
					
					mState = eGameState.E_FRIENDS_MANAGEMENT;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_MAP)
				{
					// Tracked as a move from town to map before the Map screen opens.
					TrackingStatesManager.TrackRuneGameState(TrackingStatesManager.eGameState.Town, TrackingStatesManager.eGameState.Map);

					GameObject lScreenMap = ScreenManager.Instance.enqueue("Map");
					
					mState = eGameState.E_MAP;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT)
				{
					GameObject lScreenCharacterManagement = ScreenManager.Instance.enqueue("CharacterManagement");
					
					mState = eGameState.E_CHARACTER_MANAGEMENT;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_GATCHA)
				{
					GameObject lScreenGatcha = ScreenManager.Instance.enqueue("Gatcha");
					
					mState = eGameState.E_GATCHA;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_ARENA)
				{
					GameObject lPVPMainScreen = ScreenManager.Instance.enqueue("PVPMain");
					
					mState = eGameState.E_ARENA;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_QUESTS)
				{
					GameObject lQuests = ScreenManager.Instance.enqueue("Quests");
					
					mState = eGameState.E_QUESTS;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CHAT)
				{
					PopupManager.Instance.enqueue("Chat", "Chat");

					mState = eGameState.E_CHAT;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_RESOURCES_POPUP)
				{
					// mParam1 is passed to the currency building popup unchanged.
					PopupManager.Instance.enqueue("CurrencyBuilding", "CurrencyBuilding", mTransition.mParam1);
					
					mState = eGameState.E_RESOURCES_POPUP;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_TRADE_SYSTEM)
				{
					GameObject lScreenTradeSystem = ScreenManager.Instance.enqueue("TradeSystem");
					
					mState = eGameState.E_TRADE_SYSTEM;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CITY_BUILDING_SETTINGS)
				{
					GameObject lPopupSettingsCityBuilding = PopupManager.Instance.enqueue("SettingsCityBuilding", "SettingsCityBuilding");
					
					mState = eGameState.E_CITY_BUILDING_SETTINGS;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_MISSIONS)
				{
					GameObject lScreenMissions = ScreenManager.Instance.enqueue("Missions");

					mState = eGameState.E_MISSIONS;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_INBOX)
				{
					GameObject lInbox = PopupManager.Instance.enqueue("Inbox", "Inbox");

					mState = eGameState.E_INBOX;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CITY_BUILDING_INFO)
				{
					// mParam1 is passed to the building info popup unchanged.
					GameObject lPopupBuildingInfo = PopupManager.Instance.enqueue("BuildingInfo", "BuildingInfo", mTransition.mParam1);

					mState = eGameState.E_CITY_BUILDING_INFO;
					lSkipCallbacks = true;
					__done();

				}
				break;

			// Arena screen: start a PvP battle, go to opponent selection, or go back to town.
			case eGameState.E_ARENA:
				if(mTransition.mTo == eGameState.E_PLAYING)
				{
					// A PvP start is tracked as Town to Battle, as is the start from arena
					// selection.
					TrackingStatesManager.TrackRuneGameState(TrackingStatesManager.eGameState.Town, TrackingStatesManager.eGameState.Battle);

					TrackingStatesManager.Instance.startBattle();

					GameObject lScreenScenarioLoader = ScreenManager.Instance.enqueue("ScenarioLoader");
					// Battle tracking starts before the loader is enqueued, and loading tracking
					// starts after it.
					TrackingStatesManager.Instance.startLoadingBattle();
					// mParam1 is a comma-separated list of ally SKUs, for example "a,b,c". mParam2
					// must be "True" or "False", because bool.Parse throws on anything else.
					mAllySkus = mTransition.mParam1.Split(',').ToList();
					// If bool.Parse throws, it does so before mState changes and before __done, so
					// the machine stays in E_CHANGING with this transition still stored.
					lScreenScenarioLoader.GetComponent<ScreenScenarioLoader>().loadScenarioPVP(mAllySkus, bool.Parse(mTransition.mParam2));

					mState = eGameState.E_PLAYING;
					lSkipCallbacks = true;
					__done();
					// The screen is kept awake for the length of the battle. Every exit path sets
					// __CanDim back to true.
					__CanDim = false;
				}
				else if(mTransition.mTo == eGameState.E_ARENA_SELECT)
				{
					// mParam1 is passed to the PvP character selection screen.
					GameObject lScreenCharacterSelectionPVP = ScreenManager.Instance.enqueue("CharacterSelectionPVP", mTransition.mParam1.ToString());
					
					mState = eGameState.E_ARENA_SELECT;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");

					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				break;
			// From arena selection the flow goes back to the arena screen or starts the battle.
			case eGameState.E_ARENA_SELECT:
				if(mTransition.mTo == eGameState.E_ARENA)
				{
					GameObject lPVPMainScreen = ScreenManager.Instance.enqueue("PVPMain");
					
					mState = eGameState.E_ARENA;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_PLAYING)
				{
					TrackingStatesManager.TrackRuneGameState(TrackingStatesManager.eGameState.Town, TrackingStatesManager.eGameState.Battle);

					TrackingStatesManager.Instance.startBattle();

					GameObject lScreenScenarioLoader = ScreenManager.Instance.enqueue("ScenarioLoader");
					TrackingStatesManager.Instance.startLoadingBattle();
					mAllySkus = mTransition.mParam1.Split(',').ToList();
					// Same parsing and tracking as the start from the arena screen; an input of
					// "a,b" gives the list ["a","b"].
					lScreenScenarioLoader.GetComponent<ScreenScenarioLoader>().loadScenarioPVP(mAllySkus, bool.Parse(mTransition.mParam2) );
					
					mState = eGameState.E_PLAYING;
					lSkipCallbacks = true;
					__done();
					__CanDim = false;
				}



				break;

			// Closing building info only sets mState; the town screen underneath is not enqueued
			// again.
			case eGameState.E_CITY_BUILDING_INFO:
				if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				break;

			// Closing the inbox also returns to town by state only.
			case eGameState.E_INBOX:
				if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Missions screen: town, lottery, either map, a mission's detail popup, or the avatar
			// level-up popup.
			case eGameState.E_MISSIONS:
				if(mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lScreenCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");

					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_LOTTERY)
				{
					// CityBuilding is enqueued before the lottery popup. The lottery's own way
					// back only sets E_CITY_BUILDING, so the town screen has to exist already.
					GameObject lScreenCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");
					GameObject lPopupLottery = PopupManager.Instance.enqueue("Lottery", "Lottery");
					
					mState = eGameState.E_LOTTERY;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_MAP)
				{
					GameObject lScreenMap = ScreenManager.Instance.enqueue("Map");
					
					mState = eGameState.E_MAP;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_SD_MAP)
				{
					// The special map uses the MapSD screen, not Map.
					GameObject lScreenMap = ScreenManager.Instance.enqueue("MapSD");
					
					mState = eGameState.E_SD_MAP;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_MISSION_DETAIL)
				{
					// mParam1 is passed to the mission detail popup.
					GameObject lScreenMissionDetail = PopupManager.Instance.enqueue("MissionDetail", "MissionDetail", mTransition.mParam1);
					
					mState = eGameState.E_MISSION_DETAIL;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_AVATAR_LEVEL_UP)
				{
					// A level-up popup opened from missions can return to E_MISSIONS through its
					// own case.
					GameObject lScreenAvatarLevelUp = PopupManager.Instance.enqueue("AvatarLevelUp", "AvatarLevelUp", mTransition.mParam1);

					mState = eGameState.E_AVATAR_LEVEL_UP;
					lSkipCallbacks = true;
					__done();
				}
				break;

			// Closing a mission detail returns to the missions list without enqueuing it.
			case eGameState.E_MISSION_DETAIL:
				if (mTransition.mTo == eGameState.E_MISSIONS)
				{
					mState = eGameState.E_MISSIONS;
					lSkipCallbacks = true;
					__done();
				}
				break;

			// Town settings popup: back to town, or on to language selection.
			case eGameState.E_CITY_BUILDING_SETTINGS:
				if(mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_CITY_BUILDING_SETTINGS_LANGUAGE)
				{
					// Language selection is a separate popup.
					GameObject lScreenLanguageSelection = PopupManager.Instance.enqueue("LanguageSelection", "LanguageSelection");

					mState = eGameState.E_CITY_BUILDING_SETTINGS_LANGUAGE;
					lSkipCallbacks = true;
					__done();
				}
				break;

			case eGameState.E_CITY_BUILDING_SETTINGS_LANGUAGE:
				if (mTransition.mTo == eGameState.E_CITY_BUILDING_SETTINGS)
				{
					// Going back from language enqueues the settings popup again.
					GameObject lPopupSettingsCityBuilding = PopupManager.Instance.enqueue("SettingsCityBuilding", "SettingsCityBuilding");
					
					mState = eGameState.E_CITY_BUILDING_SETTINGS;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// God altar: back to town, an upgrade popup, the result screen, character management,
			// the creature viewer or an info popup.
			case eGameState.E_GOD_ALTAR:
				
				if(mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lScreenCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");
					
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_GOD_ALTAR_LEVEL_UP)
				{
					// mParam1 goes to the level-up popup unchanged.
					GameObject lPopupGodAltarLevelUp = PopupManager.Instance.enqueue("GodAltarLevelUp", "GodAltarLevelUp", mTransition.mParam1);
					
					mState = eGameState.E_GOD_ALTAR_LEVEL_UP;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_GOD_ALTAR_RANK_UP)
				{
					// The rank-up popup receives "param1;param2".
					GameObject lPopupGodAltarUpgrade = PopupManager.Instance.enqueue("GodAltarUpgrade", "GodAltarUpgrade", mTransition.mParam1 + ";" + mTransition.mParam2);
					
					mState = eGameState.E_GOD_ALTAR_RANK_UP;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_GOD_ALTAR_SKILL_UP)
				{
					// The skill-up popup receives "param1;param2;param3", using the same popup as
					// rank-up with one more field.
					GameObject lPopupGodAltarUpgrade = PopupManager.Instance.enqueue("GodAltarUpgrade", "GodAltarUpgrade", mTransition.mParam1 + ";" + mTransition.mParam2 + ";" + mTransition.mParam3);
					
					mState = eGameState.E_GOD_ALTAR_SKILL_UP;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_GOD_ALTAR_RESULT)
				{
					// The result screen receives its parameters joined with commas.
					GameObject lScreenGodAltarResult = ScreenManager.Instance.enqueue("GodAltarResult", mTransition.mParam1 + "," + mTransition.mParam2 + "," + mTransition.mParam3);
					
					mState = eGameState.E_GOD_ALTAR_RESULT;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT)
				{
					// mParam1 goes to the character management screen.
					GameObject lScreenCharacterManagement = ScreenManager.Instance.enqueue("CharacterManagement", mTransition.mParam1);
					
					mState = eGameState.E_CHARACTER_MANAGEMENT;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CREATURE_VIEWER)
				{
					// The viewer is told which state opened it, so it can return there:
					// "E_GOD_ALTAR,<param1>".
					GameObject lScreenCharacterViewer = PopupManager.Instance.enqueue("CharacterViewer", "CharacterViewer", eGameState.E_GOD_ALTAR.ToString() + "," + mTransition.mParam1);
					
					mState = eGameState.E_CREATURE_VIEWER;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_GOD_ALTAR_INFO)
				{
					string lWichInfo = "";
					// mParam1 must be the exact name of a ScreenGodAltar.eAction value, because
					// Enum.Parse throws otherwise. A value not listed below leaves the popup name
					// empty.
					switch((ScreenGodAltar.eAction)System.Enum.Parse(typeof(ScreenGodAltar.eAction), mTransition.mParam1))
					{
						case ScreenGodAltar.eAction.E_EVOLVE: 		lWichInfo = "GodAltarInfoEvolve";	break; 
						case ScreenGodAltar.eAction.E_LEVEL_UP:		lWichInfo = "GodAltarInfoLevelUp";	break; 
						case ScreenGodAltar.eAction.E_RANK_UP:		lWichInfo = "GodAltarInfoRankUp";	break; 
						case ScreenGodAltar.eAction.E_SKILL_UP:		lWichInfo = "GodAltarInfoSkillUp";	break; 
					}

					// The chosen name is used as both popup name and type, and mParam1 is passed
					// along as well.
					GameObject lPopupGodAltarInfo = PopupManager.Instance.enqueue(lWichInfo, lWichInfo, mTransition.mParam1);
					
					mState = eGameState.E_GOD_ALTAR_INFO;
					lSkipCallbacks = true;
					__done();
				}
				
				break;

			// The altar's popup states return to E_GOD_ALTAR by setting mState only.
			case eGameState.E_GOD_ALTAR_INFO:
				if (mTransition.mTo == eGameState.E_GOD_ALTAR)
				{
					mState = eGameState.E_GOD_ALTAR;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			case eGameState.E_GOD_ALTAR_LEVEL_UP:
				if (mTransition.mTo == eGameState.E_GOD_ALTAR)
				{
					mState = eGameState.E_GOD_ALTAR;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
				
			// After rank-up the result screen receives two fields, "p1,p2"; when opened straight
			// from the altar it receives three.
			case eGameState.E_GOD_ALTAR_RANK_UP:
				if (mTransition.mTo == eGameState.E_GOD_ALTAR_RESULT)
				{
					GameObject lScreenGodAltarResult = ScreenManager.Instance.enqueue("GodAltarResult", mTransition.mParam1 + "," + mTransition.mParam2);
					
					mState = eGameState.E_GOD_ALTAR_RESULT;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_GOD_ALTAR)
				{
					mState = eGameState.E_GOD_ALTAR;
					lSkipCallbacks = true;
					__done();
				}
				break;
			
			case eGameState.E_GOD_ALTAR_SKILL_UP:
				if (mTransition.mTo == eGameState.E_GOD_ALTAR_RESULT)
				{
					// The first join uses a comma and the second a semicolon, for example "a,b;c".
					// The result screen must split it the same way.
					GameObject lScreenGodAltarResult = ScreenManager.Instance.enqueue("GodAltarResult", mTransition.mParam1 + "," + mTransition.mParam2 + ";" + mTransition.mParam3);
					
					mState = eGameState.E_GOD_ALTAR_RESULT;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_GOD_ALTAR)
				{
					mState = eGameState.E_GOD_ALTAR;
					lSkipCallbacks = true;
					__done();
				}
				break;

			// Leaving the result enqueues GodAltar again with "param1,param2".
			case eGameState.E_GOD_ALTAR_RESULT:
				if (mTransition.mTo == eGameState.E_GOD_ALTAR)
				{
					GameObject lScreenGodAltar = ScreenManager.Instance.enqueue("GodAltar", mTransition.mParam1 + "," + mTransition.mParam2);
					
					mState = eGameState.E_GOD_ALTAR;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// The trade screen returns to town by changing mState only.
			case eGameState.E_TRADE_SYSTEM:
				if(mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// World map: back to town, a level's detail, or the special map.
			case eGameState.E_MAP:
				if(mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					// Tracked as Map to Town before CityBuilding is enqueued.
					TrackingStatesManager.TrackRuneGameState(TrackingStatesManager.eGameState.Map, TrackingStatesManager.eGameState.Town);

					GameObject lScreenCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");
					
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_MAP_DETAIL)
				{
					// The dungeon source is set to Map before the detail opens. Later moves after
					// a battle may overwrite it with Replay or Dungeon.
					TrackingStatesManager.Instance.DungeonSource = TrackingStatesManager.eDungeonSource.Map;
                    ScreenManager.Instance.enqueue("MapDetail", mTransition.mParam1);					
					
					mState = eGameState.E_MAP_DETAIL;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_SD_MAP)
				{
					GameObject lScreenMap = ScreenManager.Instance.enqueue("MapSD");
					
					mState = eGameState.E_SD_MAP;
					lSkipCallbacks = true;
					__done();
				}
				break;

			// Special map: back to town, a level's detail, or the world map.
			case eGameState.E_SD_MAP:

				if(mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lScreenCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");
					
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_SD_MAP_DETAIL)
				{
					TrackingStatesManager.Instance.DungeonSource = TrackingStatesManager.eDungeonSource.Map;
					GameObject lScreenMap = ScreenManager.Instance.enqueue("MapSDDetail", mTransition.mParam1);
					
					mState = eGameState.E_SD_MAP_DETAIL;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_MAP)
				{
                    // The world map is enqueued here with an explicit empty argument.
                    ScreenManager.Instance.enqueue("Map", "");
					
					mState = eGameState.E_MAP;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Level detail: back to the map, on to team selection, to town, or to the instant
			// tickets popup.
			case eGameState.E_MAP_DETAIL:
				if(mTransition.mTo == eGameState.E_MAP)
				{
                    ScreenManager.Instance.enqueue("Map");
					
					mState = eGameState.E_MAP;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_TEAM_SELECTION)
				{
					// The selection screen receives key:value pairs separated by ';', for example
					// "levelSku:L;difficultyLevelSku:D;allyAvatar:..;enemyAvatar:..;energy:..".
					ScreenManager.Instance.enqueue("CharacterSelection", "levelSku:" + mTransition.mParam1 + ";difficultyLevelSku:" + mTransition.mParam2 + ";allyAvatar:" + mTransition.mParam3 + ";enemyAvatar:" + mTransition.mParam4 + ";energy:" + mTransition.mParam5 );
                    // The detail screen is closed after the selection screen has been enqueued.
                    ScreenManager.Instance.close("MapDetail");
					
					mState = eGameState.E_TEAM_SELECTION;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");
					
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_PLAY_INSTANT_TICKETS)
				{
					// mParam1 goes to the tickets popup, which is placed on the normal UI layer.
					GameObject lTickets = PopupManager.Instance.enqueue("Tickets", "Tickets", mTransition.mParam1.ToString(),  UIManager.eUILayer.E_NORMAL_UI  );
					
					mState = eGameState.E_PLAY_INSTANT_TICKETS;
					lSkipCallbacks = true;
					__done();
				}
				break;

			// Tickets popup: back to the level detail, or on to its rewards popup.
			case eGameState.E_PLAY_INSTANT_TICKETS:
				if (mTransition.mTo == eGameState.E_MAP_DETAIL)
				{
					mState = eGameState.E_MAP_DETAIL;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_PLAY_INSTANT_TICKETS_REWARDS)
				{
					GameObject lRewards = PopupManager.Instance.enqueue("TicketsReward", "TicketsReward");
					
					mState = eGameState.E_PLAY_INSTANT_TICKETS_REWARDS;
					lSkipCallbacks = true;
					__done();
				}
				break;

			// Rewards return to the detail state without enqueuing a screen.
			case eGameState.E_PLAY_INSTANT_TICKETS_REWARDS:
				if (mTransition.mTo == eGameState.E_MAP_DETAIL)
				{
					mState = eGameState.E_MAP_DETAIL;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Special map detail: back to the special map, on to team selection, to the world map,
			// or to town; it has no tickets popup.
			case eGameState.E_SD_MAP_DETAIL:
				if(mTransition.mTo == eGameState.E_SD_MAP)
				{
					GameObject lScreenCityBuilding = ScreenManager.Instance.enqueue("MapSD");
					
					mState = eGameState.E_SD_MAP;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_TEAM_SELECTION)
				{
					// Built in the same key:value format as from the level detail, with mParam1 to
					// mParam5 in order.
					ScreenManager.Instance.enqueue("CharacterSelection", "levelSku:" + mTransition.mParam1 + ";difficultyLevelSku:" + mTransition.mParam2 + ";allyAvatar:" + mTransition.mParam3 + ";enemyAvatar:" + mTransition.mParam4 + ";energy:" + mTransition.mParam5 );
					ScreenManager.Instance.close("MapSDDetail");
					
					mState = eGameState.E_TEAM_SELECTION;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_MAP)
				{
					GameObject lScreenMap = ScreenManager.Instance.enqueue("Map");
					
					mState = eGameState.E_MAP;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");
					
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			case eGameState.E_RESOURCES_POPUP:
				if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				break;

			case eGameState.E_CHAT:
				if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				break;

				
			// Quests: back to town, or the team-back popup when a mission ends.
			case eGameState.E_QUESTS:
				if(mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_QUESTS_MISSION_END)
				{
					// The team-back popup takes no argument.
					GameObject lDialogConfirmToWork = PopupManager.Instance.enqueue("TeamBack", "TeamBack");
						
					mState = eGameState.E_QUESTS_MISSION_END;
					lSkipCallbacks = true;
					__done();
				}
				break;

			// After a quest mission ends: the rare reward popup, town, or back to quests.
			case eGameState.E_QUESTS_MISSION_END:
				
				if (mTransition.mTo == eGameState.E_QUESTS_MISSION_END_RARE_REWARD)
				{
					GameObject lPopupRareReward = PopupManager.Instance.enqueue("RareReward", "RareReward");
						
					mState = eGameState.E_QUESTS_MISSION_END_RARE_REWARD;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_QUESTS)
				{
					// When the quests manager exists, the screen is preselected with the creatures
					// of the assigned mission. Otherwise it opens with an empty argument.
					ManagerQuests lManagerQuests = ManagerQuests.getThis();
					if (lManagerQuests  != null)
					{
						// The result of getMission is read without a null check, so the assigned
						// mission SKU must resolve to a mission.
						ManagerQuests.TMission lMission = lManagerQuests .getMission(lManagerQuests.AssignedMissionSku);
						// The CreatureSkus of that mission are passed as the screen argument.
						GameObject lQuests = ScreenManager.Instance.enqueue("Quests",lMission.CreatureSkus);
					}
					else
					{
						GameObject lQuests = ScreenManager.Instance.enqueue("Quests","");
					}

					mState = eGameState.E_QUESTS;
					lSkipCallbacks = true;
					__done();
				}

				break;
				
			// Gacha screen: back to town, or an item or creature reward.
			case eGameState.E_GATCHA:

				if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");

					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_GATCHA_ITEM_REWARD)
				{
					// mParam1 goes to the item reward popup.
					GameObject lScreenGatchaReward = PopupManager.Instance.enqueue("GatchaReward", "GatchaReward", mTransition.mParam1);
					
					mState = eGameState.E_GATCHA_ITEM_REWARD;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_GATCHA_CREATURE_REWARD)
				{
					// mParam1 may be "creatureId,offer". Only the part before the comma is
					// tracked, while the full string is passed to the screen.
					string[] lRewardVec = mTransition.mParam1.Split(',');
					string creatureId = mTransition.mParam1;
					if(lRewardVec != null && lRewardVec.Length > 1)
					{
						creatureId = lRewardVec[0]; // cut double param: offer is param 0
					}
					
					// Tracked as a new creature from a soulstone. For example, "c1,o1" tracks
					// "c1", while "c1" alone is tracked as it is.
					TrackingStatesManager.TrackRuneMonster(creatureId, TrackingStatesManager.eNewCreature.New_Soulstone);
					// The screen gets the full mParam1 plus the mode name; "c1,o1" becomes
					// "c1,o1,E_GATCHA_PACK".
					ScreenManager.Instance.enqueue("NewCreature", (mTransition.mParam1 + "," + ScreenNewCreature.eMode.E_GATCHA_PACK.ToString()));
					
					mState = eGameState.E_GATCHA_CREATURE_REWARD;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Both reward states return to E_GATCHA by state only.
			case eGameState.E_GATCHA_ITEM_REWARD:
				
				if (mTransition.mTo == eGameState.E_GATCHA)
				{
					mState = eGameState.E_GATCHA;
					lSkipCallbacks = true;
					__done();
				}
				
				break;
				
			case eGameState.E_GATCHA_CREATURE_REWARD:
				
				if (mTransition.mTo == eGameState.E_GATCHA)
				{
					mState = eGameState.E_GATCHA;
					lSkipCallbacks = true;
					__done();
				}
				
				break;

			// Avatar main: skill progression, customization, or back to town.
			case eGameState.E_AVATAR:
				if(mTransition.mTo == eGameState.E_AVATAR_PROGRESSION)
				{
					GameObject lScreenAvatarSkillEdit = ScreenManager.Instance.enqueue("AvatarSkillEdit");

					mState = eGameState.E_AVATAR_PROGRESSION;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_AVATAR_CUSTOMIZE)
				{
					GameObject lPopupAvatarCustomize = ScreenManager.Instance.enqueue("AvatarCustomize");

					mState = eGameState.E_AVATAR_CUSTOMIZE;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");

					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				break;

			// Customization returns to avatar main by enqueuing it again, or to town by state
			// only.
			case eGameState.E_AVATAR_CUSTOMIZE:
				if (mTransition.mTo == eGameState.E_AVATAR)
				{
					GameObject lScreenAvatarMain = ScreenManager.Instance.enqueue("AvatarMain");

					mState = eGameState.E_AVATAR;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Skill progression: back to avatar main, or a preview or choose popup, each given
			// mParam1.
			case eGameState.E_AVATAR_PROGRESSION:
				if (mTransition.mTo == eGameState.E_AVATAR)
				{
					GameObject lScreenAvatarMain = ScreenManager.Instance.enqueue("AvatarMain");

					mState = eGameState.E_AVATAR;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_AVATAR_PROGRESSION_PREVIEW)
				{
					GameObject lPopupSpellUpgradeDetail = PopupManager.Instance.enqueue("SpellUpgradeDetail","SpellUpgradeDetail", mTransition.mParam1);
					
					mState = eGameState.E_AVATAR_PROGRESSION_PREVIEW;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_AVATAR_PROGRESSION_CHOOSE)
				{
					GameObject lPopupSpellUpgradeSelection = PopupManager.Instance.enqueue("SpellUpgradeSelection", "SpellUpgradeSelection", mTransition.mParam1);
					
					mState = eGameState.E_AVATAR_PROGRESSION_CHOOSE;
					lSkipCallbacks = true;
					__done();
				}
				break;

			// Both progression popups return to E_AVATAR_PROGRESSION by state only.
			case eGameState.E_AVATAR_PROGRESSION_PREVIEW:
				if(mTransition.mTo == eGameState.E_AVATAR_PROGRESSION)
				{
					mState = eGameState.E_AVATAR_PROGRESSION;
					lSkipCallbacks = true;
					__done();
				}
				break;
			
			case eGameState.E_AVATAR_PROGRESSION_CHOOSE:
				if(mTransition.mTo == eGameState.E_AVATAR_PROGRESSION)
				{
					mState = eGameState.E_AVATAR_PROGRESSION;
					lSkipCallbacks = true;
					__done();
				}
				break;

			// The lottery and friends popups return to town by state only.
			case eGameState.E_LOTTERY:
				if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			case eGameState.E_FRIENDS_MANAGEMENT:
				if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Character management: town, collection, the god altar, runes or compare; the last
			// three receive mParam1.
			case eGameState.E_CHARACTER_MANAGEMENT:
				
				if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");

					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CHARACTER_COLLECTION)
				{
					GameObject lScreenCharacterCollection = ScreenManager.Instance.enqueue("CharacterCollection");
					
					mState = eGameState.E_CHARACTER_COLLECTION;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_GOD_ALTAR)
				{
					GameObject lScreenGodAltar = ScreenManager.Instance.enqueue("GodAltar", mTransition.mParam1);
					
					mState = eGameState.E_GOD_ALTAR;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT_RUNES)
				{
					GameObject lScreenCharacterRunes = ScreenManager.Instance.enqueue("CharacterRunes", mTransition.mParam1);
					
					mState = eGameState.E_CHARACTER_MANAGEMENT_RUNES;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT_COMPARE)
				{
					GameObject lScreenCharacterCompare = ScreenManager.Instance.enqueue("CharacterCompare", mTransition.mParam1);
					
					mState = eGameState.E_CHARACTER_MANAGEMENT_COMPARE;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Runes screen: back to management or town, or a rune popup for power-up, destroy,
			// sell or ungrave.
			case eGameState.E_CHARACTER_MANAGEMENT_RUNES:

				if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT)
				{
					GameObject lScreenCharacterManagement = ScreenManager.Instance.enqueue("CharacterManagement", mTransition.mParam1);
					
					mState = eGameState.E_CHARACTER_MANAGEMENT;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");

					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT_RUNES_POWER_UP)
				{
					GameObject lPopupRunePowerup = PopupManager.Instance.enqueue("RunePowerup", "RunePowerup", mTransition.mParam1);
					
					mState = eGameState.E_CHARACTER_MANAGEMENT_RUNES_POWER_UP;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT_RUNES_DESTROY)
				{
					// The destroy state opens the RuneEngrave popup with four fields joined by
					// ';', for example "a;b;c;d".
					GameObject lPopupRuneEngrave = PopupManager.Instance.enqueue("RuneEngrave","RuneEngrave", mTransition.mParam1 + ";" + mTransition.mParam2 + ";" + mTransition.mParam3 + ";" + mTransition.mParam4  );
					
					mState = eGameState.E_CHARACTER_MANAGEMENT_RUNES_DESTROY;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT_RUNES_SELL)
				{
					GameObject lDialogConfirmRuneSell = PopupManager.Instance.enqueue("DialogConfirmRuneSell", "DialogConfirmRuneSell", mTransition.mParam1 );
					
					mState = eGameState.E_CHARACTER_MANAGEMENT_RUNES_SELL;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT_RUNES_UNGRAVE)
				{
					GameObject lDialogConfirmRuneSell = PopupManager.Instance.enqueue("DialogConfirmRuneUngrave", "DialogConfirmRuneUngrave", mTransition.mParam1 );
					
					mState = eGameState.E_CHARACTER_MANAGEMENT_RUNES_UNGRAVE;
					lSkipCallbacks = true;
					__done();
				}

				break;
				
			// The ungrave, destroy and sell popups return to the runes state without enqueuing its
			// screen.
			case eGameState.E_CHARACTER_MANAGEMENT_RUNES_UNGRAVE:
				
				if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT_RUNES)
				{
					mState = eGameState.E_CHARACTER_MANAGEMENT_RUNES;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
				
			case eGameState.E_CHARACTER_MANAGEMENT_RUNES_DESTROY:
				
				if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT_RUNES)
				{
					mState = eGameState.E_CHARACTER_MANAGEMENT_RUNES;
					lSkipCallbacks = true;
					__done();
				}
				break;

			case eGameState.E_CHARACTER_MANAGEMENT_RUNES_SELL:
				
				if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT_RUNES)
				{
					mState = eGameState.E_CHARACTER_MANAGEMENT_RUNES;
					lSkipCallbacks = true;
					__done();
				}
				break;

			case eGameState.E_CHARACTER_MANAGEMENT_RUNES_POWER_UP:
				
				if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT_RUNES)
				{
					// The move completes only if the runes screen is still open and can reload.
					// Otherwise the machine is freed and the state stays on power-up.
					if(ScreenManager.Instance.exists("CharacterRunes"))
					{
						GameObject lScreenCharacterRunes = ScreenManager.Instance.enqueue("CharacterRunes");
						ScreenCharacterRunes lComponentSCR = (lScreenCharacterRunes != null) ? lScreenCharacterRunes.GetComponent<ScreenCharacterRunes>() : null;
						if(lScreenCharacterRunes != null && lComponentSCR != null)
						{
							lComponentSCR.reloadFromPowerup();

							mState = eGameState.E_CHARACTER_MANAGEMENT_RUNES;
							lSkipCallbacks = true;
							__done();
						}
					}
				}
				break; 
				
			// Compare: back to management with mParam1, or to town.
			case eGameState.E_CHARACTER_MANAGEMENT_COMPARE:
				
				if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT)
				{
					GameObject lScreenCharacterManagement = ScreenManager.Instance.enqueue("CharacterManagement", mTransition.mParam1);
					
					mState = eGameState.E_CHARACTER_MANAGEMENT;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");

					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				
				break;
				
			// Collection: back to management by state only, the creature viewer, or town.
			case eGameState.E_CHARACTER_COLLECTION:
				
				if (mTransition.mTo == eGameState.E_CHARACTER_MANAGEMENT)
				{
					mState = eGameState.E_CHARACTER_MANAGEMENT;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CREATURE_VIEWER)
				{
					// The viewer gets "E_CHARACTER_COLLECTION,<param1>", which names the state
					// that opened it.
					GameObject lScreenCharacterViewer = PopupManager.Instance.enqueue("CharacterViewer","CharacterViewer",eGameState.E_CHARACTER_COLLECTION.ToString() + "," + mTransition.mParam1);
					
					mState = eGameState.E_CREATURE_VIEWER;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");

					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}


				break;
				
			// The viewer may return to either collection or altar; this case accepts both targets
			// whichever state opened it.
			case eGameState.E_CREATURE_VIEWER:
				
				if (mTransition.mTo == eGameState.E_CHARACTER_COLLECTION)
				{
					mState = eGameState.E_CHARACTER_COLLECTION;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_GOD_ALTAR)
				{
					mState = eGameState.E_GOD_ALTAR;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Team selection: back to either detail, start the battle, or go to town.
			case eGameState.E_TEAM_SELECTION:
				if(mTransition.mTo == eGameState.E_MAP_DETAIL)
				{
					// mParam1 goes to MapDetail unchanged, not as the key:value string.
					GameObject lScreenCharacterSelection = ScreenManager.Instance.enqueue("MapDetail", mTransition.mParam1);
					
					mState = eGameState.E_MAP_DETAIL;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_SD_MAP_DETAIL)
				{
					GameObject lScreenCharacterSelection = ScreenManager.Instance.enqueue("MapSDDetail", mTransition.mParam1);
					
					mState = eGameState.E_SD_MAP_DETAIL;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_PLAYING)
				{
					// Tracked as Map to Battle, whichever map the selection came from.
					TrackingStatesManager.TrackRuneGameState(TrackingStatesManager.eGameState.Map, TrackingStatesManager.eGameState.Battle);

					TrackingStatesManager.Instance.startBattle();

					GameObject lScreenScenarioLoader = ScreenManager.Instance.enqueue("ScenarioLoader");
					// Cycles 0,1,2,0,… with the current count of 3.
					mLoadingScreen = (mLoadingScreen + 1)%mNumLoadingScreen;
					
					TrackingStatesManager.Instance.startLoadingBattle();

					// bool.Parse accepts only "true" or "false", in any letter case; other
					// non-empty text throws before mState changes.
					if(mTransition.mParam4.Length != 0)
					{
						mAllyAvatar = bool.Parse(mTransition.mParam4);
					}
					
					if(mTransition.mParam5.Length != 0)
					{
						mEnemyAvatar = bool.Parse(mTransition.mParam5);
					}
					
					// The team comes from TeamsManager, not from the transition parameters.
					lScreenScenarioLoader.GetComponent<ScreenScenarioLoader>().loadScenario(mTransition.mParam1, mTransition.mParam2, TeamsManager.Instance.getValidIDs(), mEnemyAvatar, false);

					mState = eGameState.E_PLAYING;
					lSkipCallbacks = true;
					__done();
					__CanDim = false;
				}
				else if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");

					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Battle: victory, defeat, or the battle settings popup.
			case eGameState.E_PLAYING:
				if(mTransition.mTo == eGameState.E_VICTORY)
				{
					// The result is sent to tracking before the loot popup is chosen.
					TrackingStatesManager.SendEndBattleEvents(TrackingStatesManager.eBattleResult.Victory);

					bool isPVPBattle = false;
					// The loot popup is chosen from the running scene. PvP and PvP auto battles
					// use the PvP variants; without the "UI" screen the battle counts as not PvP.
					if(ScreenManager.Instance.exists("UI")) 
					{
						ScreenUI lScreenUI = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
						if(lScreenUI.GameScene.IsPVPAutoBattle || lScreenUI.GameScene.IsPVPBattle )
						{
							isPVPBattle = true; 
						}
					}
					if(isPVPBattle)
					{
						PopupManager.Instance.enqueue("VictoryLootPVP", "VictoryLootPVP");
					}
					else
					{
						// Loot after a non-PvP victory receives mParam1; the PvP variant gets no
						// argument.
						PopupManager.Instance.enqueue("VictoryLoot", "VictoryLoot", mTransition.mParam1);
					}

					mState = eGameState.E_VICTORY;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_FAILURE)
				{
					TrackingStatesManager.SendEndBattleEvents(TrackingStatesManager.eBattleResult.Lost);

					bool isPVPBattle = false;
					if(ScreenManager.Instance.exists("UI")) 
					{
						ScreenUI lScreenUI = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
						if(lScreenUI.GameScene.IsPVPAutoBattle || lScreenUI.GameScene.IsPVPBattle)
						{
							isPVPBattle = true; 
						}
					}
					if(isPVPBattle)
					{
						PopupManager.Instance.enqueue("DefeatLootPVP", "DefeatLootPVP");
					}
					else
					{
						// A non-PvP defeat opens DefeatPrev with mParam1.
						PopupManager.Instance.enqueue("DefeatPrev", "DefeatPrev", mTransition.mParam1);         
					}

					
					mState = eGameState.E_FAILURE;
					lSkipCallbacks = true;
					__done();
				}
                else if(mTransition.mTo == eGameState.E_SETTINGS)
				{
                    // Opening battle settings enqueues only the popup and does not touch the
                    // scene.
                    PopupManager.Instance.enqueue("SettingsBattle", "SettingsBattle");
					
					mState = eGameState.E_SETTINGS;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Battle settings: resume, ask to exit to one of four places, or end the battle while
			// the popup is open.
			case eGameState.E_SETTINGS:
                if(mTransition.mTo == eGameState.E_PLAYING)
				{
					mState = eGameState.E_PLAYING;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_MAP_DETAIL)
				{
					// Leaving from battle settings only opens a confirmation. The popup gets
					// "<param1>,<target state>" so it can request the real exit afterwards through
					// E_EXIT_BATTLE.
					PopupManager.Instance.enqueue("DialogConfirmBattleExit", "DialogConfirmBattleExit", mTransition.mParam1 + "," + eGameState.E_MAP_DETAIL.ToString());
					
					mState = eGameState.E_EXIT_BATTLE;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_SD_MAP_DETAIL)
				{
					PopupManager.Instance.enqueue("DialogConfirmBattleExit", "DialogConfirmBattleExit", mTransition.mParam1 + "," + eGameState.E_SD_MAP_DETAIL.ToString());
					
					mState = eGameState.E_EXIT_BATTLE;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					// Same confirmation for town, with its target name appended after mParam1.
					PopupManager.Instance.enqueue("DialogConfirmBattleExit", "DialogConfirmBattleExit", mTransition.mParam1 + "," + eGameState.E_CITY_BUILDING.ToString());
					mState = eGameState.E_EXIT_BATTLE;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_ARENA)
				{
					PopupManager.Instance.enqueue("DialogConfirmBattleExit", "DialogConfirmBattleExit", mTransition.mParam1 + "," + eGameState.E_ARENA.ToString());
					mState = eGameState.E_EXIT_BATTLE;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_VICTORY)
				{
					// Same victory handling as from E_PLAYING, followed by closing the settings
					// popup.
					TrackingStatesManager.SendEndBattleEvents(TrackingStatesManager.eBattleResult.Victory);

					bool isPVPBattle = false;
					if(ScreenManager.Instance.exists("UI")) 
					{
						ScreenUI lScreenUI = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
						if(lScreenUI.GameScene.IsPVPAutoBattle || lScreenUI.GameScene.IsPVPBattle )
						{
							isPVPBattle = true; 
						}
					}
					if(isPVPBattle)
					{
						PopupManager.Instance.enqueue("VictoryLootPVP", "VictoryLootPVP");
					}
					else
					{
						PopupManager.Instance.enqueue("VictoryLoot", "VictoryLoot",mTransition.mParam1);
					}	

					// Battle settings may be open when the battle ends, so they are closed here.
					PopupManager.Instance.close("SettingsBattle");
					
					mState = eGameState.E_VICTORY;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_FAILURE)
				{
					// Same defeat handling as from E_PLAYING, followed by closing the settings
					// popup.
					TrackingStatesManager.SendEndBattleEvents(TrackingStatesManager.eBattleResult.Lost);

					bool isPVPBattle = false;
					if(ScreenManager.Instance.exists("UI")) 
					{
						ScreenUI lScreenUI = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
						if(lScreenUI.GameScene.IsPVPAutoBattle || lScreenUI.GameScene.IsPVPBattle )
						{
							isPVPBattle = true; 
						}
					}
					if(isPVPBattle)
					{
						PopupManager.Instance.enqueue("DefeatLootPVP", "DefeatLootPVP");
					}
					else
					{
						PopupManager.Instance.enqueue("DefeatPrev", "DefeatPrev", mTransition.mParam1);
					}
					
					PopupManager.Instance.close("SettingsBattle");
					
					mState = eGameState.E_FAILURE;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// After unloading, the flow reaches its destination here; each branch enqueues that
			// destination's screen.
			case eGameState.E_EXITING_BATTLE:
				if(mTransition.mTo == eGameState.E_MAP_DETAIL)
				{
                    ScreenManager.Instance.enqueue("MapDetail", mTransition.mParam1);

					mState = eGameState.E_MAP_DETAIL;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_SD_MAP_DETAIL)
				{
					GameObject lScreenMap = ScreenManager.Instance.enqueue("MapSDDetail", mTransition.mParam1);
					
					mState = eGameState.E_SD_MAP_DETAIL;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					GameObject lCityBuilding = ScreenManager.Instance.enqueue("CityBuilding");
					
					mState = eGameState.E_CITY_BUILDING;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_ARENA)
				{
					GameObject lPVPMainScreen = ScreenManager.Instance.enqueue("PVPMain");
					
					mState = eGameState.E_ARENA;
					lSkipCallbacks = true;
					__done();
				}
				else if (mTransition.mTo == eGameState.E_TEAM_SELECTION)
				{
					// mParam1 must already hold the whole selection argument here; this branch
					// does not build the key:value string.
					ScreenManager.Instance.enqueue("CharacterSelection", mTransition.mParam1);
					
					mState = eGameState.E_TEAM_SELECTION;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Exit confirmation: cancel back to the battle, or leave for one of four destinations.
			case eGameState.E_EXIT_BATTLE:
				if(mTransition.mTo == eGameState.E_PLAYING)
				{
					// Cancelling only restores E_PLAYING. Dimming stays off, because nothing on
					// this path turned it back on.
					mState = eGameState.E_PLAYING;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_MAP_DETAIL)
				{
					// The actual exit. Unloading starts, the battle is tracked as abandoned and
					// the scene is destroyed. The state becomes E_EXITING_BATTLE, and the
					// requested destination is reached by a later move from there.
					if(ScreenManager.Instance.exists("UI"))
					{
						// The destination and mParam1 are handed to the unloader before the scene
						// is destroyed.
						ManagerUnloading.getThis().unload(eGameState.E_MAP_DETAIL, mTransition.mParam1);

						TrackingStatesManager.SendEndBattleEvents(TrackingStatesManager.eBattleResult.Abandoned);

						GameObject go = ScreenManager.Instance.enqueue("UI");
                        ScreenUI lScreenUI = go.GetComponent<ScreenUI>();
                        lScreenUI.GameScene.destroy();

						// Wave banners are closed so they do not stay over the map detail screen.
						ScreenManager.Instance.close("WaveIntro");
						ScreenManager.Instance.close("WaveOuttro");
						
						mState = eGameState.E_EXITING_BATTLE;
						lSkipCallbacks = true;
						__done();
						__CanDim = true;
					}	
				}
				else if(mTransition.mTo == eGameState.E_SD_MAP_DETAIL)
				{
					if(ScreenManager.Instance.exists("UI"))
					{
						ManagerUnloading.getThis().unload(eGameState.E_SD_MAP_DETAIL, mTransition.mParam1);

						TrackingStatesManager.SendEndBattleEvents(TrackingStatesManager.eBattleResult.Abandoned);

						GameObject go = ScreenManager.Instance.enqueue("UI");
                        ScreenUI lScreenUI = go.GetComponent<ScreenUI>();
                        lScreenUI.GameScene.destroy();

						ScreenManager.Instance.close("WaveIntro");
						ScreenManager.Instance.close("WaveOuttro");
						
						mState = eGameState.E_EXITING_BATTLE;
						lSkipCallbacks = true;
						__done();
						__CanDim = true;
					}	
				}
				else if(mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					if(ScreenManager.Instance.exists("UI"))
					{
						// The town and arena exits pass no parameter to the unloader.
						ManagerUnloading.getThis().unload(eGameState.E_CITY_BUILDING);

						TrackingStatesManager.SendEndBattleEvents(TrackingStatesManager.eBattleResult.Abandoned);

						GameObject go = ScreenManager.Instance.enqueue("UI");
						ScreenUI lScreenUI = go.GetComponent<ScreenUI>();
						lScreenUI.GameScene.destroy();
						// The time scale is reset because the battle may have left it changed.
						Time.timeScale = 1;
						
						mState = eGameState.E_EXITING_BATTLE;
						lSkipCallbacks = true;
						__done();
						__CanDim = true;
					}	
				}
				else if(mTransition.mTo == eGameState.E_ARENA)
				{
					if(ScreenManager.Instance.exists("UI"))
					{
						ManagerUnloading.getThis().unload(eGameState.E_ARENA);

						TrackingStatesManager.SendEndBattleEvents(TrackingStatesManager.eBattleResult.Abandoned);

						GameObject go = ScreenManager.Instance.enqueue("UI");
						ScreenUI lScreenUI = go.GetComponent<ScreenUI>();
						lScreenUI.GameScene.destroy();
						Time.timeScale = 1;
						
						mState = eGameState.E_EXITING_BATTLE;
						lSkipCallbacks = true;
						__done();
						__CanDim = true;
					}	
				}
				break;
				
			// Victory: new creature, new rune, continue, avatar level-up, or leaving for the
			// arena.
			case eGameState.E_VICTORY:
				if(mTransition.mTo == eGameState.E_NEW_CREATURE)
				{
					// As in the gacha branch, only the part before the first comma is tracked when
					// there is one.
					string[] lRewardVec = mTransition.mParam1.Split(',');
					string creatureId = mTransition.mParam1;
					if(lRewardVec != null && lRewardVec.Length > 1)
					{
						creatureId = lRewardVec[0]; // cut double param: offer is param 0
					}
					
					TrackingStatesManager.TrackRuneMonster(creatureId, TrackingStatesManager.eNewCreature.New_Reward);
				
					// The screen gets mParam1 and the victory-popup mode name.
					ScreenManager.Instance.enqueue("NewCreature", (mTransition.mParam1 + "," + ScreenNewCreature.eMode.E_VICTORY_POPUP.ToString()));
				
					mState = eGameState.E_NEW_CREATURE;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_NEW_RUNE)
				{
					// mParam1 goes to the rune popup.
					PopupManager.Instance.enqueue("NewRune", "NewRune", mTransition.mParam1);
					
					mState = eGameState.E_NEW_RUNE;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_VICTORY_CONTINUE)
				{
					// The navigation popup receives a fixed status argument.
					PopupManager.Instance.enqueue("VictoryNav", "VictoryNav", "status:victory");
					
					mState = eGameState.E_VICTORY_CONTINUE;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_AVATAR_LEVEL_UP)
				{
					// Avatar level-up after a victory; its own case can return to E_VICTORY.
					PopupManager.Instance.enqueue("AvatarLevelUp", "AvatarLevelUp", mTransition.mParam1);
					
					mState = eGameState.E_AVATAR_LEVEL_UP;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_ARENA)
				{
					// Leaving for the arena unloads and destroys the scene; the arena screen
					// itself is reached later from E_EXITING_BATTLE.
					ManagerUnloading.getThis().unload(eGameState.E_ARENA);
					
					GameObject go = ScreenManager.Instance.enqueue("UI");
					ScreenUI lScreenUI = go.GetComponent<ScreenUI>();
					lScreenUI.GameScene.destroy();
					Time.timeScale = 1;

					mState = eGameState.E_EXITING_BATTLE;
					lSkipCallbacks = true;
					__CanDim = true;
					__done();
				}
				break;
				
			// Level-up popup: back to defeat loot, victory or missions, whichever is requested.
			case eGameState.E_AVATAR_LEVEL_UP:
				if(mTransition.mTo == eGameState.E_FAILURE_LOOT)
				{
					mState = eGameState.E_FAILURE_LOOT;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_VICTORY)
				{
					mState = eGameState.E_VICTORY;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_MISSIONS)
				{
					mState = eGameState.E_MISSIONS;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Defeat: defeat loot, a retry, or leaving for the arena.
			case eGameState.E_FAILURE:
				if(mTransition.mTo == eGameState.E_FAILURE_LOOT)
				{
					PopupManager.Instance.enqueue("DefeatLoot", "DefeatLoot", mTransition.mParam1);
					
					mState = eGameState.E_FAILURE_LOOT;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_PLAYING)
				{
					// A retry is tracked as Battle to Battle, with the dungeon source set to
					// Replay.
					TrackingStatesManager.TrackRuneGameState(TrackingStatesManager.eGameState.Battle, TrackingStatesManager.eGameState.Battle);

					TrackingStatesManager.Instance.DungeonSource = TrackingStatesManager.eDungeonSource.Replay;
					TrackingStatesManager.Instance.startBattle();

					if(ScreenManager.Instance.exists("UI"))
					{
						GameObject go = ScreenManager.Instance.enqueue("UI");
						ScreenUI lScreenUI = go.GetComponent<ScreenUI>();
						// A retry restarts the existing scene at its configured wave instead of
						// reloading it, and is tracked as a replay.
						lScreenUI.GameScene.restart(lScreenUI.GameScene.CurrentSceneConfig.Wave);
						Time.timeScale = 1;

						// __CanDim is not set here. It has stayed false since the battle began,
						// because reaching E_FAILURE does not turn dimming back on.
						mState = eGameState.E_PLAYING;
						lSkipCallbacks = true;
						__done();
					}

				}
				else if(mTransition.mTo == eGameState.E_ARENA)
				{
					// Same arena exit as after a victory.
					ManagerUnloading.getThis().unload(eGameState.E_ARENA);

					GameObject go = ScreenManager.Instance.enqueue("UI");
					ScreenUI lScreenUI = go.GetComponent<ScreenUI>();
					lScreenUI.GameScene.destroy();
					Time.timeScale = 1;

					mState = eGameState.E_EXITING_BATTLE;
					lSkipCallbacks = true;
					__CanDim = true;
					__done();
				}
				break;
				
			// Defeat loot: continue to navigation, or open the avatar level-up popup.
			case eGameState.E_FAILURE_LOOT:
				if(mTransition.mTo == eGameState.E_FAILURE_CONTINUE)
				{
					PopupManager.Instance.enqueue("DefeatNav", "DefeatNav", "status:defeat");
					
					mState = eGameState.E_FAILURE_CONTINUE;
					lSkipCallbacks = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_AVATAR_LEVEL_UP)
				{
					PopupManager.Instance.enqueue("AvatarLevelUp", "AvatarLevelUp", mTransition.mParam1);
					
					mState = eGameState.E_AVATAR_LEVEL_UP;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Defeat navigation: replay through team selection, or leave for either detail or
			// town.
			case eGameState.E_FAILURE_CONTINUE:
				if(mTransition.mTo == eGameState.E_TEAM_SELECTION)
				{
					// The unloader receives the same key:value string that the map details give to
					// team selection.
					ManagerUnloading.getThis().unload(eGameState.E_TEAM_SELECTION, "levelSku:" + mTransition.mParam1 + ";difficultyLevelSku:" + mTransition.mParam2 + ";allyAvatar:" + mTransition.mParam3 + ";enemyAvatar:" + mTransition.mParam4 + ";energy:" + mTransition.mParam5 );

					GameObject go = ScreenManager.Instance.enqueue("UI");
					ScreenUI lScreenUI = go.GetComponent<ScreenUI>();
					// The same difficulty SKU as the battle just played counts as a replay. A
					// different one counts as a new dungeon entry.
					if (lScreenUI.GameScene.CurrentSceneConfig.DifficultyLevelSku == mTransition.mParam2)
					{
						TrackingStatesManager.Instance.DungeonSource = TrackingStatesManager.eDungeonSource.Replay;
					}
					else
					{
						TrackingStatesManager.Instance.DungeonSource = TrackingStatesManager.eDungeonSource.Dungeon;
					}
					// The scene config was read above; destroy comes after it, so the comparison
					// uses the battle that just ended.
					lScreenUI.GameScene.destroy();
					
					
					Time.timeScale = 1;
					
					mState = eGameState.E_EXITING_BATTLE;
					lSkipCallbacks = true;
					__CanDim = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_MAP_DETAIL)
				{
					if(ScreenManager.Instance.exists("UI"))
					{
						ManagerUnloading.getThis().unload(eGameState.E_MAP_DETAIL, mTransition.mParam1);

						// Tracked as Battle to Map for both map exits.
						TrackingStatesManager.TrackRuneGameState(TrackingStatesManager.eGameState.Battle, TrackingStatesManager.eGameState.Map);

						GameObject go = ScreenManager.Instance.enqueue("UI");
						ScreenUI lScreenUI = go.GetComponent<ScreenUI>();
						lScreenUI.GameScene.destroy();
						Time.timeScale = 1;
						
						mState = eGameState.E_EXITING_BATTLE;
						lSkipCallbacks = true;
						__CanDim = true;
						__done();
					}
				}
				else if(mTransition.mTo == eGameState.E_SD_MAP_DETAIL)
				{
					if(ScreenManager.Instance.exists("UI"))
					{
						ManagerUnloading.getThis().unload(eGameState.E_SD_MAP_DETAIL, mTransition.mParam1);

						TrackingStatesManager.TrackRuneGameState(TrackingStatesManager.eGameState.Battle, TrackingStatesManager.eGameState.Map);

						GameObject go = ScreenManager.Instance.enqueue("UI");
						ScreenUI lScreenUI = go.GetComponent<ScreenUI>();
						lScreenUI.GameScene.destroy();
						Time.timeScale = 1;
						
						mState = eGameState.E_EXITING_BATTLE;
						lSkipCallbacks = true;
						__CanDim = true;
						__done();
					}
				}
				else if(mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					if(ScreenManager.Instance.exists("UI"))
					{
						// The town exit passes mParam1 to the unloader here, unlike the exit from
						// the confirmation popup.
						ManagerUnloading.getThis().unload(eGameState.E_CITY_BUILDING, mTransition.mParam1);

						TrackingStatesManager.TrackRuneGameState(TrackingStatesManager.eGameState.Battle, TrackingStatesManager.eGameState.Town);

						GameObject go = ScreenManager.Instance.enqueue("UI");
						ScreenUI lScreenUI = go.GetComponent<ScreenUI>();
						lScreenUI.GameScene.destroy();
						Time.timeScale = 1;
						
						mState = eGameState.E_EXITING_BATTLE;
						lSkipCallbacks = true;
						__CanDim = true;
						__done();
					}
				}
				break;
				
			// The new creature and new rune states return to victory by state only.
			case eGameState.E_NEW_CREATURE:
				if(mTransition.mTo == eGameState.E_VICTORY)
				{
					mState = eGameState.E_VICTORY;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			// Victory navigation: the same four exits as defeat navigation, without the tracking
			// calls on the map and town exits.
			case eGameState.E_VICTORY_CONTINUE:
				if(mTransition.mTo == eGameState.E_TEAM_SELECTION)
				{
					ManagerUnloading.getThis().unload(eGameState.E_TEAM_SELECTION, "levelSku:" + mTransition.mParam1 + ";difficultyLevelSku:" + mTransition.mParam2 + ";allyAvatar:" + mTransition.mParam3 + ";enemyAvatar:" + mTransition.mParam4 + ";energy:" + mTransition.mParam5 );

					GameObject go = ScreenManager.Instance.enqueue("UI");
					ScreenUI lScreenUI = go.GetComponent<ScreenUI>();
					if (lScreenUI.GameScene.CurrentSceneConfig.DifficultyLevelSku == mTransition.mParam2)
					{
						TrackingStatesManager.Instance.DungeonSource = TrackingStatesManager.eDungeonSource.Replay;
					}
					else
					{
						TrackingStatesManager.Instance.DungeonSource = TrackingStatesManager.eDungeonSource.Dungeon;
					}

					lScreenUI.GameScene.destroy();
					
					
					Time.timeScale = 1;
					
					mState = eGameState.E_EXITING_BATTLE;
					lSkipCallbacks = true;
					__CanDim = true;
					__done();
				}
				else if(mTransition.mTo == eGameState.E_MAP_DETAIL)
				{
					if(ScreenManager.Instance.exists("UI"))
					{
						ManagerUnloading.getThis().unload(eGameState.E_MAP_DETAIL, mTransition.mParam1);
						ScreenUI lScreenUI = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
						lScreenUI.GameScene.destroy();
						Time.timeScale = 1;
						mState = eGameState.E_EXITING_BATTLE;
						lSkipCallbacks = true;
						__CanDim = true;
						__done();
					}
				}
				else if(mTransition.mTo == eGameState.E_SD_MAP_DETAIL)
				{
					if(ScreenManager.Instance.exists("UI"))
					{
						ManagerUnloading.getThis().unload(eGameState.E_SD_MAP_DETAIL, mTransition.mParam1);
						ScreenUI lScreenUI = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
						lScreenUI.GameScene.destroy();
						Time.timeScale = 1;
						mState = eGameState.E_EXITING_BATTLE;
						lSkipCallbacks = true;
						__CanDim = true;
						__done();
					}
				}
				else if(mTransition.mTo == eGameState.E_CITY_BUILDING)
				{
					if(ScreenManager.Instance.exists("UI"))
					{
						ManagerUnloading.getThis().unload(eGameState.E_CITY_BUILDING, mTransition.mParam1);

						ScreenUI lScreenUI = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
						lScreenUI.GameScene.destroy();
						Time.timeScale = 1;
						mState = eGameState.E_EXITING_BATTLE;
						lSkipCallbacks = true;
						__CanDim = true;
						__done();
					}
				}
				break;
				
			case eGameState.E_NEW_RUNE:
				
				if(mTransition.mTo == eGameState.E_VICTORY)
				{
					mState = eGameState.E_VICTORY;
					lSkipCallbacks = true;
					__done();
				}
				break;
				
			}
		}
		
		// This only happens when no branch matched. It clears the request so the machine does not
		// retry it every frame.
		if( lSkipCallbacks == false )
		{
			mInternalState 	= eInternalState.E_READY_TO_CHANGE;
			mTransition 	= null;
		}
	}
	
	//
	private void __updateWaiting()
	{
		// Only E_SPEND has work here; for any other mState the call does nothing.
		switch(mState)
		{
		// This finishes a spend and returns to the state that was current before it.
		case eGameState.E_SPEND:
			// __done runs before mState is restored, so the callback still sees E_SPEND as the
			// current state.
			__done();
			mState = mPrevState;
			break;
		}
	}

	//
	private void Update()
	{
		// E_READY_TO_CHANGE has no case, so the machine idles until a request arrives.
		switch(mInternalState)
		{
		case eInternalState.E_CHANGING:
				if(mTransition != null)
				{
                    __updateChanging();
				}
			break;
			
		case eInternalState.E_WAITING:
			__updateWaiting();
			break;
		}
		
		// While the state is E_INIT, the frame rate is configured and startGame runs on every
		// frame until a transition leaves E_INIT.
		switch(mState)
		{
            case eGameState.E_INIT:

			QualitySettingsManager.SharedInstance.ConfigureFrameRate();
			startGame();
            break;
		}
		
		// Queued actions are updated after the state machine, once per frame.
		__updateActions();
	}

	/// <summary>
	/// Feeds fixed sample accounts into the merge popup and disables the tutorial.
	/// </summary>
	public void simulateMergeAccount()
	{
		// Does nothing until Awake has created the session delegate.
		if( m_kGameSessionDelegate != null)
		{
			// Two fixed JSON account objects are parsed and handed to the merge popup handler.
			SimpleJSON.JSONNode kServerLocal = SimpleJSON.JSONNode.Parse("{\"sc\":\"7893\", \"mappings\":{\"game\":\"00000000-0000-0000-0000-000000000000\", \"google\":\"000000000000000000000\"}, \"level\":\"5\", \"name\":\"Sample Player One\", \"hc\":\"234\", \"lastSession\":\"1473415880629\"}");
			SimpleJSON.JSONNode kServerCloud = SimpleJSON.JSONNode.Parse("{\"sc\":\"12896\", \"level\":\"9\", \"name\":\"Sample Player Two\", \"hc\":\"757\", \"lastSession\":\"1473316093809\"}");
			m_kGameSessionDelegate.onMergeShowPopupNeeded(CaletyConstants.PopupMergeType.POPUP_MERGE_LOCAL_OR_ONLINE_ACCOUNTS, kServerCloud, kServerLocal);
			// The tutorial is turned off through the global configuration.
			GlobalConfiguration.TUTORIAL_ENABLED = false;
		}

	}

	//
	// Awaiting Actions
	//
	public bool hasPendingActions()
	{
		// The result is true only when the list exists and is empty.
		return (mAwaitingActions != null && mAwaitingActions.Count == 0);
	}
	
	//
	private void __preAddAction(IManagerGameFlowAction.eActionType _action)
	{
		// The blocker login screen is created once, on the first queued action, and reused
		// afterwards.
		if (mScreenLogin == null)
		{
			// The blocker screen is enqueued with an empty argument. If enqueue returns null,
			// mScreenLogin stays null and the next queued action tries again.
			GameObject lScreen = ScreenManager.Instance.enqueue("Login", "", UIManager.eUILayer.E_BLOCKER_UI);
			if (lScreen != null)
			{
				mScreenLogin = lScreen.GetComponent<ScreenLogin>();
			}
		}

		Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Adding action " + _action.ToString() + "...");
	}
	
	//
	private void __postAction(IManagerGameFlowAction _action)
	{
        if(_action != null)
        {
            // Game actions are queued only while logged in, and only if the send succeeded. A
            // failed send logs out of the server. While logged out they are dropped with no
            // effect.
            if(_action.IsActionGame)
		    {
			    if(IsLogged)
			    {
				    // The direct cast requires every action that reports IsActionGame to derive
				    // from ManagerGameFlowActionGameAction, or it throws InvalidCastException.
				    if(((ManagerGameFlowActionGameAction)_action).Sent)
				    {
					    __preAddAction(_action.Type);
					    // Added after __preAddAction, so the blocker screen exists before its
					    // Locked flag is set.
					    mAwaitingActions.Add(_action);
					    // Each queued game action sets the lock to its own Block flag, so the last
					    // one added decides whether input is blocked.
					    mScreenLogin.Locked = ((ManagerGameFlowActionGameAction)_action).Block;
				    }
				    else
				    {
						// A game action that was not sent logs out of the server instead of being
						// queued.
						GameSessionManager.SharedInstance.LogOutFromServer(false);
						Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Action " + _action.ToString() + " not sent");
				    }
			    }
		    }
		    else
		    {
			    // Non-game actions such as login and download are always queued and always lock
			    // the blocker.
			    __preAddAction(_action.Type);
			    mAwaitingActions.Add(_action);
			    mScreenLogin.Locked = true;
		    }
        }
		else
		{
			GameSessionManager.SharedInstance.LogOutFromServer(false);
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Action " + _action.ToString() + " not sent");
		}
	}
	
	//
	public void onGameActionSuccess(string _action, string _response)
	{
		if (mAwaitingActions != null)
		{
			for (int i = 0; i < mAwaitingActions.Count; ++i)
			{
				// Finds the first pending game action with this name. Only that one is processed
				// and removed, so duplicates finish one response at a time.
				if (mAwaitingActions[i].IsActionGame && ((ManagerGameFlowActionGameAction)mAwaitingActions[i]).ActionName == _action)
				{
					Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Removing action " + mAwaitingActions[i].Type.ToString() + "...");
					Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Response: " + _response);
					((ManagerGameFlowActionGameAction)mAwaitingActions[i]).process(_response);
					if (mAwaitingActions.Count > 0)
					{
						mAwaitingActions[i].onFinish();
						mAwaitingActions.RemoveAt(i);
						--i;
					}
					// Checked after the removal; while other actions are still pending, the
					// blocker stays locked.
					if (mAwaitingActions.Count == 0)
					{
						// Input is unlocked only after the queue has emptied.
						mScreenLogin.Locked = false;
					}
					break;
				}
			}
		}
	}
	
	//
	public void onGameActionFailure(string _action, int iErrorStatus)
	{
		// Any failed game action ends the server session. The failure is handled through the
		// logout callback rather than per action.
		GameSessionManager.SharedInstance.LogOutFromServer(false);
	}
	
	//
	private void __updateActions()
	{
		if (mAwaitingActions != null)
		{
			for (int i = 0; i < mAwaitingActions.Count; ++i)
			{
				// Each pending action is updated once per frame, in queue order.
				mAwaitingActions[i].update();
				// i is decremented after RemoveAt so the next entry, now at index i, is not
				// skipped.
				if (mAwaitingActions[i].Finished)
				{
					Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Removing action " + mAwaitingActions[i].Type.ToString() + "...");
					mAwaitingActions[i].onFinish();
					mAwaitingActions.RemoveAt(i);
					// For example, with [A, B] and A finished, A is removed, i becomes -1 and the
					// loop's ++i brings it back to 0, so B is updated in the same frame.
					--i;
					if (mAwaitingActions.Count == 0)
					{
						mScreenLogin.Locked = false;
					}
				}
				else if (i == 0 && mScreenLogin != null)
				{
					if (mAwaitingActions[i].IsActionGame)
					{
						// A game action that does not block leaves the text unchanged.
						if (((ManagerGameFlowActionGameAction)mAwaitingActions[i]).Block)
						{
							mScreenLogin.setText(mAwaitingActions[i].Status);
						}
					}
					else
					{
						// Login and download actions always show their status.
						mScreenLogin.setText(mAwaitingActions[i].Status);
					}
				}
			}
		}
	}
	
	//
	// Adders
	//
	public void addActionLogin()
	{
		// The status is set before the action is posted. E_LOGGED is set only later, when the
		// customizer finishes.
		mLoginStatus = eLoginStatus.E_LOGGING;
		__postAction(new ManagerGameFlowActionLogin());
	}
	
	//
	public void addActionDownload()
	{
		// Download is not a game action, so it is queued even while logged out and always locks
		// the blocker.
		__postAction(new ManagerGameFlowActionDownload());
	}
	
	//
	public void addActionTransaction()
	{
		// Game actions like this one are dropped unless IsLogged is true when they are posted.
		__postAction(new ManagerGameFlowActionGameActionTransaction());
	}
	
	//
	public void addActionTransaction(string _shopSku, string _transactionID)
	{
		// The shop SKU and transaction ID are handed to the action object.
		__postAction(new ManagerGameFlowActionGameActionTransaction(_shopSku, _transactionID));
	}
	
	//
	public void addActionUniverse()
	{
		__postAction(new ManagerGameFlowActionGameActionUniverse());
	}
	
	//
	public void addActionAchievementGrant(string _sku, System.Action _callbackWhenDone)
	{
		// The callback is stored in the action object; this class does not call it.
		__postAction(new ManagerGameFlowActionGameActionAchievementGrant(_sku, _callbackWhenDone));
	}
	
	//
	public void addActionDailyGrant(string _sku, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionDailyGrant(_sku, _callbackWhenDone));
	}

	//
	public void addActionDailyReload(System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionDailyReload(_callbackWhenDone));
	}
	
	//
	public void addActionAvatarBuySpell(string _spellSku, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionAvatarBuySpell(_spellSku, _callbackWhenDone));
	}
	
	//
	public void addActionAvatarLevelUp()
	{
		__postAction(new ManagerGameFlowActionGameActionAvatarLevelUp());
	}
	
	//
	public void addActionAvatarRemoveLastSpell(System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionAvatarRemoveLastSpell(_callbackWhenDone));
	}
	
	//
	public void addActionAvatarSetHouse(string _houseSku, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionAvatarSetHouse(_houseSku, _callbackWhenDone));
	}
	
	//
	public void addActionCreatureEvolve(string _creatureSku, System.Action<string> _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionCreatureEvolve(_creatureSku, _callbackWhenDone));
	}
	
	//
	public void addActionCreatureFavorite(string _creatureSku, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionCreatureFavorite(_creatureSku, _callbackWhenDone));
	}
	
	//
	public void addActionRankup(List<string> _sacrificedCreaturesSku, string _rankedCreatureSku, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionCreatureRankup(_sacrificedCreaturesSku, _rankedCreatureSku, _callbackWhenDone));
	}
	
	//
	public void addActionSkillup(List<string> _sacrificedCreaturesSku, string _skilledupCreatureSku, string _spellSku, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionCreatureSkillUp(_sacrificedCreaturesSku, _skilledupCreatureSku, _spellSku, _callbackWhenDone));
	}
	
	//
	public void addActionCreaturePotionConsume(string _creatureSku, string _potionSku, int _potions, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionCreaturePotionConsume(_creatureSku, _potionSku, _potions, _callbackWhenDone));
	}
	
	//
	public void addActionCreatureRuneCouple(string _runeSku, string _creatureSku)
	{
		__postAction(new ManagerGameFlowActionGameActionCreatureRuneCouple(_runeSku, _creatureSku));
	}
	
	//
	public void addActionCreatureRuneDecouple(string _runeSku, string _creatureSku)
	{
		__postAction(new ManagerGameFlowActionGameActionCreatureRuneDecouple(_runeSku, _creatureSku));
	}
	
	//
	public void addActionCreatureRuneDestroy(string _runeID)
	{
		__postAction(new ManagerGameFlowActionGameActionCreatureRuneDestroy(_runeID));
	}
	
	//
	public void addActionCurrencyHC()
	{
		__postAction(new ManagerGameFlowActionGameActionCurrencyHC());
	}
	
	//
	public void addActionCurrencySC()
	{
		__postAction(new ManagerGameFlowActionGameActionCurrencySC());
	}
	
	//
	public void addActionDungeonEnd(string _difficultyLevelSku, int _wave, bool _success, List<IProcessedReward> _rewards, string[] _creatures, System.Action _callbackWhenDone)
	{
		// Two overloads differ only in whether a processed rewards list is passed.
		__postAction(new ManagerGameFlowActionGameActionDungeonEnd(_difficultyLevelSku, _wave, _success, _rewards, _creatures, _callbackWhenDone));
	}

	public void addActionDungeonEnd(string _difficultyLevelSku, int _wave, bool _success, string[] _creatures, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionDungeonEnd(_difficultyLevelSku, _wave, _success, _creatures, _callbackWhenDone));
	}
	
	//
	public void addActionDungeonInstant(string _difficultyLevelSku, int _tickets, List<IProcessedReward> _rewards, string[] _creatures, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionDungeonInstant(_difficultyLevelSku, _tickets, _rewards, _creatures, _callbackWhenDone));
	}
	
	//
	public void addActionDungeonStart(string _difficultyLevelSku, bool _retry, bool _isTutorial, System.Action _callbackWhenDone)
	{
		// _retry and _isTutorial are passed into the start request together with the callback.
		__postAction(new ManagerGameFlowActionGameActionDungeonStart(_difficultyLevelSku, _retry, _isTutorial, _callbackWhenDone));
	}
	
	//
	public void addActionDungeonSpecialEnd(string _difficultyLevelSku, int _wave, bool _success, List<IProcessedReward> _rewards, string[] _creatures, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionDungeonSpecialEnd(_difficultyLevelSku, _wave, _success, _rewards, _creatures, _callbackWhenDone));
	}

	public void addActionDungeonSpecialEnd(string _difficultyLevelSku,int _wave, bool _success, string[] _creatures, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionDungeonSpecialEnd(_difficultyLevelSku, _wave, _success, _creatures, _callbackWhenDone));
	}
	
	//
	public void addActionDungeonSpecialStart(string _difficultyLevelSku, bool _retry, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionDungeonSpecialStart(_difficultyLevelSku, _retry, _callbackWhenDone));
	}
	
	//
	public void addActionGatchaChest(string _gatchaSku, bool _isFree, System.Action<JSONArray> _callbackWhenDone)
	{
		// Callback signatures differ per action; each one is handed to its action unchanged.
		__postAction(new ManagerGameFlowActionGameActionGatchaChest(_gatchaSku, _isFree, _callbackWhenDone));
	}
	
	//
	public void addActionGatchaStone(string _creatureID, string _gatchaSku, bool _isFree, bool _useGatchaParts, System.Action<string, string> _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionGatchaStone(_creatureID, _gatchaSku, _isFree, _useGatchaParts, _callbackWhenDone));
	}
	
	//
	public void addActionInboxCollect(InboxTray.Letter _letter, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionInboxCollect(_letter, _callbackWhenDone));
	}
	
	//
	public void addActionInboxGetAll() 
	{
		__postAction(new ManagerGameFlowActionGameActionInboxGetAll());
	}
	
	//
	public void addActionLotteryEnd(IUIReward.eRewardType _reward, int _amount, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionLotteryEnd(_reward, _amount, _callbackWhenDone));
	}
	
	//
	public void addActionLotteryStart(bool _isFree, System.Action<string> _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionLotteryStart(_isFree, _callbackWhenDone));
	}
	
	//
	public void addActionProfileAvatar()
	{
		__postAction(new ManagerGameFlowActionGameActionProfileAvatar());
	}
	
	//
	public void addActionProfileLanguage(string _newLanguage)
	{
		__postAction(new ManagerGameFlowActionGameActionProfileLanguage(_newLanguage));
	}
	
	//
	public void addActionProfileLocation(string _country)
	{
		__postAction(new ManagerGameFlowActionGameActionProfileLocation(_country));
	}
	
	//
	public void addActionProfileName(string _newName)
	{
		__postAction(new ManagerGameFlowActionGameActionProfileName(_newName));
	}

	//
	public void addActionPVPInfo(string _userId)
	{
		__postAction(new ManagerGameFlowActionGameActionPVPInfo(_userId));
	}
	//
	public void addActionPVPDefenders()
	{
		__postAction(new ManagerGameFlowActionGameActionPVPDefenders());
	}
	
	//
	public void addActionPVPBattleStart(bool _versusMe, System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionPVPBattleStart(_versusMe, _callbackWhenDone));
	}
	
	// Rewards
	public void addActionPVPBattleEnd(bool _success, string _rewardsSku, List<IProcessedReward> _rewards, string[] _creatures, System.Action _callbackWhenDone, bool _isAutoBattle)
	{
		__postAction(new ManagerGameFlowActionGameActionPVPBattleEnd(_success, _rewardsSku, _rewards, _creatures, _callbackWhenDone, _isAutoBattle));
	}	
	
	//
	public void addActionPVPMatchmakingGetNextIdle(bool _versusMe, System.Action<bool> _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionPVPMatchmakingGetNextIdle(_versusMe, _callbackWhenDone));
	}

	//
	public void addActionPVPMatchmakingNewCandidates(System.Action _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionPVPMatchmakingNewCandidates(_callbackWhenDone));
	}
	
	//
	public void addActionRuneSell(string _runeID, System.Action _callbackWhenDonw)
	{
		__postAction(new ManagerGameFlowActionGameActionRuneSell(_runeID, _callbackWhenDonw));
	}
	
	//
	public void addActionRuneUpgrade(string _runeID, System.Action<bool, float, string> _callbackWhenDone)
	{
		__postAction(new ManagerGameFlowActionGameActionRuneUpgrade(_runeID, _callbackWhenDone));
	}
	
	//
	public void addActionShopPurchase(string _purchaseSku)
	{
		__postAction(new ManagerGameFlowActionGameActionShopPurchase(_purchaseSku));
	}
	
	//
	public void addActionTutorialModuleCompleted(string _moduleSku,bool _mainTutoCompleted=false)
	{
		// _mainTutoCompleted defaults to false when only a module is reported.
		__postAction(new ManagerGameFlowActionGameActionTutorialModuleCompleted(_moduleSku,_mainTutoCompleted ));
	}
	
	//
	public void addActionValuesTrackingGet()
	{
		__postAction(new ManagerGameFlowActionGameActionValuesGetTracking());
	}
	
	//
	public void addActionValuesTrackingSet(string _key, string _value)
	{
		__postAction(new ManagerGameFlowActionGameActionValuesSetTracking(_key, _value));
	}

	/// <summary>
	/// Created in Awake and held for the manager's lifetime; the session delegate is also used by
	/// simulateMergeAccount.
	/// </summary>
	private ContentDeltasListener 				m_pContentDeltasListener;
	private CustomizerDelegate 					m_kCustomizerDelegate;
	private GameSessionDelegate 				m_kGameSessionDelegate;
	

	public class ContentDeltasListener : ContentDeltaManager.ContentDeltaListener
	{
		public ContentDeltasListener() {}
		/// <summary>
		/// The initialisation result is not acted on; only the all-downloaded callback continues
		/// the login.
		/// </summary>
		public override void onContentDeltaInitialised(bool bWasSuccessful)
		{
		}
		/// <summary>
		/// Analytics and a funnel step are sent whether or not the download worked. Definitions and
		/// translations reload only on success. Customizations are fetched either way, and that
		/// fetch completes the login.
		/// </summary>
		public override void onContentDeltaAllDownloaded(bool bWasSuccessful)
		{
			LoadingFunnelManager.Instance.send (LoadingFunnelManager.eSteps.E_DELTAS);
			
			if(bWasSuccessful)
			{
				DefinitionsManager.SharedInstance.Reload();
				TranslationsManager.Instance.reloadCurrentLanguage();
			}
			CustomizerManager.SharedInstance.GetCustomizationsFromServer();
		}
	}

	private class CustomizerDelegate : CustomizerManager.CustomizerListener
	{
		public CustomizerDelegate() {}
		/// <summary>
		/// Customization errors and new popups are ignored here.
		/// </summary>
		public override void onCustomizationError(CustomizerManager.eCustomizerError eError, string strSKU, string strAttrib) {}
		public override void onNewPopupReceived() {}
		public override void onCustomizationFinished()
		{
			LoadingFunnelManager.Instance.send (LoadingFunnelManager.eSteps.E_CUSTOMIZER);
			// Content is reloaded before the status is set to E_LOGGED.
			SingletonManager.Instance.reloadContent();
			// This is the point at which the game counts as logged in, after content deltas and
			// customizations have both completed.
			ManagerGameFlow.getThis().LoginStatus = eLoginStatus.E_LOGGED;
			
			// Resources.Load returns null when the asset is missing, which skips all analytics and
			// tracking setup below.
			CaletySettings kCaletySettings = (CaletySettings)Resources.Load("CaletySettings");
			if( kCaletySettings != null  )
			{
				string strFlurryKey = "FLURRY_API_KEY_DEV";
				// Only the production build environment uses the production Flurry key.
				if( kCaletySettings.m_iBuildEnvironmentSelected  == (int)CaletyConstants.eBuildEnvironments.BUILD_PRODUCTION )
				{
					strFlurryKey = "FLURRY_API_KEY_PROD";
				}
				
				// Analytics is initialised with the client build version and the session UID.
				FlurryManager.SharedInstance.Initialise(strFlurryKey, kCaletySettings.GetClientBuildVersion(), GameSessionManager.SharedInstance.GetUID() );

				bool bAppsFlyerNewVersion = false;
				if( ServerManager.SharedInstance.GetServerAuthBConfig() != null )
				{
					bAppsFlyerNewVersion = ServerManager.SharedInstance.GetServerAuthBConfig()["new"].AsBool;
				}
				string strBundleId  = kCaletySettings.GetBundleID();
				AppsFlyerManager.SharedInstance.Initialise("APPSFLYER_DEV_KEY", strBundleId, GameSessionManager.SharedInstance.GetUID() );
				AppsFlyerManager.SharedInstance.SetAndroidGCMKey("GCM_SENDER_ID");
				
				FacebookManager.SharedInstance.Initialise();



                // The tracking config names the event definition file, the start, end and merge
                // event names, the client version, the UID as tracking ID and the session number.
                TrackingManager.TrackingConfig kTrackingConfig = new TrackingManager.TrackingConfig();
                kTrackingConfig.m_eTrackPlatform = TrackingManager.ETrackPlatform.E_TRACK_PLATFORM_ONLINE;
                kTrackingConfig.m_strJSONConfigFilePath = "Tracking/TrackingEvents";

                kTrackingConfig.m_strStartSessionEventName = "01_START_SESSION";
                kTrackingConfig.m_strEndSessionEventName = "02_END_SESSION";
                kTrackingConfig.m_strMergeAccountEventName = "MERGE_ACCOUNTS";

                kTrackingConfig.m_strClientVersion = kCaletySettings.GetClientBuildVersion();
                kTrackingConfig.m_strTrackingID = GameSessionManager.SharedInstance.GetUID();
                kTrackingConfig.m_iSessionNumber = GameSessionManager.SharedInstance.GetSessionID();
                // Keeps at most 2 days of cached tracking logs.
                kTrackingConfig.m_iMaxCachedLoggedDays = 2;
                TrackingManager.SharedInstance.Initialise(ref kTrackingConfig);
			}
			
			// Runs even when the settings asset is missing, in which case the tracking manager
			// above is not initialised.
			TrackingStatesManager.TrackStartSessionEvent();
		}
	}
	
	private class GameSessionDelegate : GameSessionManager.GameSessionListener
	{
		public GameSessionDelegate() {}
		public override void onLogInToServer()
		{
			Debug.Log("ManagerGameFlow onLogInToServer");
			
			LoadingFunnelManager.Instance.send (LoadingFunnelManager.eSteps.E_LOGGEDIN);
			
			QualitySettingsManager.SharedInstance.UploadQualitySettingsToServer();
			// Starting content deltas begins the chain: deltas downloaded, then customizer, then
			// logged in.
			ContentDeltaManager.SharedInstance.Initialise((string)"AssetsLUT/assetsLUT",(string)ServerManager.SharedInstance.GetServerConfig().m_strServerApplicationSecretKey);

			// The settings asset is loaded again here, independently of the customizer delegate.
			CaletySettings kCaletySettings = (CaletySettings)Resources.Load("CaletySettings");
			// Server CRCs are reviewed only in environments ordered below stage QC.
			if( (kCaletySettings != null) && (kCaletySettings.m_iBuildEnvironmentSelected < (int)CaletyConstants.eBuildEnvironments.BUILD_STAGE_QC) )
			{
				// Only the Languages and Content folders are reviewed.
				List<string> strContentFolders = new List<string>();
				strContentFolders.Add("Languages");
				strContentFolders.Add("Content");
				ContentDeltaManager.SharedInstance.ReviewCurrentServerCRCs( ref strContentFolders );
			}
		}
		
		//
		public override void onLogInFailed()
		{
			Debug.Log("ManagerGameFlow onLogInFailed");
			
			// A failed login shows the same server feedback popup as a lost connection.
			onShowLostConnection();
		}
		
		//
		public override void onLogOutFromServer()
		{
			TrackingStatesManager.TrackMainTutoFailedStep(TutorialManager.Instance.GetLastTrackingStepCompleted(), TutorialManager.Instance.GetLastTrackingTutorialDuration(), TutorialManager.Instance.GetLastTrackingStepDuration(), TutorialManager.Instance.GetLastTrackingStepClicksCounter());
			TrackingStatesManager.TrackEndSessionEvent();
			// The state is set to not logged before openOOS runs.
			ManagerGameFlow.getThis().LoginStatus = eLoginStatus.E_NOT_LOGGED;
			
			Debug.Log("ManagerGameFlow onLogOutFromServer");

			ManagerGameFlow.getThis().openOOS();
		}
		
		public override void onMergeShowPopupNeeded( CaletyConstants.PopupMergeType eType , SimpleJSON.JSONNode kLocalAccount, SimpleJSON.JSONNode kCloudAccount)
		{
			Debug.Log("ManagerGameFlow onMergeShowPopupNeeded: " + eType.ToString() );
			// Each merge type opens its own UI; any other value does nothing.
			switch(eType)
			{
				case CaletyConstants.PopupMergeType.POPUP_MERGE_LOCAL_OR_ONLINE_ACCOUNTS:
				{
					// The merge popup goes on the system messages layer, above the normal UI.
					PopupMerge lPopupMerge = PopupManager.Instance.enqueue("Merge", "Merge", "", UIManager.eUILayer.E_SYSTEM_MESSAGES_UI).GetComponent<PopupMerge>();
					lPopupMerge.setTab(PopupMerge.eTab.E_MERGE_2_ACCOUNTS);
					lPopupMerge.setAccounts(kLocalAccount, kCloudAccount);
					
					break;
				}
				case CaletyConstants.PopupMergeType.POPUP_MERGE_DIFFERENT_GAMECENTER_ACOUNT_WITH_PROGRESS:
				{
					PopupMerge lPopupMerge = PopupManager.Instance.enqueue("Merge", "Merge", "", UIManager.eUILayer.E_SYSTEM_MESSAGES_UI).GetComponent<PopupMerge>();
					lPopupMerge.setTab(PopupMerge.eTab.E_MERGE_1_ACCOUNT);
					// For a different account that has progress, only the cloud account is shown.
					lPopupMerge.setAccounts(null, kCloudAccount);
					break;
				}
				case CaletyConstants.PopupMergeType.POPUP_MERGE_DIFFERENT_GAMECENTER_ACOUNT_WITHOUT_PROGRESS:
				{
					// When the other account has no progress, only a system message is shown.
					PopupDialogSystemMessage.OpenDialogSystemMessage(PopupDialogSystemMessage.eType.E_MERGE_DIFFERENT_ACCOUNT_WITHOUT_PROGRESS);
					break;
				}
			}
		}
		
		//
		public override void onMergeSucceeded()
		{
			Debug.Log("ManagerGameFlow onMergeSucceeded");

			// After a merge, the tracking session is closed and restarted with the current UID and
			// session.
			CaletySettings kCaletySettings = (CaletySettings)Resources.Load("CaletySettings");
			if( kCaletySettings != null  )
			{
				// The old session is ended before the tracking manager is initialised again.
				TrackingStatesManager.TrackEndSessionEvent();

				TrackingManager.TrackingConfig kTrackingConfig = new TrackingManager.TrackingConfig();
				kTrackingConfig.m_eTrackPlatform = TrackingManager.ETrackPlatform.E_TRACK_PLATFORM_ONLINE;
				kTrackingConfig.m_strJSONConfigFilePath = "Tracking/TrackingEvents";
				kTrackingConfig.m_strStartSessionEventName = "01_START_SESSION";
				kTrackingConfig.m_strEndSessionEventName = "02_END_SESSION";
				kTrackingConfig.m_strMergeAccountEventName = "MERGE_ACCOUNTS";
				kTrackingConfig.m_strClientVersion = kCaletySettings.GetClientBuildVersion();
				kTrackingConfig.m_strTrackingID = GameSessionManager.SharedInstance.GetUID();
				kTrackingConfig.m_iSessionNumber = GameSessionManager.SharedInstance.GetSessionID();
				kTrackingConfig.m_iMaxCachedLoggedDays = 2;
				TrackingManager.SharedInstance.Initialise(ref kTrackingConfig);

				// The new session starts only after that initialisation.
				TrackingStatesManager.TrackStartSessionEvent();
			}
		}
		
		//
		public override void onNewAppVersionNeeded()
		{
			Debug.Log("ManagerGameFlow onNewAppVersionNeeded");
			
			// Version and maintenance notices both use the system message popup.
			PopupDialogSystemMessage.OpenDialogSystemMessage(PopupDialogSystemMessage.eType.E_NEW_VERSION_NEEDED);
		}
		
		//
		public override void onShowMaintenanceMode()
		{
			Debug.Log("ManagerGameFlow onShowMaintenanceMode");
			PopupDialogSystemMessage.OpenDialogSystemMessage(PopupDialogSystemMessage.eType.E_MAINTENANCE_MODE);
		}
		
		//
		public override void onUserBlackListed()
		{
			// Only logged; no popup is opened for this event.
			Debug.Log("ManagerGameFlow onUserBlackListed");
		}
		
		//
		public override void onGameCenterAuthenticationFinished()
		{
			Debug.Log("ManagerGameFlow onGameCenterAuthenticationFinished");
		}
		
		//
		public override void onGameCenterNotAuthenticatedException()
		{
			Debug.Log("ManagerGameFlow onGameCenterNotAuthenticatedException");
		}
		
		//
		public override void onGameCenterAuthenticationCancelled()
		{
			Debug.Log("ManagerGameFlow onGameCenterAuthenticationCancelled");
		}
		
		//
		public override void onGameCenterAuthenticatedFailed()
		{
			Debug.Log("ManagerGameFlow onGameCenterAuthenticatedFailed");

			PopupDialogSystemMessage.OpenDialogSystemMessage(PopupDialogSystemMessage.eType.E_GAMECENTER_AUTH_FAILED);
		}
		
		//
		public override void onGetAchievementsInfo(Dictionary<string, GameCenterManager.GameCenterAchievement> kAchievementsInfo)
		{
		}
		
		//
		public override void onGetLeaderboardScore(string strLeaderboardSKU, int iScore, int iRank)
		{
		}
		
		//
		public override void onRequestGameReset()
		{
			Debug.Log("ManagerGameFlow onRequestGameReset");
		}	
		
		//
		public override void onGamePlayActionProcessed(string strAction, string strResponseData)
		{
			// Server responses are matched to queued actions by action name in
			// onGameActionSuccess.
			ManagerGameFlow.getThis().onGameActionSuccess(strAction, strResponseData);
		}
		
		//
		public override void onGamePlayActionFailed(string strAction, int iErrorStatus)
		{
			// Forwarded failures end the session whichever action failed.
			ManagerGameFlow.getThis().onGameActionFailure(strAction, iErrorStatus);
		}
		
		//
		public override void onShowAccountsConflict()
		{
			PopupDialogSystemMessage.OpenDialogSystemMessage(PopupDialogSystemMessage.eType.E_ACCOUNT_CONFLICT_AND_EXIT);
		}
		
		//
		public override void onShowLostConnection()
		{
			// An open feedback popup is switched to its failed tab instead of opening a second
			// one.
			if(PopupManager.Instance.exists("ServerFeedback"))
			{
				PopupManager.Instance.enqueue("ServerFeedback", "ServerFeedback").GetComponent<PopupServerFeedback>().setTab(PopupServerFeedback.eTab.E_FAILED, false);
			}
			else
			{
				PopupManager.Instance.enqueue("ServerFeedback", "ServerFeedback", "", UIManager.eUILayer.E_SYSTEM_MESSAGES_UI);
			}
		}

		//
		public override void onShowLostConnectionRecovery()
		{
			// Recovery switches an open feedback popup to its success tab. If none is open, a new
			// popup is opened without choosing a tab here.
			if(PopupManager.Instance.exists("ServerFeedback"))
			{
				PopupManager.Instance.enqueue("ServerFeedback", "ServerFeedback").GetComponent<PopupServerFeedback>().setTab(PopupServerFeedback.eTab.E_SUCCESS, false);
			}
			else
			{
				PopupManager.Instance.enqueue("ServerFeedback", "ServerFeedback", "", UIManager.eUILayer.E_SYSTEM_MESSAGES_UI);
			}
		}
	}
}
