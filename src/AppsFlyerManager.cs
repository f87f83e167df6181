/*
 * Wraps the AppsFlyer Unity SDK. Initialise sets the dev key, app ID, customer user ID and debug
 * mode once, and the event logging methods forward rich events only after that has happened.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class AppsFlyerManager : MonoBehaviour
{
	//-----------------------------------------------
	// Attributes
	//-----------------------------------------------
	private bool 				m_bInitialised 				= false;

	
	//-----------------------------------------------
	// Singleton
	//-----------------------------------------------
	private static AppsFlyerManager s_pInstance = null;
	public static AppsFlyerManager  SharedInstance
	{
		get
		{
			if(s_pInstance == null)
			{
				s_pInstance = GameContext.AddMainComponent<AppsFlyerManager>();
			}
			return s_pInstance;
		}
	}
	
	//-----------------------------------------------
	// Functions
	//-----------------------------------------------
	// Auxiliar functions
	public bool CheckIfInitialised()
	{
		if(!m_bInitialised)
		{
			Debug.Log("AppsFlyerManager is not initialised!");
		}
		return m_bInitialised;
	}


	//////////////////
	// Direct calls //
	//////////////////
	// Initialisers
	public void Initialise(string strAppsFlyerDevKey, string strPlatformID, string strUserID)
	{
		// Later calls are ignored, so the first key, app ID and user ID stay in effect.
		if(!m_bInitialised)
		{
			AppsFlyer.setAppsFlyerKey(strAppsFlyerDevKey);
			// Debug mode follows whether this is a development build.
			AppsFlyer.setIsDebug(Debug.isDebugBuild);
			AppsFlyer.setAppID(strPlatformID);
			AppsFlyer.setCustomerUserID(strUserID);
			
			// Mark as initialised
			m_bInitialised = true;
		}
	}
	
	public void SetAndroidGCMKey(string strAndroidGCMKey)
	{
		// Not gated by initialisation, so it reaches the SDK whether or not Initialise has run.
		AppsFlyer.setGCMProjectNumber(strAndroidGCMKey);
	}
	
	public void LogAppEvent(string strEventName, ref Dictionary<string, string> kParams)
	{
		if(CheckIfInitialised())
		{
			AppsFlyer.trackRichEvent(strEventName, kParams);
		}
	}
	
	public void LogPurchase(string strEventName, string strCurrencyCode, ref Dictionary<string, string> kParams)
	{
		if(CheckIfInitialised())
		{
			// The currency is set on the SDK just before the purchase event is tracked.
			AppsFlyer.setCurrencyCode(strCurrencyCode);
			AppsFlyer.trackRichEvent(strEventName, kParams);
		}
	}
	
	//--------------------------------------------------
	// Unity
	//----------------------------------------------
	void Awake()
	{
		m_bInitialised = false;
	}
	// Update is called once per frame
	void Update()
	{
	}
}
