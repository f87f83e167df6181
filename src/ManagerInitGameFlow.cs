/*
 * Runs the boot sequence that comes before the main scene. A small state machine goes from
 * E_STARTING through a two-step resolution change and an optional Android permission check to
 * E_INIT. In E_INIT it loads the "Main" scene and stops in E_IDLE. Requests go through
 * changeState, which records a TTransition and runs Update at once; __updateChanging accepts only
 * the allowed edges and clears the transition either way. Update also does each state's per-frame
 * work, paced by mChangeResTimer and staged by mChangeResState. The nested listener shows the
 * permission popups and, when the permission flow finishes, moves the flow to E_INIT through
 * getThis.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class ManagerInitGameFlow : MonoBehaviour
{
	/// <summary>
	/// mState starts at E_STARTING because it is the first value and the field is not initialised.
	/// E_IDLE is set only by __startGame, has no Update case and no accepted transition, so the
	/// flow does no more work after the scene load.
	/// </summary>
	public enum eGameState
	{
		E_STARTING,
        E_CHANGE_RESOLUTION,
        E_ANDROID_PERMISSIONS,
        E_INIT,
        E_IDLE
	}



    //-----------------------------------------------------
    private class AndroidPermissionsListener : AndroidPermissionsManager.AndroidPermissionsListenerBase
    {
        //-----------------------------------------------
        private GameObject mConfirmPopup;

        //-----------------------------------------------
        public AndroidPermissionsListener()
            : base()
        {

        }

        //-----------------------
        private void __openPopup(PopupDialogSystemMessage.eType _type)
        {
            UIManager _UIManager = UIManager.Instance;
            // Both objects are looked up by their full hierarchy path on every open, and the
            // dialog is set up only when both exist; otherwise mConfirmPopup may be left null.
            GameObject _popupBlocker = GameObject.Find("Canvas (Popups)/PopupBlocker");

            this.mConfirmPopup = GameObject.Find("Canvas (Popups)/PopupDialogSystemMessage");

            
            if (this.mConfirmPopup != null && _popupBlocker != null)
            {
                // Setting both CanvasGroup alphas to 1 makes the blocker and the dialog visible.
                _popupBlocker.GetComponent<CanvasGroup>().alpha = 1.0f;
                this.mConfirmPopup.GetComponent<CanvasGroup>().alpha = 1.0f;

                // A PopupDialogSystemMessage component is added on every open, then set up with an
                // empty configure argument and the tab the caller chose.
                this.mConfirmPopup.AddComponent<PopupDialogSystemMessage>();
                this.mConfirmPopup.GetComponent<PopupDialogSystemMessage>().configure(string.Empty );
                this.mConfirmPopup.GetComponent<PopupDialogSystemMessage>().setTab(_type);
            }
        }

        //-------------------------------
        public override void onAndroidPermissionPopupNeeded(CaletyConstants.PopupConfig kPopupConfig)
        {
            Debug.Log("onAndroidPermissionPopupNeeded: " + kPopupConfig.m_strMessage);
            // The button count picks the tab: two buttons give E_ANDROID_PERMISSION and one gives
            // E_ANDROID_PERMISSION_EXIT. With any other count no dialog is opened here, and the
            // lines below use whatever mConfirmPopup already holds.
            if (kPopupConfig.m_kPopupButtons.Count == 2)
            {
                __openPopup(PopupDialogSystemMessage.eType.E_ANDROID_PERMISSION);
            }
            else if (kPopupConfig.m_kPopupButtons.Count == 1)
            {
                __openPopup(PopupDialogSystemMessage.eType.E_ANDROID_PERMISSION_EXIT);
            }


            for (int i = 0; i < kPopupConfig.m_kPopupButtons.Count; i++)
            {
                bool _bHighlighted = false;
                // A single button is always highlighted; with two, only index 1 is, so buttons 0
                // and 1 get false and true.
                if ((kPopupConfig.m_kPopupButtons.Count == 1) || (kPopupConfig.m_kPopupButtons.Count == 2 && i == 1))
                {
                    _bHighlighted = true;
                }

                AndroidPermissionsManager.AndroidPermissionsPopupButton kButton = (AndroidPermissionsManager.AndroidPermissionsPopupButton)kPopupConfig.m_kPopupButtons[i];

                // The loop index is cast straight to ePopupButton, so button i fills the slot
                // whose enum value is i and gets that button's response delegate.
                this.mConfirmPopup.GetComponent<PopupDialogSystemMessage>().setButtonTextAndDelegate((PopupDialogSystemMessage.ePopupButton)i, kButton.m_strText, kButton.m_pOnResponse, _bHighlighted);
            }

            this.mConfirmPopup.GetComponent<PopupDialogSystemMessage>().setText(kPopupConfig.m_strMessage);

        }



        public override void onAndroidPermissionsFinished()
        {
            Debug.Log("onAndroidPermissionsFinished");
            // Closes the dialog if one was found, then requests E_INIT. changeState accepts that
            // from E_ANDROID_PERMISSIONS or E_CHANGE_RESOLUTION and ignores it from any other
            // state.
            if (this.mConfirmPopup != null)
            {
                this.mConfirmPopup.GetComponent<PopupDialogSystemMessage>().close();
            }

            ManagerInitGameFlow.getThis().changeState(ManagerInitGameFlow.eGameState.E_INIT);
        }
    }

    //----------------------
    // TRANSITION ---------
    //----------------------
    private class TTransition
	{
		/// <summary>
		/// Target and payload of a pending change. changeState fills every field, while
		/// __changeState sets only mTo.
		/// </summary>
		public eGameState mTo;
		public string mParam1;
		public string mParam2;
		public string mParam3;
		public string mParam4;
		public string mParam5;
		public string mParam6;
		/// <summary>
		/// Invoked by __done only when the change is accepted; a rejected change discards it
		/// without calling it.
		/// </summary>
		public System.Action mCallbackWhenDone;
	}



	/// <summary>
	/// Kept in a field after it is handed to the permissions manager in the second resolution step.
	/// </summary>
	private AndroidPermissionsListener m_pAndroidPermissionsListener = null;
	private eGameState mState;
	/// <summary>
	/// E_READY_TO_CHANGE, the default value, lets a request in; E_CHANGING marks a transition
	/// waiting for __updateChanging.
	/// </summary>
	private eInternalState mInternalState;
	private eGameState mPrevState;
    private static ManagerInitGameFlow mThis = null;
	/// <summary>
	/// Created on demand and set back to null by __done or by a rejected change, so it is non-null
	/// only while a change is pending.
	/// </summary>
	private TTransition mTransition = null;

    /// <summary>
    /// Starts at E_CHANGE_RES_WAIT_1, the enum's first value, because the field is not initialised.
    /// </summary>
    private eChangeResState mChangeResState;
    private DeltaTimer mChangeResTimer = new DeltaTimer(false);
    /// <summary>
    /// Wait between the resolution change and the permission setup, in the units DeltaTimer.Start
    /// takes.
    /// </summary>
    private readonly float CHANGE_RES_STEP_TIME = 400f;

	/// <summary>
	/// Finds the object by the name Awake gives it and caches the component. If no object has that
	/// name, GetComponent is called on null and throws.
	/// </summary>
	public static ManagerInitGameFlow getThis()
	{
		if ( mThis == null )
		{
			GameObject _gameFlow = GameObject.Find("InitGameFlowManager");		
			mThis = _gameFlow.GetComponent<ManagerInitGameFlow>();
        }
		return mThis;
	}

	void Awake()
	{
		// Renaming the object is what lets getThis find it by name.
		base.gameObject.name = "InitGameFlowManager";
	}

	public void startGame()
	{
		// Delegates to ManagerQualitySettings, which sets the language and sends the main game
		// flow to the splash or a performance test.
		ManagerQualitySettings.getThis().startGame();
	}


	void OnDestroy()
	{
		// When this object is destroyed, it reports the session end and the tutorial's last step,
		// durations and click count to tracking.
		TrackingStatesManager.TrackEndSessionEvent();
		TrackingStatesManager.TrackMainTutoFailedStep(TutorialManager.Instance.GetLastTrackingStepCompleted(), TutorialManager.Instance.GetLastTrackingTutorialDuration(), TutorialManager.Instance.GetLastTrackingStepDuration(), TutorialManager.Instance.GetLastTrackingStepClicksCounter());
	}

    //------------------------------------
    // PUBLIC METHODS RELATED TO CHANGE ---
    //------------------------------------
    public void changeState(eGameState _to, System.Action _callbackWhenOK = null, string _param1 = "", string _param2 = "", string _param3 = "", string _param4 = "", string _param5 = "", string _param6 = "")
	{
		// A request is ignored when it targets the current state or another change is still
		// pending. Accepted requests overwrite the fields of the reused TTransition.
		if ( _to != this.mState && this.mInternalState == eInternalState.E_READY_TO_CHANGE )
		{
			if ( mTransition == null )
			{
				mTransition = new TTransition ();
			}
            
			mTransition.mTo = _to;
			mTransition.mParam1 = _param1;
			mTransition.mParam2 = _param2;
			mTransition.mParam3 = _param3;
			mTransition.mParam4 = _param4;
			mTransition.mParam5 = _param5;
			mTransition.mParam6 = _param6;
			mTransition.mCallbackWhenDone = _callbackWhenOK;
			
			mInternalState = eInternalState.E_CHANGING;
			// Calling Update here applies the transition in the same call instead of on the next
			// frame. It also runs the new state's per-frame work right away.
			Update ();
		}
	}

	private void __changeState(eGameState _to)
	{
		// Same acceptance rule as changeState, but it records only the target and does not call
		// Update, so the change is applied on the next frame.
		if ( _to != this.mState && this.mInternalState == eInternalState.E_READY_TO_CHANGE )
		{
			if ( mTransition == null )
			{
				mTransition = new TTransition ();
			}
			mTransition.mTo = _to;
			
			mInternalState = eInternalState.E_CHANGING;
		}
	}
	//------------------------------------
	// ------------------------------------
	// ------------------------------------
	private void __done(bool _done = true)
	{
		// The internal state returns to ready before the callback runs, and the transition is
		// cleared only after it.
		this.mInternalState = eInternalState.E_READY_TO_CHANGE;
		if ( _done && mTransition.mCallbackWhenDone != null )
		{
			mTransition.mCallbackWhenDone();
		}
		this.mTransition = null;
	}

    //
    enum eChangeResState
    {
        /// <summary>
        /// WAIT_1 reads and changes the resolution, and WAIT_2 sets up permissions; each step runs
        /// only once mChangeResTimer has finished.
        /// </summary>
        E_CHANGE_RES_WAIT_1,
        E_CHANGE_RES_WAIT_2,
    }

    //------------------------------------
    // ------------------------------------
    // ------------------------------------
    private void __updateChanging()
	{
		bool _changed = false;

		Debug.TaggedLog ( DebugTags.GAMEPLAY_TAG, "Changing to state <color=#ffffff>" + this.mTransition.mTo + "</color> from <color=#ffffff>" + this.mState + "</color>" );

		// Allowed edges are E_STARTING to E_CHANGE_RESOLUTION, E_CHANGE_RESOLUTION to
		// E_ANDROID_PERMISSIONS or E_INIT, and E_ANDROID_PERMISSIONS to E_INIT. Every other pair,
		// including any request made from E_INIT or E_IDLE, leaves _changed false.
		switch ( this.mState )
		{
        case eGameState.E_STARTING:
                if (this.mTransition.mTo == eGameState.E_CHANGE_RESOLUTION)
                {
                    mState = eGameState.E_CHANGE_RESOLUTION;
                    _changed = true;
                    __done();
                }
                break;

        case eGameState.E_CHANGE_RESOLUTION:
                if (mTransition.mTo == eGameState.E_ANDROID_PERMISSIONS)
                {
                    mState = eGameState.E_ANDROID_PERMISSIONS;
                    _changed = true;
                    __done();
                }
                else if (mTransition.mTo == eGameState.E_INIT)
                {
                    mState = eGameState.E_INIT;
                    _changed = true;
                    __done();
                }
                break;

        case eGameState.E_ANDROID_PERMISSIONS:
                if (mTransition.mTo == eGameState.E_INIT)
                {
                    mState = eGameState.E_INIT;
                    _changed = true;
                    __done();
                }
                break;

        }

		// NO LOGRO CAMBIAR ESTADO
		if ( !_changed )
		{
			// A rejected request keeps mState as it was, reopens the flow to new requests and
			// drops the transition together with its callback.
			mInternalState = eInternalState.E_READY_TO_CHANGE;
			this.mTransition = null;
		}
	}

	//------------------------------------
	// ------------------------------------
	// ------------------------------------
	private enum eInternalState
	{
		E_READY_TO_CHANGE,
		E_CHANGING,
		E_WAITING,
	}

    //-----------------------------------
    // UPDATE -----------------------
    //-----------------------------------
    void Update()
    {
        // A pending transition is handled first so the state switch below already sees the new
        // state.
        switch (this.mInternalState)
        {
            case eInternalState.E_CHANGING:
                if (this.mTransition != null)
                {
                    this.__updateChanging();
                }
                break;

            case eInternalState.E_WAITING:
                break;
        }

        switch (this.mState)
        {

            case eGameState.E_STARTING:
                // The timer is started before changeState because changeState calls Update again.
                // That nested call reaches the E_CHANGE_RESOLUTION case and checks this timer.
                this.mChangeResTimer.Start(100f);
                this.changeState(eGameState.E_CHANGE_RESOLUTION);
                break;

            case eGameState.E_CHANGE_RESOLUTION:
                // Clears depth and colour to black on every frame while the resolution is being
                // changed.
                GL.Clear(true, true, Color.black);

                // The first sub-step waits 100 timer units after start, and the second waits
                // CHANGE_RES_STEP_TIME (400) after the first.
                if (this.mChangeResTimer.IsFinished())
                {
                    switch (this.mChangeResState)
                    {
                        case eChangeResState.E_CHANGE_RES_WAIT_1:
                            {
                                UIUtils.RetrieveNativeResolution();
                                UIUtils.ChangeResolutionToInchExpected();
                                this.mChangeResTimer.Start(this.CHANGE_RES_STEP_TIME);
                                this.mChangeResState = eChangeResState.E_CHANGE_RES_WAIT_2;
                            }
                            break;
                        case eChangeResState.E_CHANGE_RES_WAIT_2:
                            {
                                // Sets English without a UI refresh, so the permission texts
                                // looked up below come from English. ManagerQualitySettings later
                                // applies the language stored in PersistenceManager.
                                TranslationsManager.Instance.setLanguageFromISOStringNoUI("en");

                                // When the settings asset cannot be loaded, the permission step is
                                // skipped and the flow goes straight to E_INIT.
                                CaletySettings kSettings = (CaletySettings)Resources.Load("CaletySettings");
                                if (kSettings != null)
                                {
                                    m_pAndroidPermissionsListener = new AndroidPermissionsListener();
                                    // The listener is registered before Initialise and the check,
                                    // so popup and finish callbacks have a receiver.
                                    AndroidPermissionsManager.SharedInstance.SetListener(m_pAndroidPermissionsListener);

                                    //initialize

                                    AndroidPermissionsManager.AndroidPermissionsConfig kConfig = new AndroidPermissionsManager.AndroidPermissionsConfig();

                                    for (int i = 0; i < kSettings.m_kAndroidDangerousPermissions.Count; i++)
                                    {
                                        AndroidPermissionsManager.AndroidDangerousPermission kPermission = new AndroidPermissionsManager.AndroidDangerousPermission();
                                        kPermission.m_strPermission = kSettings.m_kAndroidDangerousPermissions[i];

                                        string _strKey = kSettings.m_kAndroidDangerousPermissions[i];
                                        // Each permission maps to its translation key. For
                                        // example, "android.permission.CAMERA" becomes
                                        // "android_permission_CAMERA", then
                                        // "ANDROID_PERMISSION_CAMERA", then
                                        // "TID_ANDROID_PERMISSION_CAMERA".
                                        _strKey = _strKey.Replace(".", "_").ToUpper();
                                        _strKey = "TID_" + _strKey;

                                        kPermission.m_strPermissionsMessage = TranslationsManager.Instance.get(_strKey);

                                        kConfig.m_kAndroidDangerousPermissions.Add(kPermission);
                                    }

                                    // Shared texts for the settings hint, the exit message and the
                                    // four button labels.
                                    kConfig.m_strPermissionsInSettingsMessage = TranslationsManager.Instance.get("TID_POPUP_ANDROID_PERMISSION_SETTINGS_TEXT");

                                    kConfig.m_strPermissionsShutdownMessage = TranslationsManager.Instance.get("TID_POPUP_ANDROID_PERMISSION_EXIT");
                                    kConfig.m_strPopupButtonYes = TranslationsManager.Instance.get("TID_POPUP_ANDROID_PERMISSION_ALLOW");
                                    kConfig.m_strPopupButtonNo = TranslationsManager.Instance.get("TID_POPUP_ANDROID_PERMISSION_DENY");
                                    kConfig.m_strPopupButtonSettings = TranslationsManager.Instance.get("TID_POPUP_ANDROID_PERMISSION_SETTINGS");
                                    kConfig.m_strPopupButtonExit = TranslationsManager.Instance.get("TID_EXIT_GAME");

                                    AndroidPermissionsManager.SharedInstance.Initialise(ref kConfig);

                                    // The flow enters E_ANDROID_PERMISSIONS, with the frame rate
                                    // lowered to 10, only when a dangerous permission is not
                                    // granted. Leaving that state goes through the listener's
                                    // onAndroidPermissionsFinished.
                                    if (!AndroidPermissionsManager.SharedInstance.CheckDangerousPermissions())
                                    {
                                        Application.targetFrameRate = 10;
                                        this.changeState(eGameState.E_ANDROID_PERMISSIONS);
                                    }
                                }
                                else
                                {
                                    this.changeState(eGameState.E_INIT);
                                }
                            }
                            break;
                    }

                }
                break;

            case eGameState.E_INIT:
                // __startGame switches to E_IDLE, so the scene load is requested only once.
                __startGame();
                break;
        }
    }

    //-----------------------
    private void __startGame()
    {
        SceneManager.LoadScene("Main");
        mState = eGameState.E_IDLE;
    }
}
