/*
 * Bridges a native ad library's video zones into the game. Initialise hands the zone IDs to the
 * native plugin and keeps the caller's zone objects, whose flags then track the state of each
 * zone. Native events arrive as JSON in onNativeEventAdColony, which updates the availability and
 * cached flags and forwards callbacks to the MarketingManager listener. ShowVideoAd either plays a
 * cached zone or marks it to be shown once cached and asks CacheVideoAd to fetch it. Update then
 * plays the first marked, cached zone while no ad is showing, and every zone flag is touched only
 * while one Mutex is held.
 */
using UnityEngine;
using SimpleJSON;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;

public class AdColonyManager : MonoBehaviour
{
	//-----------------------------------------------
	// Attributes
	//-----------------------------------------------
	private bool 				m_bInitialised 				= false;
	/// <summary>
	/// This is the same list object passed to Initialise, so flag changes made here are seen
	/// through the caller's references too; it stays null until Initialise runs.
	/// </summary>
	private List<AdColonyZone>	m_kZoneIDs					= null;
	/// <summary>
	/// Guards every zone flag, and is created in Awake; each method releases it before calling
	/// native code or another locking method.
	/// </summary>
	private Mutex				m_kAdColonyZonesMutex		= null;

	// Auxiliar classes
	public class AdColonyZone
	{
		public string	m_strZoneID;
		/// <summary>
		/// Chooses between the rewarded and the plain native cache and show calls.
		/// </summary>
		public bool		m_bRewardedZone;
		//////////////////////////////////
		public bool		m_bIsAdAvailable;
		/// <summary>
		/// Set by the AdColonyOnDidCache event and cleared by ShowVideoAd when it plays the zone.
		/// </summary>
		public bool		m_bIsCached;
		/// <summary>
		/// Set by ShowVideoAd when the zone is available but not cached; Update plays the zone once
		/// this and m_bIsCached are both true.
		/// </summary>
		public bool		m_bForceToShowWhenCached;

		// Constructor
		public AdColonyZone(string strZoneID, bool bIsRewarded)
		{
			m_strZoneID					= strZoneID;
			m_bRewardedZone				= bIsRewarded;
			m_bIsAdAvailable			= false;
			m_bIsCached					= false;
			m_bForceToShowWhenCached	= false;
		}
	}
	
	/// <summary>
	/// Holds an app ID and zone list for each store, and tags itself with the AdColony library type
	/// in its constructor.
	/// </summary>
	public class AdColonyConfig : MarketingManager.MarketingLibConfig
	{
		// iOS zones
		public string				m_strAppID_IOS;
		public List<AdColonyZone>	m_strZoneIDs_IOS;

		// Google Play zones
		public string				m_strAppID_GPLAY;
		public List<AdColonyZone>	m_strZoneIDs_GPLAY;
		
		// Amazon zones
		public string				m_strAppID_AMAZON;
		public List<AdColonyZone>	m_strZoneIDs_AMAZON;

		public AdColonyConfig()
		{
			m_eMarketingLibType 		= MarketingManager.EMarketingLib.E_MARKETING_LIB_ADCOLONY;
		}
	}

	
	//-----------------------------------------------
	// Singleton
	//-----------------------------------------------
	private static AdColonyManager s_pInstance = null;
	public static AdColonyManager  SharedInstance
	{
		get
		{
			// Creates the component through GameContext on first access; later calls return the
			// same instance.
			if(s_pInstance == null)
			{
				s_pInstance = GameContext.AddMainComponent<AdColonyManager>();
			}
			return s_pInstance;
		}
	}
	
	//-----------------------------------------------
	// Functions
	//-----------------------------------------------
	public void onNativeEventAdColony(string strJSONEvent)
	{
		Debug.Log("onNativeEventAdColony: " + strJSONEvent);

		// Redirect event
		MarketingManager.MarketingListenerBase kListener = MarketingManager.SharedInstance.GetMarketingListener();

		// Parse data into JSON
		JSONNode kJSONEvent = JSON.Parse(strJSONEvent);

		// Read event name
		if(kJSONEvent != null)
		{
			// Events without an EVENT_NAME are dropped without any callback.
			string strEventName = kJSONEvent["EVENT_NAME"];
			if(strEventName != null)
			{
				// Get event params
				JSONNode kEventParams = kJSONEvent["EVENT_PARAMS"];
				// Read before the branch, so every event handler gets it, though the
				// rewarded-completion handler forwards the reward name instead of the zone.
				string strZoneID = kEventParams["zoneID"]; 

				if(strEventName == "AdColonyOnDidCache")
				{
					// Mark zone as cached
					if(m_kAdColonyZonesMutex.WaitOne())
					{
						// An unknown zone ID only skips the flag update; the listener below is
						// still told about the cache.
						AdColonyZone kZone = GetZoneByID(strZoneID);
						if(kZone != null)
						{
							kZone.m_bIsCached = true;
						}
						m_kAdColonyZonesMutex.ReleaseMutex();
					}
				
					// Callback
					MarketingManager.EMarketingAdType eAdType = (MarketingManager.EMarketingAdType)kEventParams["adType"].AsInt;
					if(kListener != null)
					{
						kListener.onDidCache(MarketingManager.EMarketingLib.E_MARKETING_LIB_ADCOLONY, eAdType, strZoneID);
					}
				}
				else if(strEventName == "AdColonyOnDidClose")
				{
					// Callback
					MarketingManager.EMarketingAdType eAdType = (MarketingManager.EMarketingAdType)kEventParams["adType"].AsInt;
					// Clearing the showing flag here, and on completion or dismissal, lets Update
					// resume playing zones waiting to be shown.
					MarketingManager.SharedInstance.SetShowingAd(false);
					if(kListener != null)
					{
						kListener.onDidClose(MarketingManager.EMarketingLib.E_MARKETING_LIB_ADCOLONY, eAdType, strZoneID);
					}
				}
				else if(strEventName == "AdColonyOnDidCompleteRewardedVideo")
				{
					// Callback
					string strRewardName = kEventParams["rewardName"];
					int iRewardAmount = kEventParams["rewardAmount"].AsInt;

					MarketingManager.SharedInstance.SetShowingAd(false);
					if(kListener != null)
					{
						// For this event the listener gets the reward amount and name but no zone
						// ID.
						kListener.onDidCompleteRewardedVideo(MarketingManager.EMarketingLib.E_MARKETING_LIB_ADCOLONY, iRewardAmount, strRewardName);
					}
				}
				else if(strEventName == "AdColonyOnDidDismiss")
				{
					// Callback
					MarketingManager.EMarketingAdType eAdType = (MarketingManager.EMarketingAdType)kEventParams["adType"].AsInt;

					MarketingManager.SharedInstance.SetShowingAd(false);
					if(kListener != null)
					{
						kListener.onDidDismiss(MarketingManager.EMarketingLib.E_MARKETING_LIB_ADCOLONY, eAdType, strZoneID);
					}
				}
				else if(strEventName == "AdColonyOnDidDisplay")
				{
					// Callback
					MarketingManager.EMarketingAdType eAdType = (MarketingManager.EMarketingAdType)kEventParams["adType"].AsInt;
					if(kListener != null)
					{
						kListener.onDidDisplay(MarketingManager.EMarketingLib.E_MARKETING_LIB_ADCOLONY, eAdType, strZoneID);
					}
				}
				else if(strEventName == "AdColonyOnDidFail")
				{
					// Callback
					MarketingManager.EMarketingAdType eAdType = (MarketingManager.EMarketingAdType)kEventParams["adType"].AsInt;
					if(kListener != null)
					{
						kListener.onDidFail(MarketingManager.EMarketingLib.E_MARKETING_LIB_ADCOLONY, eAdType, strZoneID);
					}
				}
				else if(strEventName == "AdColonyOnDidAvailable")
				{
					// Mark zone as available
					bool bAvailable = kEventParams["available"].AsBool;
					Debug.Log(strZoneID + ": " + bAvailable);
					if(m_kAdColonyZonesMutex.WaitOne())
					{
						AdColonyZone kZone = GetZoneByID(strZoneID);
						if(kZone != null)
						{
							// This can also turn availability off, after which CacheVideoAd stops
							// requesting the zone.
							kZone.m_bIsAdAvailable = bAvailable;
						}
						m_kAdColonyZonesMutex.ReleaseMutex();
					}
				}
			}
		}	
	}

	// Auxiliar functions
	private bool CheckIfInitialised()
	{
		if(!m_bInitialised)
		{
			Debug.Log("AdColonyManager is not initialised!");
		}
		return m_bInitialised;
	}

	/// <summary>
	/// Linear search by exact ID; returns the first zone with a matching ID, or null, and callers
	/// hold the mutex while using it.
	/// </summary>
	private AdColonyZone GetZoneByID(string strZoneID)
	{
		for(int i = 0; i < m_kZoneIDs.Count; ++i)
		{
			if(m_kZoneIDs[i].m_strZoneID == strZoneID)
			{
				return m_kZoneIDs[i];
			}
		}
		return null;
	}


	//////////////////
	// Direct calls //
	//////////////////
	// Initialisers
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void AdColony_Initialise(
		[In] string 	strAppId,
		[In] string[]	kZoneIDs,
		[In] int 		iZonesCount
	);
		
	/// <summary>
	/// Stores the list by reference and passes its IDs, in list order, to the native initialiser;
	/// the initialised flag is set as soon as the native call returns, and a second call replaces
	/// the zone list.
	/// </summary>
	public void Initialise(string strAppId, ref List<AdColonyZone> kZoneIDs)
	{
		// Remember zones for later
		m_kZoneIDs = kZoneIDs;

		// Create arrays of strings with zone IDs
		string[] kZoneIDsArray = new string[kZoneIDs.Count];
		for(int i = 0; i < kZoneIDs.Count; ++i)
		{
			kZoneIDsArray[i] = kZoneIDs[i].m_strZoneID;
		}
		
		// Call native lib
		AdColony_Initialise(strAppId, kZoneIDsArray, kZoneIDs.Count);
		m_bInitialised = true;
	}
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void AdColony_CacheVideoAd(
		[In] string strZoneID
	);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void AdColony_CacheRewardedVideoAd(
		[In] string strZoneID
	);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void AdColony_ShowVideoAd(
		[In] string strZoneID
	);
		
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void AdColony_ShowRewardedVideoAd(
		[In] string strZoneID
	);
	
	
	// Custom functions
	public void CacheVideoAd(string strZoneID)
	{
		// Only make request if don't already have an ad cached
		if(m_kAdColonyZonesMutex.WaitOne())
		{
			// Tracks whether the mutex is still held, since the request branch releases it early
			// so the native call runs unlocked.
			bool bReleaseMutex = true;
			AdColonyZone kZone = GetZoneByID(strZoneID);
			if(kZone != null)
			{
				if(kZone.m_bIsAdAvailable)
				{
					if(!kZone.m_bIsCached)
					{
						// The rewarded flag is copied while locked because the native call below
						// runs after the release.
						bool bRewarded = kZone.m_bRewardedZone;
						bReleaseMutex = false;
						m_kAdColonyZonesMutex.ReleaseMutex();
						
						if(bRewarded)
						{
							AdColony_CacheRewardedVideoAd(strZoneID);
						}
						else
						{
							AdColony_CacheVideoAd(strZoneID);
						}
					}
					else
					{
						Debug.Log("ADCOLONY CacheVideoAd for zone " + strZoneID + " already cached.");
					}
				}
				else
				{
					Debug.Log("ADCOLONY CacheVideoAd for zone " + strZoneID + " not available.");
				}
			}
			if(bReleaseMutex)
			{
				m_kAdColonyZonesMutex.ReleaseMutex();
			}
		}
	}
	
	/// <summary>
	/// Worked path: for a zone that is available but not cached, this sets m_bForceToShowWhenCached
	/// and calls CacheVideoAd; the OnDidCache event then sets m_bIsCached, and the next Update with
	/// no ad showing calls back here to take the cached branch. A zone that is neither cached nor
	/// available is left unchanged.
	/// </summary>
	public void ShowVideoAd(string strZoneID)
	{
		if(m_kAdColonyZonesMutex.WaitOne())
		{
			bool bReleaseMutex = true;
			AdColonyZone kZone = GetZoneByID(strZoneID);
			if(kZone != null)
			{
				if(kZone.m_bIsCached)
				{
					// Both flags are cleared before playing, so Update won't start this zone again
					// and the next show needs a fresh cache.
					kZone.m_bIsCached					= false;
					kZone.m_bForceToShowWhenCached 		= false;
					bool bRewarded 						= kZone.m_bRewardedZone;
					bReleaseMutex 						= false;
					m_kAdColonyZonesMutex.ReleaseMutex();
					
					// Set as showing ad
					MarketingManager.SharedInstance.SetShowingAd(true);
					
					if(bRewarded)
					{
						AdColony_ShowRewardedVideoAd(strZoneID);
					}
					else
					{
						AdColony_ShowVideoAd(strZoneID);
					}
				}
				else
				{
					if(kZone.m_bIsAdAvailable)
					{
						kZone.m_bForceToShowWhenCached = true;
						bReleaseMutex = false;
						// Released before CacheVideoAd, which takes the mutex itself.
						m_kAdColonyZonesMutex.ReleaseMutex();
					
						// Make it
						CacheVideoAd(strZoneID);
					}
				}
			}
			if(bReleaseMutex)
			{
				m_kAdColonyZonesMutex.ReleaseMutex();
			}
		}
	}


	//--------------------------------------------------
	// Unity
	//----------------------------------------------
	void Awake()
	{
		m_bInitialised 				= false;
		// The zone list is not created here; it only comes from Initialise.
		m_kAdColonyZonesMutex		= new Mutex();
	}
	// Update is called once per frame
	void Update()
	{
		// Don't continue if not initialised
		if(m_bInitialised)
		{
			// Don't do anything if an ad is being displayed right now
			if(!MarketingManager.SharedInstance.IsShowingAd())
			{
				// Check if we have anything to display
				if(m_kAdColonyZonesMutex.WaitOne())
				{
					bool bReleaseMutex = true;
					// Scans in list order and starts at most one zone per frame; ShowVideoAd then
					// marks an ad as showing, so later frames wait until a close, dismiss or
					// completion event clears that mark.
					for(int i = 0; i < m_kZoneIDs.Count; ++i)
					{
						if(m_kZoneIDs[i].m_bForceToShowWhenCached && m_kZoneIDs[i].m_bIsCached)
						{
							string strZoneID = m_kZoneIDs[i].m_strZoneID;
							bReleaseMutex = false;
							m_kAdColonyZonesMutex.ReleaseMutex();
							
							// Show it
							ShowVideoAd(strZoneID);
							break;
						}
					}
					if(bReleaseMutex)
					{
						m_kAdColonyZonesMutex.ReleaseMutex();
					}
				}
			}
		}
	}
}
