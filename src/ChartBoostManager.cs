/*
 * Wraps a native library that serves interstitial, more-apps and rewarded-video ads, keeping cache
 * flags per named location. Cache methods create a location record on first use and ask native
 * code to fetch an ad unless one of that type is already cached. Show methods play a cached ad, or
 * mark the location to be shown when the ad arrives and start the fetch. Native events come back
 * as JSON through onNativeEventChartBoost, which sets the cached flag for the reported ad type and
 * forwards each event to the MarketingManager listener. Update plays the first marked, cached ad
 * while no ad is showing, and all location flags are touched only under one Mutex.
 */
using UnityEngine;
using SimpleJSON;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;

public class ChartBoostManager : MonoBehaviour
{
	//-----------------------------------------------
	// Attributes
	//-----------------------------------------------
	private bool 						m_bInitialised 					= false;
	/// <summary>
	/// Grows only through the Cache methods; Show methods and native events never add locations.
	/// </summary>
	private List<ChartBoostLocation>	m_kLocations					= null;
	/// <summary>
	/// Guards the list and every location flag; each method releases it before any native call or
	/// nested locking call.
	/// </summary>
	private Mutex						m_kChartBoostLocationsMutex		= null;

	// Auxiliar classes
	public class ChartBoostLocation
	{
		public string	m_strLocation;
		/// <summary>
		/// Each ad type has its own cached and force-to-show pair, so one location can hold an
		/// interstitial, a more-apps ad and a rewarded video at the same time.
		/// </summary>
		public bool		m_bIsInterstitialCached;
		public bool		m_bIsMoreAppsCached;
		public bool		m_bIsRewardedVideoCached;
		/// <summary>
		/// Set by a Show method that found no cached ad of its type, and cleared when an ad of that
		/// type is shown.
		/// </summary>
		public bool		m_bForceToShowInterstitialWhenCached;
		public bool		m_bForceToShowMoreAppsWhenCached;
		public bool		m_bForceToShowRewardedVideoWhenCached;

		// Constructor
		public ChartBoostLocation(string strLocation)
		{
			m_strLocation						= strLocation;
			m_bIsInterstitialCached				= false;
			m_bIsMoreAppsCached					= false;
			m_bIsRewardedVideoCached			= false;
			m_bForceToShowInterstitialWhenCached= false;
			m_bForceToShowMoreAppsWhenCached	= false;
			m_bForceToShowRewardedVideoWhenCached	= false;
		}
	}

	/// <summary>
	/// Holds an app ID and signature for each store, and tags itself with the ChartBoost library
	/// type in its constructor.
	/// </summary>
	public class ChartBoostConfig : MarketingManager.MarketingLibConfig
	{
		// iOS app
		public string				m_strAppID_IOS;
		public string				m_strAppSignature_IOS;
		
		// Google Play app
		public string				m_strAppID_GPLAY;
		public string				m_strAppSignature_GPLAY;
		
		// Amazon app
		public string				m_strAppID_AMAZON;
		public string				m_strAppSignature_AMAZON;
		
		public ChartBoostConfig()
		{
			m_eMarketingLibType 			= MarketingManager.EMarketingLib.E_MARKETING_LIB_CHARTBOOST;
		}
	}

	
	//-----------------------------------------------
	// Singleton
	//-----------------------------------------------
	private static ChartBoostManager s_pInstance = null;
	public static ChartBoostManager  SharedInstance
	{
		get
		{
			if(s_pInstance == null)
			{
				s_pInstance = GameContext.AddMainComponent<ChartBoostManager>();
			}
			return s_pInstance;
		}
	}
	
	//-----------------------------------------------
	// Functions
	//-----------------------------------------------
	public void onNativeEventChartBoost(string strJSONEvent)
	{
		Debug.Log("onNativeEventChartBoost: " + strJSONEvent);

		// Redirect event
		MarketingManager.MarketingListenerBase kListener = MarketingManager.SharedInstance.GetMarketingListener();

		// Parse data into JSON
		JSONNode kJSONEvent = JSON.Parse(strJSONEvent);

		// Read event name
		if(kJSONEvent != null)
		{
			string strEventName = kJSONEvent["EVENT_NAME"];
			if(strEventName != null)
			{
				// Get event params
				JSONNode kEventParams = kJSONEvent["EVENT_PARAMS"];
				// Ad type and location are read once for every event; the type picks which cached
				// flag a cache event sets.
				MarketingManager.EMarketingAdType eAdType = (MarketingManager.EMarketingAdType)kEventParams["adType"].AsInt;
				string strLocation = kEventParams["location"];

				if(strEventName == "ChartBoostOnDidCache")
				{
					// Mark location as cached
					if(m_kChartBoostLocationsMutex.WaitOne())
					{
						// Locations are not created here, so a cache event for a name never passed
						// to a Cache method only reaches the listener.
						ChartBoostLocation kLocation = GetLocationByName(strLocation);
						if(kLocation != null)
						{
							// Ad types other than these three leave all flags unchanged.
							switch(eAdType)
							{
								case MarketingManager.EMarketingAdType.E_AD_TYPE_INTERSTITIAL:
								{
									kLocation.m_bIsInterstitialCached = true;
								}
								break;
							
								case MarketingManager.EMarketingAdType.E_AD_TYPE_MORE_APPS:
								{
									kLocation.m_bIsMoreAppsCached = true;
								}
								break;
							
								case MarketingManager.EMarketingAdType.E_AD_TYPE_REWARDED_VIDEO:
								{
									kLocation.m_bIsRewardedVideoCached = true;
								}
								break;
							}
						}
						m_kChartBoostLocationsMutex.ReleaseMutex();
					}
					
					// Callback
					if(kListener != null)
					{
						kListener.onDidCache(MarketingManager.EMarketingLib.E_MARKETING_LIB_CHARTBOOST, eAdType, strLocation);
					}
				}
				else if(strEventName == "ChartBoostOnDidClick")
				{
					// Callback
					MarketingManager.SharedInstance.SetShowingAd(false);
					if(kListener != null)
					{
						kListener.onDidClick(MarketingManager.EMarketingLib.E_MARKETING_LIB_CHARTBOOST, eAdType, strLocation);
					}
				}
				else if(strEventName == "ChartBoostOnDidClose")
				{
					// Callback
					MarketingManager.SharedInstance.SetShowingAd(false);
					if(kListener != null)
					{
						kListener.onDidClose(MarketingManager.EMarketingLib.E_MARKETING_LIB_CHARTBOOST, eAdType, strLocation);
					}
				}
				else if(strEventName == "ChartBoostOnDidCompleteRewardedVideo")
				{
					// Callback
					int iReward = kEventParams["reward"].AsInt;
					// Click, close, dismissal and this completion all clear the showing flag,
					// which lets Update play the next waiting ad.
					MarketingManager.SharedInstance.SetShowingAd(false);
					if(kListener != null)
					{
						kListener.onDidCompleteRewardedVideo(MarketingManager.EMarketingLib.E_MARKETING_LIB_CHARTBOOST, iReward, strLocation);
					}
				}
				else if(strEventName == "ChartBoostOnDidDismiss")
				{
					// Callback
					MarketingManager.SharedInstance.SetShowingAd(false);
					if(kListener != null)
					{
						kListener.onDidDismiss(MarketingManager.EMarketingLib.E_MARKETING_LIB_CHARTBOOST, eAdType, strLocation);
					}
				}
				else if(strEventName == "ChartBoostOnDidDisplay")
				{
					// Callback
					if(kListener != null)
					{
						kListener.onDidDisplay(MarketingManager.EMarketingLib.E_MARKETING_LIB_CHARTBOOST, eAdType, strLocation);
					}
				}
				else if(strEventName == "ChartBoostOnDidFail")
				{
					// Callback
					if(kListener != null)
					{
						kListener.onDidFail(MarketingManager.EMarketingLib.E_MARKETING_LIB_CHARTBOOST, eAdType, strLocation);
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
			Debug.Log("ChartBoostManager is not initialised!");
		}
		return m_bInitialised;
	}
	
	/// <summary>
	/// Exact name match that returns the first hit. With bForceGeneration, a missing name is
	/// appended as a new location with all flags false; otherwise null is returned. Callers hold
	/// the mutex.
	/// </summary>
	private ChartBoostLocation GetLocationByName(string strLocation, bool bForceGeneration = false)
	{
		for(int i = 0; i < m_kLocations.Count; ++i)
		{
			if(m_kLocations[i].m_strLocation == strLocation)
			{
				return m_kLocations[i];
			}
		}
		
		// Force generation
		if(bForceGeneration)
		{
			ChartBoostLocation kLocation = new ChartBoostLocation(strLocation);
			m_kLocations.Add(kLocation);
			return kLocation;
		}
		
		return null;
	}
	
	
	//////////////////
	// Direct calls //
	//////////////////
	// Initialisers
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ChartBoost_Initialise(
		[In] string strAppId,
		[In] string strAppSignature
	);
	
	/// <summary>
	/// Marks the manager initialised right after the native call; Update does nothing until then.
	/// </summary>
	public void Initialise(string strAppId, string strAppSignature)
	{
		ChartBoost_Initialise(strAppId, strAppSignature);
		m_bInitialised = true;
	}

	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ChartBoost_CacheInterstitial(
		[In] string strGameLocation
	);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ChartBoost_CacheMoreApps(
		[In] string strGameLocation
	);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ChartBoost_CacheRewardedVideo(
		[In] string strGameLocation
	);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ChartBoost_ShowInterstitial(
		[In] string strGameLocation
	);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ChartBoost_ShowMoreApps(
		[In] string strGameLocation
	);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ChartBoost_ShowRewardedVideo(
		[In] string strGameLocation
	);

	
	// Custom functions
	public void CacheInterstitial(string strGameLocation)
	{
		// Only make request if don't already have an ad cached
		if(m_kChartBoostLocationsMutex.WaitOne())
		{
			bool bReleaseMutex = true;
			// Creating the location on first request is how locations enter the list.
			ChartBoostLocation kLocation = GetLocationByName(strGameLocation, true);	// Force generation :D
			if(kLocation != null)
			{
				if(!kLocation.m_bIsInterstitialCached)
				{
					// Clearing this skips the shared release at the end, since the mutex is
					// released early here.
					bReleaseMutex = false;
					m_kChartBoostLocationsMutex.ReleaseMutex();
					ChartBoost_CacheInterstitial(strGameLocation);
				}
				else
				{
					Debug.Log("CHARTBOOST CacheInterstitial for location " + strGameLocation + " already cached.");
				}
			}
			if(bReleaseMutex)
			{
				m_kChartBoostLocationsMutex.ReleaseMutex();
			}
		}
	}
	
	public void CacheMoreApps(string strGameLocation)
	{
		// Only make request if don't already have an ad cached
		if(m_kChartBoostLocationsMutex.WaitOne())
		{
			bool bReleaseMutex = true;
			ChartBoostLocation kLocation = GetLocationByName(strGameLocation, true);	// Force generation :D
			if(kLocation != null)
			{
				if(!kLocation.m_bIsMoreAppsCached)
				{
					bReleaseMutex = false;
					m_kChartBoostLocationsMutex.ReleaseMutex();
					ChartBoost_CacheMoreApps(strGameLocation);
				}
				else
				{
					Debug.Log("CHARTBOOST CacheMoreApps for location " + strGameLocation + " already cached.");
				}
			}
			if(bReleaseMutex)
			{
				m_kChartBoostLocationsMutex.ReleaseMutex();
			}
		}
	}
	
	public void CacheRewardedVideo(string strGameLocation)
	{
		// Only make request if don't already have an ad cached
		if(m_kChartBoostLocationsMutex.WaitOne())
		{
			bool bReleaseMutex = true;
			ChartBoostLocation kLocation = GetLocationByName(strGameLocation, true);	// Force generation :D
			if(kLocation != null)
			{
				if(!kLocation.m_bIsRewardedVideoCached)
				{
					bReleaseMutex = false;
					m_kChartBoostLocationsMutex.ReleaseMutex();
					ChartBoost_CacheRewardedVideo(strGameLocation);
				}
				else
				{
					Debug.Log("CHARTBOOST CacheRewardedVideo for location " + strGameLocation + " already cached.");
				}
			}
			if(bReleaseMutex)
			{
				m_kChartBoostLocationsMutex.ReleaseMutex();
			}
		}
	}
	
	/// <summary>
	/// Worked path: Show for a name never cached finds no record and does nothing. After
	/// CacheInterstitial has created the location, a Show before the ad arrives sets the force flag
	/// and requests the cache again, and the first Update after the cache event calls back here to
	/// play it.
	/// </summary>
	public void ShowInterstitial(string strGameLocation)
	{
		if(m_kChartBoostLocationsMutex.WaitOne())
		{
			bool bReleaseMutex = true;
			ChartBoostLocation kLocation = GetLocationByName(strGameLocation);	// Don't force generation
			if(kLocation != null)
			{
				if(kLocation.m_bIsInterstitialCached)
				{
					// Clearing both flags consumes the cached ad, so Update won't replay it and
					// the next show must wait for a new cache.
					kLocation.m_bIsInterstitialCached					= false;
					kLocation.m_bForceToShowInterstitialWhenCached 		= false;
					bReleaseMutex 										= false;
					m_kChartBoostLocationsMutex.ReleaseMutex();
					
					// Set as showing ad
					MarketingManager.SharedInstance.SetShowingAd(true);
					
					ChartBoost_ShowInterstitial(strGameLocation);
				}
				else
				{
					kLocation.m_bForceToShowInterstitialWhenCached = true;
					// Released before CacheInterstitial, which takes the mutex on its own.
					bReleaseMutex = false;
					m_kChartBoostLocationsMutex.ReleaseMutex();
					
					// Make it
					CacheInterstitial(strGameLocation);
				}
			}
			if(bReleaseMutex)
			{
				m_kChartBoostLocationsMutex.ReleaseMutex();
			}
		}
	}
	
	/// <summary>
	/// Follows the same path as ShowInterstitial, using the more-apps flags and native calls.
	/// </summary>
	public void ShowMoreApps(string strGameLocation)
	{
		if(m_kChartBoostLocationsMutex.WaitOne())
		{
			bool bReleaseMutex = true;
			ChartBoostLocation kLocation = GetLocationByName(strGameLocation);	// Don't force generation
			if(kLocation != null)
			{
				if(kLocation.m_bIsMoreAppsCached)
				{
					kLocation.m_bIsMoreAppsCached						= false;
					kLocation.m_bForceToShowMoreAppsWhenCached 			= false;
					bReleaseMutex 										= false;
					m_kChartBoostLocationsMutex.ReleaseMutex();
					
					// Set as showing ad
					MarketingManager.SharedInstance.SetShowingAd(true);
					
					ChartBoost_ShowMoreApps(strGameLocation);
				}
				else
				{
					kLocation.m_bForceToShowMoreAppsWhenCached = true;
					bReleaseMutex = false;
					m_kChartBoostLocationsMutex.ReleaseMutex();
					
					// Make it
					CacheMoreApps(strGameLocation);
				}
			}
			if(bReleaseMutex)
			{
				m_kChartBoostLocationsMutex.ReleaseMutex();
			}
		}
	}
	
	/// <summary>
	/// Follows the same path as ShowInterstitial, using the rewarded-video flags and native calls.
	/// </summary>
	public void ShowRewardedVideo(string strGameLocation)
	{
		if(m_kChartBoostLocationsMutex.WaitOne())
		{
			bool bReleaseMutex = true;
			ChartBoostLocation kLocation = GetLocationByName(strGameLocation);	// Don't force generation
			if(kLocation != null)
			{
				if(kLocation.m_bIsRewardedVideoCached)
				{
					kLocation.m_bIsRewardedVideoCached					= false;
					kLocation.m_bForceToShowRewardedVideoWhenCached 	= false;
					bReleaseMutex 										= false;
					m_kChartBoostLocationsMutex.ReleaseMutex();
					
					// Set as showing ad
					MarketingManager.SharedInstance.SetShowingAd(true);
					
					ChartBoost_ShowRewardedVideo(strGameLocation);
				}
				else
				{
					kLocation.m_bForceToShowRewardedVideoWhenCached = true;
					bReleaseMutex = false;
					m_kChartBoostLocationsMutex.ReleaseMutex();
					
					// Make it
					CacheRewardedVideo(strGameLocation);
				}
			}
			if(bReleaseMutex)
			{
				m_kChartBoostLocationsMutex.ReleaseMutex();
			}
		}
	}
	

	//--------------------------------------------------
	// Unity
	//----------------------------------------------
	void Awake()
	{
		// Created here so Cache methods can add locations even before Initialise.
		m_kLocations			= new List<ChartBoostLocation>();
		m_bInitialised 			= false;
		m_kChartBoostLocationsMutex	= new Mutex();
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
				if(m_kChartBoostLocationsMutex.WaitOne())
				{
					bool bReleaseMutex = true;
					// Checks locations in list order and, within one location, interstitial before
					// more-apps before rewarded video, starting at most one ad per frame. Example:
					// a location waiting on both an interstitial and a rewarded video plays the
					// interstitial first, and the rewarded video on a later frame, after the
					// showing flag is cleared.
					for(int i = 0; i < m_kLocations.Count; ++i)
					{
						if(m_kLocations[i].m_bForceToShowInterstitialWhenCached && m_kLocations[i].m_bIsInterstitialCached)
						{
							string strGameLocation = m_kLocations[i].m_strLocation;
							bReleaseMutex = false;
							m_kChartBoostLocationsMutex.ReleaseMutex();
							
							// Show it
							ShowInterstitial(strGameLocation);
							break;
						}
						else if(m_kLocations[i].m_bForceToShowMoreAppsWhenCached && m_kLocations[i].m_bIsMoreAppsCached)
						{
							string strGameLocation = m_kLocations[i].m_strLocation;
							bReleaseMutex = false;
							m_kChartBoostLocationsMutex.ReleaseMutex();
							
							// Show it
							ShowMoreApps(strGameLocation);
							break;
						}
						else if(m_kLocations[i].m_bForceToShowRewardedVideoWhenCached && m_kLocations[i].m_bIsRewardedVideoCached)
						{
							string strGameLocation = m_kLocations[i].m_strLocation;
							bReleaseMutex = false;
							m_kChartBoostLocationsMutex.ReleaseMutex();
							
							// Show it
							ShowRewardedVideo(strGameLocation);
							break;
						}
					}
					if(bReleaseMutex)
					{
						m_kChartBoostLocationsMutex.ReleaseMutex();
					}
				}
			}
		}
	}
}
