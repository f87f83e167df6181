/*
 * Receives each event the native Calety layer sends as a JSON string and forwards it to the
 * manager matching its EVENT_TYPE. SharedInstance creates the component and stores it in
 * s_pInstance before calling Initialise, which registers this GameObject's name and the method
 * name onNativeEvent with the native side. onNativeEvent parses the message, picks a branch by
 * type and passes the whole original string to that manager's handler, which reads its own fields
 * from it.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using SimpleJSON;

public class NativeEventsManager : MonoBehaviour
{
    private static NativeEventsManager    s_pInstance        = null;
    /// <summary>
    /// Because this flag is static, native registration runs at most once even if Initialise is
    /// called again.
    /// </summary>
    private static bool                 s_bInitialised          = false;

    [DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
    private static extern void NativeEventsManager_Initialise([In]string strGameObjectCaller, [In]string strDelegateMethod);
    
    public NativeEventsManager () 
    {
    }

    /*************************************************************************************************************************
     * Public
     *************************************************************************************************************************/
    
    public static NativeEventsManager SharedInstance
    {
        get
        {
            if (s_pInstance == null)
            {                
                // s_pInstance has to be assigned before Initialise runs, because Initialise reads
                // the GameObject name through s_pInstance rather than through this.
                s_pInstance = GameContext.AddMainComponent<NativeEventsManager>();
                s_pInstance.Initialise();
            }
            return s_pInstance;
        }
    }
    
    public void Initialise()
    {
        // The method name passed to the native side has to keep matching onNativeEvent exactly.
        // The GameObject name is sent as it is at the moment of registration.
        if (s_bInitialised == false)
        {
            // Generic events
            NativeEventsManager_Initialise(s_pInstance.gameObject.name, "onNativeEvent");

            s_bInitialised = true;
        }
    }

    // Main callback for all events
    public delegate void UnityCallbackFunc([MarshalAs(UnmanagedType.LPStr)] string message);

    public void onNativeEvent(string strJSONEvent)
    {
        JSONNode nativeEventNode = JSONNode.Parse(strJSONEvent);
        if (nativeEventNode != null)
        {
            string strEventType = (string)nativeEventNode["EVENT_TYPE"];
            // Types are matched with string.CompareTo, which compares using the current culture.
            // Events whose type converts to null, or whose type is not listed, are dropped without
            // logging.
            if (strEventType != null)
            {
                // Desktop Logger
                if (strEventType.CompareTo ("EventTypeDesktopLogger") == 0)
                {
                    // Logger events carry their text in EVENT_PARAMS.message, and that text goes
                    // straight to the Unity log.
                    JSONNode nativeLoggerParamsNode = nativeEventNode["EVENT_PARAMS"];
                    string strMessage = (string)nativeLoggerParamsNode["message"];
                    Debug.Log(strMessage);
                }
                // Device
                else if (strEventType.CompareTo ("EventTypeDevice") == 0)
                {
                    // Each branch passes the raw JSON rather than the parsed node, so the
                    // receiving manager parses it again. For DeviceUtilsManager, the first access
                    // here also creates the component and initialises its native side.
                    DeviceUtilsManager.SharedInstance.onNativeEventDevice(strJSONEvent);
                }
                // Store
                else if (strEventType.CompareTo ("EventTypeStore") == 0)
                {
                    StoreManager.SharedInstance.onNativeEventStore(strJSONEvent);
                }
                // XMPP
                else if (strEventType.CompareTo ("EventTypeXMPP") == 0)
                {
                    XMPPManager.SharedInstance.onNativeEventXMPP(strJSONEvent);
                }
                // Notification
                else if (strEventType.CompareTo ("EventTypeNotification") == 0)
                {
                    NotificationsManager.SharedInstance.onNativeEventNotification(strJSONEvent);
                }
                // GameCenter
                else if (strEventType.CompareTo ("EventTypeGameCenter") == 0)
                {
                    GameCenterManager.SharedInstance.onNativeEventGameCenter(strJSONEvent);
                }
                // AdColony
                else if (strEventType.CompareTo ("EventTypeAdColony") == 0)
                {
                    AdColonyManager.SharedInstance.onNativeEventAdColony(strJSONEvent);
                }
                // AppLovin
                else if (strEventType.CompareTo ("EventTypeAppLovin") == 0) {
                        //NOTHING TO DO. This is just an notification
                }
                // ChartBoost
                else if (strEventType.CompareTo ("EventTypeChartBoost") == 0)
                {
                    ChartBoostManager.SharedInstance.onNativeEventChartBoost(strJSONEvent);
                }
                // Flurry
                else if (strEventType.CompareTo ("EventTypeFlurry") == 0)
                {
                    FlurryManager.SharedInstance.onNativeEventFlurry(strJSONEvent);
                }

                // AndroidPermissions
                else if (strEventType.CompareTo ("EventTypeAndroidPermissions") == 0)
                {
                    AndroidPermissionsManager.SharedInstance.onNativeEventAndroidPermission(strJSONEvent);
                }
            }
        }
    }


    /*************************************************************************************************************************
     * Private
     *************************************************************************************************************************/
    

    // Use this for initialization
    void Start () 
    {
    }
    
    // Update is called once per frame
    void Update () 
    {
    }

}
