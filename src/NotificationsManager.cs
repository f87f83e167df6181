using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SimpleJSON;

public class NotificationsManager : MonoBehaviour {

    private static NotificationsManager s_pInstance;

	// ----------------------------------------------
	// PRIVATE
	// ----------------------------------------------
	
	// Notification Native methods
	#region NATIVE_INTERFACE
	
	#if UNITY_IOS
	
	// Notifications:
	[DllImport ("__Internal")] private static extern void Notifications_Initialise();		
	[DllImport ("__Internal")] private static extern void Notifications_Deinitialise();
	[DllImport ("__Internal")] private static extern void Notifications_SetNotificationsEnabled( [In] Boolean bEnabled);
	[DllImport ("__Internal")] private static extern void Notifications_ScheduleNotification ( [In] string strSKU , [In] string strBody , [In] string strAction , [In] int iTimeLeft );
	[DllImport ("__Internal")] private static extern void Notifications_CancelNotification( [In] string strSKU );	
	[DllImport ("__Internal")] private static extern void Notifications_CancelAllNotifications();
	private static void Notifications_CheckGCMRegistryID() {}
	[DllImport ("__Internal")] private static extern void Notifications_SetNotificationIcons(string strResIconName , string strResSmallIconName , uint iARGBColor);

	#else
    #if UNITY_ANDROID
	
	/// DLLs
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)] private static extern void Notifications_Initialise();		
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)] private static extern void Notifications_Deinitialise();
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)] private static extern void Notifications_SetNotificationsEnabled( [In] Boolean bEnabled);
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)] private static extern void Notifications_ScheduleNotification ( [In] string strSKU , [In] string strBody , [In] string strAction , [In] int iTimeLeft );
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)] private static extern void Notifications_CancelNotification( [In] string strSKU );	
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)] private static extern void Notifications_CancelAllNotifications();
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)] private static extern void Notifications_CheckGCMRegistryID();
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)] private static extern void Notifications_SetNotificationIcons(string strResIconName , string strResSmallIconName , uint iARGBColor);
	
	#else
	
	/// For Windows Mobile or multiplatform compatibility
	private static void Notifications_Initialise() {}		
	private static void Notifications_Deinitialise() {}
	private static void Notifications_SetNotificationsEnabled(Boolean bEnabled) {}
	private static void Notifications_ScheduleNotification ( string strSKU , string strBody , string strAction , int iTimeLeft ) {}
	private static void Notifications_CancelNotification( string strSKU ) {}
	private static void Notifications_CancelAllNotifications() {}
	private static void Notifications_CheckGCMRegistryID() {}
	private static void Notifications_SetNotificationIcons(string strResIconName , string strResSmallIconName , uint iARGBColor) {}
	
	#endif
	#endif
	#endregion
	// End Notification Native Methods
	
	// Public Methods
    // Singleton
    public static NotificationsManager SharedInstance
    {
        get
        {
            if(s_pInstance == null )
            {
                s_pInstance = GameContext.AddMainComponent<NotificationsManager>();
            }
            return s_pInstance;
        }
    }
	
    public void onNativeEventNotification(string strJSONEvent)
    {
        JSONNode kJson = JSONNode.Parse(strJSONEvent);
        if ( kJson != null )
        {
            string strEventName = kJson ["EVENT_NAME"];
            if ( strEventName != null )
            {
                JSONNode kParams = kJson ["EVENT_PARAMS"];

                if (strEventName == "NotificationsGCMInfo" )
                {
                    m_strReceivedRegistrationID = kParams["regID"];
					m_strReceivedRegistrationVersion = kParams["regVersion"];
					m_strReceivedMarketProvider = kParams["marketProvider"];
					
					Debug.Log("strRegID: " + m_strReceivedRegistrationID);
					Debug.Log("strRegVersion: " + m_strReceivedRegistrationVersion);
					Debug.Log("strMarketProvider: " + m_strReceivedMarketProvider);
					
					foreach( NotificationsListenerBase pNotif in m_pNotificationsListeners )
                    {
                        if( pNotif != null )
                        {
                            pNotif.onDeviceRegistered();
                        }
                    }
                }
            }
        }
    }
	
	bool OnDeviceRegistered(string strResponse, string strCmd, int iResponseCode)
	{				
		JSONNode kResponse = JSON.Parse(strResponse);

		if ( kResponse != null )
		{			
			switch(iResponseCode)
			{
				case 200:
					Debug.Log( "Device registered successfully." );
				break;
				
				// Log in failed
				case 401:
					Debug.Log( "Device registered not authorized !!" );
				break;
			}
		}
		
		return false;			
	}

	public void Initialise()
	{
		Notifications_Initialise();
		
		// Ask native code to check if token registry was successful
		Notifications_CheckGCMRegistryID();
		
		NetworkManager.SharedInstance.RegistryEndPoint(NOTIFICATION_REGISTER_EP , NetworkManager.EPacketEncryption.E_ENCRYPTION_NONE , new int[2] {200,401} , OnDeviceRegistered);
	}

	public void Deinitialise()
	{
		Notifications_Deinitialise();
	}
	
	/// <summary>
    /// Set Notification Icons
    /// </summary>
	/// <param name="strResIconName"> Resource notification icon.</param>
	/// <param name="strResSmallIconName"> Resource notification status bar icon.</param>
	/// <param name="iARGBColor"> Color tint applied to notification Status bar icon (small icon)</param>
	//----
    public void SetNotificationIcons(string strResIconName , string strResSmallIconName , uint iARGBColor = 0)
    {
        Notifications_SetNotificationIcons(strResIconName , strResSmallIconName , iARGBColor);
    }
	
	/// <summary>
    /// Schedule a local notification
    /// </summary>
    /// <param name="strSKU"> skuname.</param>
	/// <param name="strBody"> Notification text.</param>
	/// <param name="iTimeLeft"> Seconds left for trigger the notification.</param>
	//----
    public void ScheduleNotification(string strSKU , string strBody , string strAction , int iTimeLeft)
    {
        Notifications_ScheduleNotification(strSKU , strBody , strAction , iTimeLeft);
    }
	
    /// <summary>
    /// Cancel a local notification
    /// </summary>
    /// <param name="strSKU"> skuname.</param>
	//----
	public void CancelNotification(string strSKU)
	{
		Notifications_CancelNotification(strSKU);
	}
	
	// Cancels all pending local notifications.
	public void CancelAllNotifications()
	{
		Notifications_CancelAllNotifications();
	}

	public void CheckGCMRegistryID(string kServerRegisteredID)
	{
		if ( m_strReceivedRegistrationID.Length > 0 && m_strReceivedRegistrationID.CompareTo(kServerRegisteredID) != 0 )
		{
			// Notify marketing server
			Dictionary<string,string> dVars = new Dictionary<string, string>();
			dVars["uid"] = GameSessionManager.SharedInstance.GetUID();
        	dVars["token"] = GameSessionManager.SharedInstance.GetUserToken();
			dVars["deviceToken"] = m_strReceivedRegistrationID;
			
			ServerManager.SharedInstance.SendCommand(NOTIFICATION_REGISTER_EP , dVars);
		}

	}
	
	public void SetNotificationsEnabled(bool bEnabled)
	{
		Notifications_SetNotificationsEnabled(bEnabled);
	}
	
	public void AddNotificationsListener(NotificationsListenerBase pListener)
	{
		if ( !m_pNotificationsListeners.Contains(pListener) )
		{
			m_pNotificationsListeners.Add(pListener);
		}
	}
	
	public bool IsDeviceTokenReceived()
	{
		return m_strReceivedRegistrationID.Length > 0;
	}

	
    /// MonoBehaviour Methods
    /// ////////////////////////////
    private void Awake()
    {
        
    }
	
    private void Update()
    {
    }
	
	public class NotificationsListenerBase
	{
		public virtual void onDeviceRegistered() {}
	}
	
	private static readonly string NOTIFICATION_REGISTER_EP = "/api/device/register";

	private string m_strReceivedRegistrationID = string.Empty;
	private string m_strReceivedRegistrationVersion = string.Empty;
	private string m_strReceivedMarketProvider = string.Empty;
	
	private List<NotificationsListenerBase> m_pNotificationsListeners = new List<NotificationsListenerBase>();
}
