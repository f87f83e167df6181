/*
 * Wraps a native analytics and interstitial-ad library, loaded as "Calety", inside a Unity
 * component that is reached through a lazily created singleton. Callers run Initialise once and
 * then open a session. They can log plain or timed events, whose string parameters are serialized
 * to one JSON object, and cache or show interstitials by ad-space name. Native callbacks arrive as
 * JSON strings in onNativeEventFlurry, which updates session state and cache flags and forwards ad
 * events to the MarketingManager listener. A mutex guards the ad-space list shared by the public
 * calls, the callback and Update, which shows a space once it is cached if showing was requested
 * before that.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;
using SimpleJSON;

public class FlurryManager : MonoBehaviour
{
	//-----------------------------------------------
	// internal classes and structs
	//-----------------------------------------------

	public enum FlurryEventRecordStatus
	{
		/// <summary>
		/// Values run from 0 in declaration order, and LogEvent casts the native integer result
		/// straight to this type, so reordering members changes how results are read; a native
		/// return of 1 maps to FlurryEventRecorded.
		/// </summary>
		FlurryEventFailed,
		FlurryEventRecorded,
		FlurryEventUniqueCountExceeded,
		FlurryEventParamsCountExceeded,
		FlurryEventLogCountExceeded,
		FlurryEventLoggingDelayed,
		FlurryEventAnalyticsDisabled
	};

	public class FlurryAdSpace
	{
		/// <summary>
		/// Compared by exact string match in GetAdSpaceByName and passed unchanged to the native
		/// cache and show calls.
		/// </summary>
		public string	m_strAdSpace;
		/// <summary>
		/// Set by a FlurryOnDidCache callback naming this space; cleared when ShowInterstitial
		/// shows it.
		/// </summary>
		public bool 	m_bIsCached;
		/// <summary>
		/// Set when ShowInterstitial finds the space uncached; Update then shows the ad as soon as
		/// m_bIsCached also becomes true.
		/// </summary>
		public bool 	m_bForceToShowAdWhenCached;

		public FlurryAdSpace(string strAdSpace)
		{
			m_strAdSpace = strAdSpace;
			m_bIsCached = false;
			m_bForceToShowAdWhenCached = false;
		}
	};

	public class FlurryConfig : MarketingManager.MarketingLibConfig
	{

		//---------
		// Variable members
		//---------
		public string	m_strUserID;
		public string	m_strAppVersion;
		public string	m_strAppAPIKey_IOS;
		public string	m_strAppAPIKey_GPLAY;
		public string	m_strAppAPIKey_AMAZON;

		//---------
		// Constructors
		//---------
		public FlurryConfig() : base()
		{
			// Tags this config so MarketingManager can tell which library it belongs to.
			m_eMarketingLibType = MarketingManager.EMarketingLib.E_MARKETING_LIB_FLURRY;
		}
	};


	//-----------------------------------------------
	// members
	//-----------------------------------------------

	private bool	m_bInitialised;
	private static	FlurryManager	s_pInstance = null;

	/// <summary>
	/// Holds "UNKNOWN" until a FlurryOnSessionOpened callback supplies the native id, and reverts
	/// to it on session failure or when CheckFlurrySessionOpened finds no open session.
	/// </summary>
	private	string	m_strFlurrySessionID;
	private	bool	m_bFlurrySessionOpened;
	/// <summary>
	/// Set when StartSession issues the native call and cleared by either session callback, so
	/// repeated StartSession calls while waiting do nothing.
	/// </summary>
	private	bool	m_bFlurrySessionOpening;

	/// <summary>
	/// Grows only: CacheInterstitial adds entries and nothing removes them.
	/// </summary>
	private	List<FlurryAdSpace>	m_kAdSpaces;
	private	Mutex				m_kFlurryAdSpacesMutex;			//!< Used to wait in a thread whether the Flurry dynamic library is finished with the task.
															//!< Used from the public and the updater methods.

	//-----------------------------------------------
	// DLL imported methods
	//-----------------------------------------------
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void			Flurry_Initialise(				[In] string strAppAPIKey, [In] string strAppVersion, [In] string strUserID );
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void			Flurry_StartSession();
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void			Flurry_EndSession();
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void			Flurry_CacheInterstitial(		[In] string strAdSpace ) ;
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void			Flurry_ShowInterstitial(		[In] string strAdSpace ) ;
	/// <summary>
	/// The int result is reinterpreted by LogEvent as FlurryEventRecordStatus; parameters travel as
	/// one JSON string, empty when there are none.
	/// </summary>
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern int			Flurry_LogEvent(				[In] string strEventName, [In] string strJSONParams, bool bTimed );
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void			Flurry_EndTimedEvent(			[In] string strEventName, [In] string strJSONParams );


	//-----------------------------------------------
	// external native communication
	//-----------------------------------------------
	public	void	onNativeEventFlurry(string strJSONEvent)
	{
		// Expects a JSON object with EVENT_NAME and EVENT_PARAMS; input that parses to null or has
		// no event name is ignored.
		Debug.TaggedLog( "FlurryManager", "onNativeEventFlurry: " + strJSONEvent );

		MarketingManager.MarketingListenerBase kListener = MarketingManager.SharedInstance.GetMarketingListener();

		JSONNode kJSONNode = JSONNode.Parse( strJSONEvent );
		if ( kJSONNode != null )
		{
			string strEventName = (string)kJSONNode[ "EVENT_NAME"];
			if ( strEventName != null )
			{
				JSONNode arrEventParams = kJSONNode["EVENT_PARAMS"];
				if ( strEventName == "FlurryOnSessionOpened" )
				{
					m_strFlurrySessionID = (string) arrEventParams["sessionID"];

					m_bFlurrySessionOpened = true;
					m_bFlurrySessionOpening = false;

					Debug.TaggedLog( "FlurryManager", "Flurry session opened: " + m_strFlurrySessionID );
				}
				else if ( strEventName == "FlurryOnSessionFailed" )
				{
					m_strFlurrySessionID = "UNKNOWN";

					m_bFlurrySessionOpened = false;
					m_bFlurrySessionOpening = false;

					Debug.TaggedLog( "FlurryManager", "Flurry could not create session. Events will be cached until the next opened session." );
				}
				else
				{
					// Any event other than the two session events is treated as an ad event
					// carrying an integer adType, cast to EMarketingAdType, and an adSpace name.
					MarketingManager.EMarketingAdType	eType	= (MarketingManager.EMarketingAdType) arrEventParams[ "adType" ].AsInt;
					string								strAdSpace	= (string) arrEventParams[ "adSpace" ];
					if ( strEventName == "FlurryOnDidCache" )
					{
						// The cache flag is written under the mutex because CacheInterstitial,
						// ShowInterstitial and Update read it; an unknown space name changes
						// nothing here but is still forwarded to the listener.
						if ( m_kFlurryAdSpacesMutex.WaitOne() )
						{
							FlurryAdSpace kFlurryAdSpace = GetAdSpaceByName( strAdSpace );
							if ( kFlurryAdSpace != null )
							{
								kFlurryAdSpace.m_bIsCached = true;
							}
							m_kFlurryAdSpacesMutex.ReleaseMutex();
						}


						if ( kListener != null )
						{
							// The ad type reported here is fixed to interstitial rather than taken
							// from eType.
							kListener.onDidCache( MarketingManager.EMarketingLib.E_MARKETING_LIB_FLURRY, MarketingManager.EMarketingAdType.E_AD_TYPE_INTERSTITIAL, strAdSpace );
						}
					}
					else if ( strEventName == "FlurryOnDidClick" )
					{
						// Clearing the showing flag lets Update resume showing pending ad spaces.
						MarketingManager.SharedInstance.SetShowingAd( false );

						if ( kListener != null )
						{
							kListener.onDidClick( MarketingManager.EMarketingLib.E_MARKETING_LIB_FLURRY, eType, strAdSpace );
						}
					}
					else if ( strEventName == "FlurryOnDidClose" )
					{
						MarketingManager.SharedInstance.SetShowingAd( false );

						if ( kListener != null )
						{
							kListener.onDidClose( MarketingManager.EMarketingLib.E_MARKETING_LIB_FLURRY, eType, strAdSpace );
						}
					}
					else if ( strEventName == "FlurryOnVideoFinished" ) // -> treat video finished as close event
					{
						MarketingManager.SharedInstance.SetShowingAd( false );

						if ( kListener != null )
						{
							kListener.onDidClose( MarketingManager.EMarketingLib.E_MARKETING_LIB_FLURRY, eType, strAdSpace );
						}
					}
					else if ( strEventName == "FlurryOnDidDisplay" )
					{
						if ( kListener != null )
						{
							kListener.onDidDisplay( MarketingManager.EMarketingLib.E_MARKETING_LIB_FLURRY, eType, strAdSpace );
						}
					}
					else if ( strEventName == "FlurryOnDidFail" )
					{
						if ( kListener != null )
						{
							kListener.onDidFail( MarketingManager.EMarketingLib.E_MARKETING_LIB_FLURRY, eType, strAdSpace );
						}
					}
				}

			}
		}
	}

	

	//-----------------------------------------------
	// singleton accessor (Autogenerated!)
	//-----------------------------------------------
	public  static FlurryManager SharedInstance    
	{
		get    
		{
			if (s_pInstance == null)
			{       
				// add as static and DontDestroyOnLoad
				// to the last added object in hierarchy
				s_pInstance = GameContext.AddMainComponent<FlurryManager>();
			}

			return s_pInstance;
		}

	}

	/// <summary>
	/// Returns the flag and also logs a message when Initialise has not yet run.
	/// </summary>
	public bool CheckIfInitialised()
	{
		if ( !m_bInitialised )
		{
			Debug.Log( "FlurryManager is not initialised!" );
		}
		
		return m_bInitialised;
	}

	/// <summary>
	/// Linear search by name; callers hold the mutex because the list is shared. With
	/// bForceGeneration a missing name is appended and returned, so the result is then never null.
	/// </summary>
	private FlurryAdSpace GetAdSpaceByName( string strAdSpace, bool bForceGeneration = false )
	{
		for ( int i = 0; i < m_kAdSpaces.Count; ++i )
		{
			if ( m_kAdSpaces[ i ].m_strAdSpace == strAdSpace )
			{
				return m_kAdSpaces[ i ];
			}
		}

		// if it has to exits generate it
		if ( bForceGeneration == true )
		{
			FlurryAdSpace pAdSpace = new FlurryAdSpace( strAdSpace );
			m_kAdSpaces.Add( pAdSpace );
			return pAdSpace;
		}

		return null;
	}

	//-----------------------------------------------
	// flurry functions
	//-----------------------------------------------
	public void Initialise(string strAppAPIKey, string strAppVersion, string strUserID )
	{
		// Later calls are ignored, so the key, version and user id from the first call stay in
		// effect.
		if ( !m_bInitialised )
		{
			m_strFlurrySessionID = "UNKNOWN";
			Flurry_Initialise( strAppAPIKey, strAppVersion, strUserID );
			m_bInitialised = true;
		}
	}
	
	public void StartSession()
	{
		if ( m_bInitialised && !m_bFlurrySessionOpened && !m_bFlurrySessionOpening )
		{
			Debug.Log( "FLURRY StartSession" );
			Flurry_StartSession();
			m_bFlurrySessionOpening = true;
		}
	}
	
	public void EndSession()
	{
		// The opening flag is left untouched, so a session still being opened becomes open when
		// its callback arrives.
		if ( m_bInitialised && m_bFlurrySessionOpened )
		{
			Debug.Log( "FLURRY EndSession" );
			Flurry_EndSession();
		}
		m_bFlurrySessionOpened = false;
	}


	public FlurryEventRecordStatus LogEvent(string strEventName, bool bTimed = false )
	{
		// An empty parameter string means the event carries no parameters.
		return (FlurryEventRecordStatus) Flurry_LogEvent( strEventName, string.Empty, bTimed );
	}
	
	public FlurryEventRecordStatus LogEvent(string strEventName, ref Dictionary<string,string> kParams,  bool bTimed = false )
	{
		// A null dictionary sends an empty string; otherwise each pair becomes a string member of
		// one JSON object, e.g. a single pair level→"3" gives an object mapping "level" to "3".
		string strParams = string.Empty;
		if ( kParams != null )
		{
			JSONClass kJSONClass = new JSONClass();
			foreach ( KeyValuePair<string,string> kParam in kParams)
			{
				kJSONClass[kParam.Key] = kParam.Value;
			}
			strParams = kJSONClass.ToString();
		}
		return (FlurryEventRecordStatus) Flurry_LogEvent( strEventName, strParams, bTimed );
	}

	public void EndTimedEvent( string strEventName  )
	{
		Flurry_EndTimedEvent( strEventName, string.Empty );
	}

	public void EndTimedEvent( string strEventName, ref Dictionary<string,string> kParams )
	{
		// Parameters are serialized exactly as in the dictionary overload of LogEvent.
		string strParams = string.Empty;
		if ( kParams != null )
		{
			JSONClass kJSONClass = new JSONClass();
			foreach ( KeyValuePair<string,string> kParam in kParams)
			{
				kJSONClass[kParam.Key] = kParam.Value;
			}
			strParams = kJSONClass.ToString();
		}
		Flurry_EndTimedEvent( strEventName, strParams );
	}

	public void CacheInterstitial(string strAdSpace)
	{
		// WaitOne blocks until the mutex can be taken; bMutexFree records whether the release
		// below is still owed.
		if ( m_kFlurryAdSpacesMutex.WaitOne() )
		{
			bool bMutexFree = true;

			// Forced generation registers the space so its later FlurryOnDidCache callback can be
			// matched and flagged.
			FlurryAdSpace kAdSpace = GetAdSpaceByName( strAdSpace, true );
			if ( kAdSpace != null )
			{
				// check if already cached
				if ( !kAdSpace.m_bIsCached )
				{
					// The mutex is released before the native call so it is not held while the
					// library works, and the flag prevents a second release below.
					bMutexFree = false;
					m_kFlurryAdSpacesMutex.ReleaseMutex();
					Flurry_CacheInterstitial( strAdSpace );
				}
				else
				{
					Debug.Log( "FLURRY CacheInterstitial for adSpace " + strAdSpace + " already cached." );
				}
			}

			// free Mutex on forgotten path
			if ( bMutexFree )
			{
				m_kFlurryAdSpacesMutex.ReleaseMutex();
			}
		}
	}
		
	public void ShowInterstitial(string strAdSpace)
	{
		if ( m_kFlurryAdSpacesMutex.WaitOne() )
		{
			bool bMutexFree = true;

			// No generation here: a space never passed to CacheInterstitial is not found, and the
			// call does nothing.
			FlurryAdSpace kAdSpace = GetAdSpaceByName( strAdSpace );
			if ( kAdSpace != null )
			{
				// check if cached
				if ( kAdSpace.m_bIsCached )
				{
					// reset cache flag because ad was shown
					kAdSpace.m_bIsCached = false;
					kAdSpace.m_bForceToShowAdWhenCached = false;
						
					bMutexFree = false;
					m_kFlurryAdSpacesMutex.ReleaseMutex();
						
					// Marks an ad as showing before the native call; Update's pending-show loop
					// stays paused until a click, close or video-finished callback clears it.
					MarketingManager.SharedInstance.SetShowingAd( true );
					Flurry_ShowInterstitial( strAdSpace );
				}
				else
				{
					// Flags the space for Update to show once cached, then requests caching; the
					// mutex is released first because CacheInterstitial takes it itself.
					kAdSpace.m_bForceToShowAdWhenCached = true;
					bMutexFree = false;
					m_kFlurryAdSpacesMutex.ReleaseMutex();
					CacheInterstitial( strAdSpace );
				} 
			}

			// free Mutex on forgotten path
			if ( bMutexFree )
			{
				m_kFlurryAdSpacesMutex.ReleaseMutex();
			}
		}
	}

	//-----------------------------------------------
	// session oriented methods
	//-----------------------------------------------
	public bool CheckFlurrySessionOpened()
	{
		// Besides reporting, resets the session id to "UNKNOWN" whenever no session is open.
		if ( !m_bFlurrySessionOpened )
		{
			m_strFlurrySessionID = "UNKNOWN";
		}
		return m_bFlurrySessionOpened;
	}

	public string GetFlurrySessionID()
	{
		return m_strFlurrySessionID;
	}


	//-----------------------------------------------
	// class methods
	//-----------------------------------------------
	void Awake()
	{
		// Creates the list and mutex that every other method uses, so none of them may run before
		// Awake.
		m_kAdSpaces = new List<FlurryAdSpace>();
		m_bInitialised = false;
		m_kFlurryAdSpacesMutex = new Mutex();
	}

	void Update()
	{
		// if initialised
		if ( m_bInitialised && !MarketingManager.SharedInstance.IsShowingAd() )
		{
			// handle ad spaces not closed!
			if ( m_kFlurryAdSpacesMutex.WaitOne() )
			{
				// Here the flag means "already released", the opposite sense from the same-named
				// flag in CacheInterstitial and ShowInterstitial.
				bool bMutexFree = false;

				for ( int i = 0; i < m_kAdSpaces.Count; ++i )
				{
					// Only spaces whose show was requested before caching finished qualify; the
					// first match in list order wins.
					if ( m_kAdSpaces[i].m_bForceToShowAdWhenCached && m_kAdSpaces[i].m_bIsCached )
					{				
						string			strAdSpace = m_kAdSpaces[ i ].m_strAdSpace;

						bMutexFree = true;
						// Released before ShowInterstitial, which takes the mutex itself; the loop
						// then stops, so the release below is skipped.
						m_kFlurryAdSpacesMutex.ReleaseMutex();
					
						// show Ad
						ShowInterstitial( strAdSpace );

						// prevent showing more than one ad within one update step
						break;
					}
				}

				// free Mutex on forgotten path
				if ( !bMutexFree )
				{
					m_kFlurryAdSpacesMutex.ReleaseMutex();
				}
			}
		}
	}
}
