/*
 * Wraps functions of the native Calety library for device queries and tracks how the app was last
 * opened. Each getter calls one imported Cdecl function; for string results it copies the returned
 * native ANSI string into a managed string with Marshal.PtrToStringAnsi. The opened-by state
 * follows a small cycle: Start and each pause set m_bNeedToRecheckAppOpenedBy, and
 * CheckAppOpenedBy reads the native answer once and clears that flag. Device events forwarded by
 * NativeEventsManager arrive through onNativeEventDevice.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using SimpleJSON;

public class DeviceUtilsManager : MonoBehaviour
{
    public enum EAppOpenedBy
    {
        E_OPENED_BY_ICON            = 0,
        E_OPENED_BY_LOCAL_NOTIFICATION,
        E_OPENED_BY_PUSH_NOTIFICATION,
    };

    /// <summary>
    /// Every import binds by name to an export of the Calety library with the Cdecl convention, and
    /// a missing export raises EntryPointNotFoundException on its first call.
    /// </summary>
    [DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
    private static extern void DeviceUtils_Initialise();

    [DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr DeviceUtils_GetExternalStorage();

    [DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
    private static extern void DeviceUtils_OpenExternalURL([In]string strURL);

    [DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr DeviceUtils_CheckAndroidOpenedBy();

    [DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr DeviceUtils_GetCurrentInternetTechnology();

    [DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr DeviceUtils_GetDeviceCountryCode();

    [DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr DeviceUtils_GetDeviceLanguage();

    [DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
    private static extern int DeviceUtils_GetDeviceSDK();

    [DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
    private static extern bool DeviceUtils_CheckEmailAccountAvailable();

    private static DeviceUtilsManager   s_pInstance             = null;
    private static bool                 s_bInitialised          = false;

    /// <summary>
    /// Public so other code can read the result. It stays E_OPENED_BY_ICON unless the native check
    /// reports a local or push notification.
    /// </summary>
    public EAppOpenedBy      m_eAppOpenedBy;
    /// <summary>
    /// Start and a pause set this flag, and a completed CheckAppOpenedBy clears it. A resume
    /// without an earlier pause therefore makes no native query.
    /// </summary>
    private bool            m_bNeedToRecheckAppOpenedBy;

    public DeviceUtilsManager () 
    {
    }

    /*************************************************************************************************************************
     * Public
     *************************************************************************************************************************/
    
    public static DeviceUtilsManager SharedInstance
    {
        get
        {
            if (s_pInstance == null)
            {                
                // The first access creates the component and calls native initialisation directly.
                // Initialise below calls it again the first time it runs, guarded only by
                // s_bInitialised.
                s_pInstance = GameContext.AddMainComponent<DeviceUtilsManager>();
                DeviceUtils_Initialise();
            }
            return s_pInstance;
        }
    }
    
    public void onNativeEventDevice(string strJSONEvent)
    {
        // Only the event name iOSMemoryWarning is acted on, and only by logging; every other event
        // name is ignored.
        JSONNode nativeEventNode = JSONNode.Parse(strJSONEvent);
        if (nativeEventNode != null)
        {
            string strEventName = (string)nativeEventNode["EVENT_NAME"];

            // APPLE specific
            if (strEventName == "iOSMemoryWarning")
            {
                Debug.TaggedLog("Device", "iOS Memory warning !!!!");
            }
        }
    }

    public void Initialise()
    {
        // The static flag turns repeat calls into no-ops. If this first runs after Start, it
        // replaces a detected notification result with E_OPENED_BY_ICON and clears the recheck
        // flag.
        if (s_bInitialised == false)
        {
            // settings local & push notifications
            m_bNeedToRecheckAppOpenedBy = false;

            DeviceUtils_Initialise();
            m_eAppOpenedBy = EAppOpenedBy.E_OPENED_BY_ICON;
            s_bInitialised = true;
        }
    }

    public void OpenExternalURL(string strURL)
    {
        DeviceUtils_OpenExternalURL(strURL);
    }
    
    public void CheckAppOpenedBy()
    {
        if( m_bNeedToRecheckAppOpenedBy == true )
        {
            // The value is reset first, so any native answer other than exactly local or push,
            // such as an empty string, counts as opened by icon.
            m_eAppOpenedBy = EAppOpenedBy.E_OPENED_BY_ICON;

            IntPtr externalStorage = DeviceUtils_CheckAndroidOpenedBy();
            string userpackages = Marshal.PtrToStringAnsi(externalStorage);
            if (userpackages.CompareTo("local") == 0)
            {
                m_eAppOpenedBy = EAppOpenedBy.E_OPENED_BY_LOCAL_NOTIFICATION;
            }
            else if (userpackages.CompareTo("push") == 0)
            {
                m_eAppOpenedBy = EAppOpenedBy.E_OPENED_BY_PUSH_NOTIFICATION;
            }
            
            Debug.Log("App Opened by: "+m_eAppOpenedBy);
            m_bNeedToRecheckAppOpenedBy = false;
        }
    }
    
    public string GetExternalStorage()
    {
        IntPtr externalStorage = DeviceUtils_GetExternalStorage();
        string userpackages = Marshal.PtrToStringAnsi(externalStorage);
        return userpackages;
    }

    
    public string GetCurrentInternetTechnology()
    {
        IntPtr tech = DeviceUtils_GetCurrentInternetTechnology();
        string techs = Marshal.PtrToStringAnsi(tech);
        return techs;
    }

    public string GetDeviceCountryCode()
    {
        IntPtr countryCode = DeviceUtils_GetDeviceCountryCode();
        string countryCodeString = Marshal.PtrToStringAnsi(countryCode);
        return countryCodeString;
    }

    public string GetDeviceLanguage()
    {
        IntPtr deviceLanguage = DeviceUtils_GetDeviceLanguage();
        string deviceLanguageString = Marshal.PtrToStringAnsi(deviceLanguage);
        return deviceLanguageString;
    }

    public int GetDeviceSDK()
    {
        int deviceSDK = DeviceUtils_GetDeviceSDK();
        return deviceSDK;
    }

    //ANDROID check if there is an email account
    public bool CheckEmailAccountAvailable()
    {
        return DeviceUtils_CheckEmailAccountAvailable();
    }

    /*************************************************************************************************************************
     * Private
     *************************************************************************************************************************/

    // Use this for initialization
    void Start () 
    {
        // Setting the flag forces one native query at startup, because CheckAppOpenedBy does
        // nothing while the flag is false.
        m_bNeedToRecheckAppOpenedBy = true;
        CheckAppOpenedBy();
    }
    
    // Update is called once per frame
    void Update () 
    {
    }


    void OnApplicationPause (bool bPauseStatus)
    {            
        // A pause only marks the value stale, and the query runs on the next resume. Each return
        // to the foreground is classified once.
        if (bPauseStatus == true)
        {
            m_bNeedToRecheckAppOpenedBy = true;
        }
        else 
        {
            CheckAppOpenedBy();

        }
    }
}
