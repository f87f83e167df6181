/*
 * Runs a one-at-a-time check of Android runtime (dangerous) permissions, driven by Unity's
 * per-frame Update. Initialise copies the configuration and starts the native plugin.
 * CheckDangerousPermissions then arms the loop, or reports completion at once when the device is
 * below API 23 or the list is empty. Each Update step takes the next permission and asks the
 * native side whether it is granted. If it is not, the listener gets a popup config whose buttons
 * carry callbacks that request the permission, open system settings or quit. The native answer
 * arrives as a JSON event that either lets the loop advance or steps it back so the same
 * permission is checked again.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using SimpleJSON;

public class AndroidPermissionsManager : MonoBehaviour
{
    /// <summary>
    /// Only SharedInstance assigns this, on first access.
    /// </summary>
    private static AndroidPermissionsManager   s_pInstance = null;

	public static AndroidPermissionsManager SharedInstance
    {
		get 
		{		
			// The component is created through GameContext.AddMainComponent on first access and
			// reused after that.
			if (s_pInstance == null)
				s_pInstance = GameContext.AddMainComponent<AndroidPermissionsManager> ();
			return s_pInstance; 		
		}
    }

//////////////////////////////////////////////////////////////////////////

    public class AndroidPermissionsListenerBase
    {
        /// <summary>
        /// Receives a fully built popup: a message plus buttons whose m_pOnResponse handlers belong
        /// to this manager. The base does nothing, so a subclass must show the popup and invoke the
        /// chosen button's handler for the check to go on.
        /// </summary>
        public virtual void onAndroidPermissionPopupNeeded(CaletyConstants.PopupConfig kPopupConfig){}
        /// <summary>
        /// Raised when the list is exhausted, either at once from CheckDangerousPermissions when
        /// there is nothing to check, or later from Update.
        /// </summary>
        public virtual void onAndroidPermissionsFinished(){}
    };

//////////////////////////////////////////////////////////////////////////

    public class AndroidDangerousPermission
    {
        /// <summary>
        /// Android permission name, also used as the PlayerPrefs key that records that the settings
        /// popup was shown.
        /// </summary>
        public string   m_strPermission;
        /// <summary>
        /// Text shown in the yes/no popup, and with the settings message appended in the settings
        /// popup.
        /// </summary>
        public string   m_strPermissionsMessage;
        public bool     m_bNativePopupShown;
        /// <summary>
        /// Set on a PERMISSION_ALWAYS_DENIED answer. It lives on the config's list element, so it
        /// holds for later checks until Initialise replaces the config.
        /// </summary>
        public bool     m_bSaidNO;

		public AndroidDangerousPermission()
        {
            m_strPermission = string.Empty;
            m_strPermissionsMessage = string.Empty;
            m_bNativePopupShown = false;
            m_bSaidNO = false;
        }

        /// <summary>
        /// Field-by-field copy, used when the config's list is duplicated.
        /// </summary>
        public AndroidDangerousPermission(AndroidDangerousPermission kRef)
        {
            m_strPermission = kRef.m_strPermission;
            m_strPermissionsMessage = kRef.m_strPermissionsMessage;
            m_bNativePopupShown = kRef.m_bNativePopupShown;
            m_bSaidNO = kRef.m_bSaidNO;
        }
    }

//////////////////////////////////////////////////////////////////////////

    public class AndroidPermissionsConfig
    {
        public List<AndroidDangerousPermission> m_kAndroidDangerousPermissions;
        public string m_strPermissionsInSettingsMessage;
        public string m_strPermissionsShutdownMessage;
        public string m_strPopupButtonYes;
        public string m_strPopupButtonNo;
        public string m_strPopupButtonSettings;
        public string m_strPopupButtonExit;
        
		/// <summary>
		/// Button labels default to English text and both message strings start empty.
		/// </summary>
		public AndroidPermissionsConfig()
        {
            m_kAndroidDangerousPermissions = new List<AndroidDangerousPermission>();
            m_strPermissionsInSettingsMessage = string.Empty;
            m_strPermissionsShutdownMessage = string.Empty;
            m_strPopupButtonYes = "Yes";
            m_strPopupButtonNo = "No";
            m_strPopupButtonSettings = "Open Settings";
            m_strPopupButtonExit = "Exit";
        }

        /// <summary>
        /// Deep copy: each permission entry is cloned, so flags this manager sets on its entries
        /// never reach the caller's config.
        /// </summary>
        public AndroidPermissionsConfig(AndroidPermissionsConfig kRef)
        {
            m_kAndroidDangerousPermissions = new List<AndroidDangerousPermission>();
            m_strPermissionsInSettingsMessage = kRef.m_strPermissionsInSettingsMessage;
            m_strPermissionsShutdownMessage = kRef.m_strPermissionsShutdownMessage;
            m_strPopupButtonYes = kRef.m_strPopupButtonYes;
            m_strPopupButtonNo = kRef.m_strPopupButtonNo;
            m_strPopupButtonSettings = kRef.m_strPopupButtonSettings;
            m_strPopupButtonExit = kRef.m_strPopupButtonExit;

            for(int i = 0; i < kRef.m_kAndroidDangerousPermissions.Count; i++)
            {
                AndroidDangerousPermission kFirebaseMessage = new AndroidDangerousPermission(kRef.m_kAndroidDangerousPermissions[i]);
                m_kAndroidDangerousPermissions.Add(kFirebaseMessage);
            }
        }
    }

//////////////////////////////////////////////////////////////////////////

    public class AndroidPermissionsPopupButton : CaletyConstants.PopupButton
    {
		/// <summary>
		/// Set to one of this manager's OnAndroidPermissionPopup handlers when the popup is built.
		/// </summary>
		public UnityEngine.Events.UnityAction m_pOnResponse;
    }

//////////////////////////////////////////////////////////////////////////

    enum eAndroidPermissionAnswer
    {
        /// <summary>
        /// The native ButtonAction integer is cast straight to this enum, so 0 is granted, 1 is
        /// denied and 2 is always denied.
        /// </summary>
        PERMISSION_GRANTED = 0,
        PERMISSION_DENIED,
        PERMISSION_ALWAYS_DENIED
    };

//////////////////////////////////////////////////////////////////////////

    AndroidPermissionsListenerBase m_kAndroidPermissionsListener;
    /// <summary>
    /// Private copy made by Initialise. CheckDangerousPermissions and Update read it, so Initialise
    /// must run first.
    /// </summary>
    AndroidPermissionsConfig m_kAndroidPermissionsConfig;
    /// <summary>
    /// Position in the permission list. -1 means no entry has been taken yet. Update adds one
    /// before each use, which is why a retry decrements it first.
    /// </summary>
    int m_iCheckingPermissionIndex;
    /// <summary>
    /// True while the loop is armed; Update does nothing otherwise.
    /// </summary>
    bool m_bCheckingPermissions;
    /// <summary>
    /// Set while system settings are open, and keeps Update idle until the app resumes.
    /// </summary>
    bool m_bSettingsOpened;

    /// <summary>
    /// Permission awaiting an answer. While it is non-null Update does not advance; setting it to
    /// null lets the next frame move on.
    /// </summary>
    AndroidDangerousPermission m_kCheckingPermission;

//////////////////////////////////////////////////////////////////////////

    [DllImport("Calety",CallingConvention = CallingConvention.Cdecl)]
    static private extern void AndroidPermissions_Initialise();

//////////////////////////////////////////////////////////////////////////

    [DllImport ("Calety",CallingConvention = CallingConvention.Cdecl)]
    static private extern bool AndroidPermissions_IsPermissionGranted([In] string strPermission);

//////////////////////////////////////////////////////////////////////////

    [DllImport ("Calety",CallingConvention = CallingConvention.Cdecl)]
    static private extern bool AndroidPermissions_HasBeenRefusedPreviously([In] string strPermission);

//////////////////////////////////////////////////////////////////////////

    [DllImport ("Calety",CallingConvention = CallingConvention.Cdecl)]
    static private extern void AndroidPermissions_RequestPermission([In] string strPermission);

//////////////////////////////////////////////////////////////////////////

    [DllImport ("Calety",CallingConvention = CallingConvention.Cdecl)]
    static private extern void AndroidPermissions_OpenPermissionSettings();

//////////////////////////////////////////////////////////////////////////

    public void onNativeEventAndroidPermission(string strJSONEvent)
    {
        Debug.Log("onNativeEventAndroidPermission: " + strJSONEvent);

        JSONNode kEvent = JSONNode.Parse(strJSONEvent);

        if(kEvent != null)
        {
            string sName = (string)kEvent["EVENT_NAME"];

            if(sName != null)
            {
                JSONNode kParams = kEvent["EVENT_PARAMS"];

                // Other event names are ignored.
                if(sName == "AndroidPermissionPopupAnswer")
                {
                    eAndroidPermissionAnswer eButtonAction = (eAndroidPermissionAnswer)kParams["ButtonAction"].AsInt;

                    if(eButtonAction == eAndroidPermissionAnswer.PERMISSION_GRANTED)
                    {
                        // Granted: clearing the current permission lets the next Update move to
                        // the following index.
                        m_kCheckingPermission = null;
                    }
                    else
                    {
                        if(eButtonAction == eAndroidPermissionAnswer.PERMISSION_ALWAYS_DENIED)
                            m_kCheckingPermission.m_bSaidNO = true;
                        // Stepping back cancels Update's next increment, so the same permission is
                        // examined again. For example, a denial at index 2 sets 1, and the next
                        // frame returns to 2.
                        m_iCheckingPermissionIndex--;
                        m_kCheckingPermission = null;
                    }
                }
            }
        }
    }

//////////////////////////////////////////////////////////////////////////

    void OnAndroidPermissionPopupAccept()
    {
        // The current permission stays set, so Update waits until the native answer event clears
        // it.
        m_kCheckingPermission.m_bNativePopupShown = true;
        RequestPermission(m_kCheckingPermission.m_strPermission);
    }

//////////////////////////////////////////////////////////////////////////

    void OnAndroidPermissionPopupAcceptSettings()
    {
        // Same step-back as a denial, so the permission is checked again after returning from
        // settings.
        m_iCheckingPermissionIndex--;
        m_kCheckingPermission = null;
        AndroidPermissions_OpenPermissionSettings();
        // Keeps Update idle until OnApplicationPause reports that the app has resumed.
        m_bSettingsOpened = true;
    }

//////////////////////////////////////////////////////////////////////////

    void OnAndroidPermissionPopupSaidNo()
    {
        // Refusing the explanation popup leads to the same exit-only popup as refusing to open
        // settings.
        OnAndroidPermissionPopupCancelSettings();
    }

//////////////////////////////////////////////////////////////////////////

    void OnAndroidPermissionPopupCancelSettings()
    {
        // Only an Exit button is offered, and the current permission is not cleared, so Update
        // stays idle while this popup is up.
        CaletyConstants.PopupConfig kPopupConfig = new CaletyConstants.PopupConfig();

        kPopupConfig.m_strMessage = m_kAndroidPermissionsConfig.m_strPermissionsShutdownMessage;

        AndroidPermissionsPopupButton kButtonQuit = new AndroidPermissionsPopupButton();
        kButtonQuit.m_strText = m_kAndroidPermissionsConfig.m_strPopupButtonExit;
        kButtonQuit.m_pOnResponse = OnAndroidPermissionPopupQuit;

        kPopupConfig.m_kPopupButtons.Add(kButtonQuit);

        m_kAndroidPermissionsListener.onAndroidPermissionPopupNeeded(kPopupConfig);
    }

//////////////////////////////////////////////////////////////////////////

    void OnAndroidPermissionPopupQuit()
    {
        Application.Quit();
    }

//////////////////////////////////////////////////////////////////////////

    void RequestPermission(string strPermission)
    {
        AndroidPermissions_RequestPermission(strPermission);
    }

//////////////////////////////////////////////////////////////////////////

    void OpenPermissionSettings()
    {
        AndroidPermissions_OpenPermissionSettings();
    }

//////////////////////////////////////////////////////////////////////////

	public void SetListener(AndroidPermissionsListenerBase kAndroidPermissionsListener)
    {
        m_kAndroidPermissionsListener = kAndroidPermissionsListener;
    }

//////////////////////////////////////////////////////////////////////////

	public AndroidPermissionsListenerBase GetListener()
    {
        return m_kAndroidPermissionsListener;
    }

//////////////////////////////////////////////////////////////////////////

    bool IsPermissionGranted(string strPermission)
    {
        return AndroidPermissions_IsPermissionGranted(strPermission);
    }

//////////////////////////////////////////////////////////////////////////

    bool HasBeenRefusedPreviously(string strPermission)
    {
        return AndroidPermissions_HasBeenRefusedPreviously(strPermission);
    }

//////////////////////////////////////////////////////////////////////////

	public void Initialise(ref AndroidPermissionsConfig kAndroidPermissionsConfig)
    {
        // Copies the config so later changes by the caller do not affect a check in progress.
        m_kAndroidPermissionsConfig = new AndroidPermissionsConfig(kAndroidPermissionsConfig);
        // Resets the loop state so a new check starts from the first permission.
        m_iCheckingPermissionIndex = -1;
        m_bCheckingPermissions = false;
        m_bSettingsOpened = false;
        m_kCheckingPermission = null;
        AndroidPermissions_Initialise();
    }

//////////////////////////////////////////////////////////////////////////

	public bool CheckDangerousPermissions()
    {
        bool bNoPermissions = false;

        // Runtime permission prompts exist only from API 23, so older devices are treated as
        // having nothing to check.
        int iSDKVersion = DeviceUtilsManager.SharedInstance.GetDeviceSDK();

        if(iSDKVersion >= 23) //Android Marshmallow 6.0
        {
            if(m_kAndroidPermissionsConfig.m_kAndroidDangerousPermissions != null && m_kAndroidPermissionsConfig.m_kAndroidDangerousPermissions.Count > 0)
            {
                // Restarts from the first entry; Update turns -1 into 0.
                m_iCheckingPermissionIndex = -1;

                // If a check is already running, any permission awaiting an answer is kept, so
                // Update stays paused for it.
                if(!m_bCheckingPermissions)
                {
                    m_kCheckingPermission = null;
                }

                m_bCheckingPermissions = true;
            }
            else
            {
                bNoPermissions = true;
            }
        }
        else
        {
            bNoPermissions = true;
        }

        // Completion is reported, and true returned, only when a listener is set. Without a
        // listener the method returns false and nothing is armed.
        if(bNoPermissions && m_kAndroidPermissionsListener != null)
        {
            m_kAndroidPermissionsListener.onAndroidPermissionsFinished();
            return true;
        }

        // False means the loop was armed, or nobody is listening; completion then comes later from
        // Update.
        return false;
    }

//////////////////////////////////////////////////////////////////////////

    public void Update()
    {
        // At most one step per frame, and only when the loop is armed, settings are closed and no
        // permission is waiting for an answer.
        if(m_kAndroidPermissionsListener != null &&
            m_bCheckingPermissions &&
            !m_bSettingsOpened &&
            m_kCheckingPermission == null)
        {
            // -1 starts at 0; otherwise the index moves on, which after a retry's decrement lands
            // on the same permission again.
            if(m_iCheckingPermissionIndex < 0)
            {
                m_iCheckingPermissionIndex = 0;
            }
            else
            {
                m_iCheckingPermissionIndex += 1;
            }

            // Past the end, so every entry has been examined.
            if(m_iCheckingPermissionIndex >= m_kAndroidPermissionsConfig.m_kAndroidDangerousPermissions.Count)
            {
                m_kAndroidPermissionsListener.onAndroidPermissionsFinished();
                m_bCheckingPermissions = false;
                return;
            }

            // This is the list element itself, so flags set on it stay on the config.
            m_kCheckingPermission = m_kAndroidPermissionsConfig.m_kAndroidDangerousPermissions[m_iCheckingPermissionIndex];

            if(!IsPermissionGranted(m_kCheckingPermission.m_strPermission))
            {
                bool bShowNativePopup = false;

                // When the native side reports a previous refusal, the yes/no popup is shown.
                // Otherwise a PlayerPrefs marker from an earlier settings popup, or an
                // always-denied answer this session, leads to the settings popup. With neither, it
                // is a first request and the yes/no popup is shown.
                if(!HasBeenRefusedPreviously(m_kCheckingPermission.m_strPermission))
                {
                    if(PlayerPrefs.HasKey(m_kCheckingPermission.m_strPermission))
                    {
                        bShowNativePopup = false;
                    }
                    else if(!m_kCheckingPermission.m_bSaidNO)
                    {
                        bShowNativePopup = true;
                    }
                    else
                    {
                        bShowNativePopup = false;
                    }
                }
                else
                {
                    bShowNativePopup = true;
                }

                if(bShowNativePopup)
                {
                    CaletyConstants.PopupConfig kPopupConfig = new CaletyConstants.PopupConfig();

                    kPopupConfig.m_strMessage = m_kCheckingPermission.m_strPermissionsMessage;

                    AndroidPermissionsPopupButton kButtonOK = new AndroidPermissionsPopupButton();
                    kButtonOK.m_strText = m_kAndroidPermissionsConfig.m_strPopupButtonYes;
                    // Yes requests the permission through the native plugin; No leads to the exit
                    // popup.
                    kButtonOK.m_pOnResponse = OnAndroidPermissionPopupAccept;

                    AndroidPermissionsPopupButton kButtonCancel = new AndroidPermissionsPopupButton();
                    kButtonCancel.m_strText = m_kAndroidPermissionsConfig.m_strPopupButtonNo;
                    kButtonCancel.m_pOnResponse = OnAndroidPermissionPopupSaidNo;

                    kPopupConfig.m_kPopupButtons.Add(kButtonOK);
                    kPopupConfig.m_kPopupButtons.Add(kButtonCancel);

                    m_kAndroidPermissionsListener.onAndroidPermissionPopupNeeded(kPopupConfig);
                }
                else
                {
                    // Marks this permission in PlayerPrefs, so later runs go straight to the
                    // settings popup unless the native side reports a previous refusal.
                    PlayerPrefs.SetInt(m_kCheckingPermission.m_strPermission, 1);
                    PlayerPrefs.Save();

                    CaletyConstants.PopupConfig kPopupConfig = new CaletyConstants.PopupConfig();

                    // The permission text and the settings text are separated by a blank line.
                    kPopupConfig.m_strMessage = m_kCheckingPermission.m_strPermissionsMessage + "\n\n" + m_kAndroidPermissionsConfig.m_strPermissionsInSettingsMessage;

                    AndroidPermissionsPopupButton kButtonOK = new AndroidPermissionsPopupButton();
                    kButtonOK.m_strText = m_kAndroidPermissionsConfig.m_strPopupButtonSettings;
                    // Opening settings steps the index back, so the permission is rechecked after
                    // the app resumes.
                    kButtonOK.m_pOnResponse = OnAndroidPermissionPopupAcceptSettings;

                    AndroidPermissionsPopupButton kButtonCancel = new AndroidPermissionsPopupButton();
                    kButtonCancel.m_strText = m_kAndroidPermissionsConfig.m_strPopupButtonNo;
                    // Declining to open settings leads to the exit-only popup.
                    kButtonCancel.m_pOnResponse = OnAndroidPermissionPopupCancelSettings;

                    kPopupConfig.m_kPopupButtons.Add(kButtonOK);
                    kPopupConfig.m_kPopupButtons.Add(kButtonCancel);

                    m_kAndroidPermissionsListener.onAndroidPermissionPopupNeeded(kPopupConfig);
                }
            }
            else
            {
                // Already granted, so there is nothing to wait for and the next frame advances.
                m_kCheckingPermission = null;

                // If the granted entry is the last one, the check finishes now instead of waiting
                // a frame for the past-the-end test.
                if(m_iCheckingPermissionIndex == m_kAndroidPermissionsConfig.m_kAndroidDangerousPermissions.Count - 1)
                {
                    m_kAndroidPermissionsListener.onAndroidPermissionsFinished();
                    m_bCheckingPermissions = false;
                }
            }
        }
    }

//////////////////////////////////////////////////////////////////////////

    void OnApplicationPause(bool bPaused)
	{
        // Any resume clears the flag, which lets Update run again after returning from settings.
        if(!bPaused)
        {
            m_bSettingsOpened = false;
        }
	}

//////////////////////////////////////////////////////////////////////////

};
