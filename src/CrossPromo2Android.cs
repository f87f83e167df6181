/*
 * Connects a cross-promotion interface to the native library crossPromoUnity through P/Invoke,
 * using a raw activity pointer and a fixed "GOOGLE" store code. Outgoing calls wrap managed
 * strings in StringBuilder buffers and pass them to exported functions; getJsonParameters packs
 * five game metrics into a JSON object before it crosses. Notifications flow the other way:
 * subscribeEvents adds logging instance handlers to static events and hands each event's current
 * delegate to a native register function, which calls back into managed code through a function
 * pointer. The static events and the registeredCallbacks array are shared by every instance of the
 * class.
 */
using System;
using System.Text;
using SimpleJSON;
using System.Reflection;
using UnityEngine;

using System.Runtime.InteropServices;

/// <summary>
/// Each DllImport below is resolved against crossPromoUnity on its first call, so a missing library
/// or export shows up then, as DllNotFoundException or EntryPointNotFoundException, rather than
/// when the class loads.
/// </summary>
public class CrossPromo2Android : CP2Interface
{
	/// <summary>
	/// Each StringBuilder is marshalled as a character buffer whose size follows the builder's
	/// capacity, and androidActivity is passed on as a raw pointer, so the caller must hand in a
	/// valid activity handle.
	/// </summary>
	[DllImport ("crossPromoUnity")]
	public static extern void UnityWrapperInitCrossPromo(IntPtr androidActivity,
                                                     StringBuilder appName,
                                                     StringBuilder appVersion,
                                                     StringBuilder gameCode,
                                                     StringBuilder store,
                                                     int updateInterval,
                                                     StringBuilder param);

	/// <summary>
	/// ShowBanner calls this when its flag is true and UnityWrapperHideBanner when it is false.
	/// </summary>
	[DllImport ("crossPromoUnity")]
	public static extern void UnityWrapperShowBanner ();

	[DllImport ("crossPromoUnity")]
	public static extern void UnityWrapperHideBanner ();

	/// <summary>
	/// FetchDataManually calls this import rather than UnityWrapperForceDownloadData.
	/// </summary>
	[DllImport ("crossPromoUnity")]
	public static extern void UnityWrapperDownloadData ();

	[DllImport ("crossPromoUnity")]
	public static extern void UnityWrapperForceDownloadData ();

	[DllImport ("crossPromoUnity")]
	public static extern void UnityWrapperShowInterstitial ();

	[DllImport ("crossPromoUnity")]
	public static extern void UnityWrapperShowMoreGames ();

	/// <summary>
	/// Receives the same JSON text that getJsonParameters builds for initialisation, so the native
	/// side gets one format in both places.
	/// </summary>
	[DllImport ("crossPromoUnity")]
	public static extern void UnityWrapperUpdateGameParam (StringBuilder param);

	[DllImport ("crossPromoUnity")]
	public static extern void UnityWrapperUpdateDownloadURL (StringBuilder url);

	[DllImport ("crossPromoUnity")]
	public static extern void UnityWrapperTriggerOnPause ();

	[DllImport ("crossPromoUnity")]
	public static extern void UnityWrapperTriggerOnResume ();



	/*
	 * 	Declaration for Interstitial/ More games / banner  (done here for android)
	 */

	[DllImport ("crossPromoUnity")]
	static extern void crosspromo_registerCallback_moreGamesOpened([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_moreGamesOpened callBackFunction);
	
	[DllImport ("crossPromoUnity")]
	static extern void crosspromo_registerCallback_moreGamesClosed([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_moreGamesClosed callBackFunction);

	[DllImport ("crossPromoUnity")]
	static extern void crosspromo_registerCallback_bannerOpened([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_bannerOpened callBackFunction);
	
	[DllImport ("crossPromoUnity")]
	static extern void crosspromo_registerCallback_bannerClosed([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_bannerClosed callBackFunction);
	[DllImport ("crossPromoUnity")]
	static extern void crosspromo_registerCallback_interstitialOpened([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_interstitialOpened callBackFunction);
	
	[DllImport ("crossPromoUnity")]
	static extern void crosspromo_registerCallback_interstitialClosed([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_interstitialClosed callBackFunction);

	/// <summary>
	/// Each delegate type is paired with a register import and a static event of the same name;
	/// StdCall sets the calling convention of the function pointer that marshalling produces.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void crosspromo_moreGamesOpened(StringBuilder id_);
	public static event crosspromo_moreGamesOpened crosspromo_moreGamesOpened_Event;

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void crosspromo_moreGamesClosed(StringBuilder id_);
	public static event crosspromo_moreGamesClosed crosspromo_moreGamesClosed_Event;
	
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void crosspromo_bannerOpened(StringBuilder id_);
	public static event crosspromo_bannerOpened crosspromo_bannerOpened_Event;
	
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void crosspromo_bannerClosed(StringBuilder id_);
	public static event crosspromo_bannerClosed crosspromo_bannerClosed_Event;
	
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void crosspromo_interstitialOpened(StringBuilder id_);
	public static event crosspromo_interstitialOpened crosspromo_interstitialOpened_Event;
	
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void crosspromo_interstitialClosed(StringBuilder id_);
	public static event crosspromo_interstitialClosed crosspromo_interstitialClosed_Event;

	[DllImport ("crossPromoUnity")]
	static extern void crosspromo_registerCallback_moreGamesContinuedToURL([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_moreGamesContinuedToURL callBackFunction);

	[DllImport ("crossPromoUnity")]
	static extern void crosspromo_registerCallback_interstitialContinuedToURL([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_interstitialContinuedToURL callBackFunction);
	
	[DllImport ("crossPromoUnity")]
	static extern void crosspromo_registerCallback_bannerContinuedToURL([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_bannerContinuedToURL callBackFunction);

	[DllImport ("crossPromoUnity")]
	static extern void crosspromo_registerCallback_noSpaceForNewData([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_noSpaceForNewData callBackFunction);

	[DllImport ("crossPromoUnity")]
	static extern void crosspromo_registerCallback_inGameLocation([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_inGameLocation callBackFunction);
	
	[DllImport ("crossPromoUnity")]
	static extern void crosspromo_registerCallback_downloadedCompletion([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_downloadedCompletion callBackFunction);


	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void crosspromo_moreGamesContinuedToURL(StringBuilder url_);
	public static event crosspromo_moreGamesContinuedToURL crosspromo_moreGamesContinuedToURL_Event;

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void crosspromo_interstitialContinuedToURL(StringBuilder url_);
	public static event crosspromo_interstitialContinuedToURL crosspromo_interstitialContinuedToURL_Event;

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void crosspromo_bannerContinuedToURL(StringBuilder url_);
	public static event crosspromo_bannerContinuedToURL crosspromo_bannerContinuedToURL_Event;
	
	/// <summary>
	/// These two callbacks carry no payload, so their handlers can only log that the event fired.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void crosspromo_noSpaceForNewData();
	public static event crosspromo_noSpaceForNewData crosspromo_noSpaceForNewData_Event;

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void crosspromo_inGameLocation();
	public static event crosspromo_inGameLocation crosspromo_inGameLocation_Event;
	
	/// <summary>
	/// The int is read by downloadedCompletionEvent, which treats 1 as true and any other value as
	/// false.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void crosspromo_downloadedCompletion(int id_);
	public static event crosspromo_downloadedCompletion crosspromo_downloadedCompletion_Event;

	// Holds the delegates last handed to the native library so they stay reachable.
	private static Delegate[] registeredCallbacks;



	/// <summary>
	/// Builds every argument in managed code and then makes a single native call: the name and
	/// version of the assembly that holds this class, the game code, a fixed store code, the
	/// metrics as JSON and the refresh interval, which is passed unchanged in seconds.
	/// </summary>
	public override void InitCrossPromo (IntPtr androidActivity,string _gameCode,
	                            int _daysInstall,
	                            int _retention,
	                            int _level,
	                            int _adzone,
	                            int _IAPCount,
	                            int _updateIntervalSec)
	{

		
			// A capacity of 64 is only a starting size; a longer name makes the builder grow
			// rather than being cut.
			StringBuilder aPP_NAME = new StringBuilder (System.Reflection.Assembly.GetExecutingAssembly ().GetName ().Name, 64);
	
			StringBuilder aPP_VERSION = new StringBuilder (System.Reflection.Assembly.GetExecutingAssembly ().GetName ().Version.ToString (), 64);

			StringBuilder aPP_GAMECODE = new StringBuilder (_gameCode, 64);
	
			StringBuilder aPP_STORE = new StringBuilder ("GOOGLE", 64);

			// The arguments are reordered to match getJsonParameters, whose order is adzone,
			// retention, install days, level and IAP count; swapping two int arguments would still
			// compile and would silently put values under the wrong keys.
			String _jadParam = getJsonParameters (_adzone, _retention, _daysInstall, _level, _IAPCount);
			// The 2048 capacity leaves room in the marshalled buffer for the JSON text.
			StringBuilder aPP_PARAM = new StringBuilder (_jadParam, 2048);

			UnityWrapperInitCrossPromo (androidActivity, aPP_NAME, aPP_VERSION, aPP_GAMECODE, aPP_STORE, _updateIntervalSec, aPP_PARAM);
	}





	/*
	 *  APIS
	 *
	 */
	public override void InitCrossPromo (string _gameCode, 
	                                     int _daysInstall, 
	                                     int _retention, 
	                                     int _level, 
	                                     int _adzone, 
	                                     int _IAPCount, 
	                                     int _updateIntervalSec,
	                                     string _language,
	                                     string _country)
	{
	}

	

	public override void ShowBanner (bool _show)
	{
		// true shows the banner; false, the only other value, hides it, so one call toggles both
		// ways.
		if (_show == true) {
			UnityWrapperShowBanner ();
		} else {
			UnityWrapperHideBanner ();
		}
	}
	
	public override void FetchDataManually ()
	{

		UnityWrapperDownloadData();
	}
	
	public override void ShowInterstitial (bool _value)
	{

		UnityWrapperShowInterstitial();
	}

	public override void ShowMoreGames (bool _value)
	{

		UnityWrapperShowMoreGames();
	}
	
	public override void TriggerOnPause ()

	{
	}
	
	public override void TriggerOnResume ()
	{
	}

	public override void ShowContentType (int _type)
	{
	}



	public override void UpdateGameParams (int _daysInstall,
	                                       int _retention,
	                                       int _level,
	                                       int _adzone,
	                                       int _IAPCount)
	{
		// Uses the same JSON pipeline and argument reordering as InitCrossPromo, but sends only
		// the parameters and leaves name, version, store and interval alone.
		StringBuilder _finalParams = new StringBuilder (getJsonParameters (_adzone, _retention, _daysInstall, _level, _IAPCount), 2048);
		// Concatenation calls ToString on the builder, so the log shows the exact JSON text sent.
		Debug.Log ("new Param Value is : " + _finalParams);
		UnityWrapperUpdateGameParam (_finalParams);
	}
	
	
	public override bool IsNewDataDownloaded ()
	{
		return true;
	}


	public override void updatePromotionCode()
	{

	}

	/// <summary>
	/// Puts the five metrics into a SimpleJSON object under fixed double-underscore keys and
	/// returns its serialised text; the key names are what the native side receives, so renaming
	/// one changes the contract even though the C# still compiles.
	/// </summary>
	private string
	getJsonParameters (int _adZone, int _retention, int _installDays, int _reachLevel, int _iapCount)
	{
		JSONClass json = new JSONClass ();
		// Indexing a key the object does not yet hold and setting AsInt creates the entry, so
		// _adZone = 2 leaves __ADZONE__ holding 2.
		json["__ADZONE__"].AsInt = _adZone;
		json["__RETENTION__"].AsInt = _retention;
		json["__INSTALL_DAYS__"].AsInt = _installDays;
		json["__REACH_LEVEL_X__"].AsInt = _reachLevel;
		json["__IAP_COUNT__"].AsInt= _iapCount;
	
		// ToString serialises the whole object; it is called once, after all five keys are set.
		string _jsonString = json.ToString ();

		return _jsonString;
	}
	

	
	/*
	 * Events from C++ code 
	 */

	/*
	Done for android 
	*/
		public void moreGamesOpenedEvent (StringBuilder id_)
		{
			// Each handler is an instance method, so the delegate added in subscribeEvents keeps a
			// reference to the instance that subscribed, and only writes a log line.
			Debug.Log ("C# Unity : moreGamesOpened Event : " + id_.ToString ());
		}
		
		public void moreGamesClosedEvent (StringBuilder id_)
		{
			Debug.Log ("C# Unity : moreGamesClosed Event");
		}
		
		public void bannerOpenedEvent (StringBuilder id_)
		{
			Debug.Log ("C# Unity : bannerOpened Event : " + id_.ToString ());
		}
		
		public void bannerClosedEvent (StringBuilder id_)
		{
			Debug.Log ("C# Unity : bannerClosed Event");
		}
		
		public void interstitialOpenedEvent (StringBuilder id_)
		{
			Debug.Log ("C# Unity : interstitialOpened Event");
		}
		
		public void interstitialClosedEvent (StringBuilder id_)
		{
			Debug.Log ("C# Unity : interstitialClosed Event");
		}

		public void moreGamesContinuedToURLEvent(StringBuilder url_)
		{
			Debug.Log ("C# Unity : moreGamesContinuedToURL Event : " + url_.ToString ());
		}
		
		public void interstitialContinuedToURLEvent(StringBuilder url_)
		{
			Debug.Log ("C# Unity : interstitialContinuedToURL Event");
		}
		
		public void bannerContinuedToURLEvent(StringBuilder url_)
		{
			Debug.Log ("C# Unity : bannerContinuedToURL Event");
		}
		
		public void noSpaceForNewDataEvent()
		{
			Debug.Log ("C# Unity : noSpaceForNewData Event");
		}
		
		public void inGameLocationEvent()
		{
			Debug.Log ("C# Unity : inGameLocationEvent Event");
		}
		
		public void downloadedCompletionEvent(int id_)
		{
			// Only exactly 1 logs TRUE; 0, -1 or 2 all log FALSE.
			if (id_ == 1) {
				Debug.Log ("C# Unity : downloadedCompletion Event Value : TRUE");
			} else {

				Debug.Log ("C# Unity : downloadedCompletion Event Value : FALSE");
			}
		}

	/// <summary>
	/// Each handler is added and then registered, twelve pairs in all. A second call adds every
	/// handler again, so each event then holds a two-target delegate, the native side is handed
	/// that, and each notification logs twice.
	/// </summary>
	public override void subscribeEvents()
	{

		crosspromo_moreGamesOpened_Event += moreGamesOpenedEvent;
		// The delegate passed to the native side is whatever the event holds right after the
		// handler is added, so each handler must be added before its register call. The
		// registeredCallbacks field keeps those delegates reachable while the native library may still call them.
		crosspromo_registerCallback_moreGamesOpened (crosspromo_moreGamesOpened_Event);
		
		crosspromo_moreGamesClosed_Event += moreGamesClosedEvent;
		crosspromo_registerCallback_moreGamesClosed (crosspromo_moreGamesClosed_Event);
		
		crosspromo_moreGamesContinuedToURL_Event += moreGamesContinuedToURLEvent;
		crosspromo_registerCallback_moreGamesContinuedToURL ( crosspromo_moreGamesContinuedToURL_Event );
		
		crosspromo_noSpaceForNewData_Event += noSpaceForNewDataEvent;
		crosspromo_registerCallback_noSpaceForNewData ( crosspromo_noSpaceForNewData_Event );
		
		crosspromo_inGameLocation_Event += inGameLocationEvent;
		crosspromo_registerCallback_inGameLocation ( crosspromo_inGameLocation_Event );
		
		crosspromo_downloadedCompletion_Event += downloadedCompletionEvent;
		crosspromo_registerCallback_downloadedCompletion ( crosspromo_downloadedCompletion_Event );
		
		crosspromo_bannerOpened_Event += bannerOpenedEvent;
		crosspromo_registerCallback_bannerOpened ( crosspromo_bannerOpened_Event );
		
		crosspromo_bannerContinuedToURL_Event += bannerContinuedToURLEvent;
		crosspromo_registerCallback_bannerContinuedToURL ( crosspromo_bannerContinuedToURL_Event );
		
		crosspromo_bannerClosed_Event += bannerClosedEvent;
		crosspromo_registerCallback_bannerClosed ( crosspromo_bannerClosed_Event );
		
		crosspromo_interstitialOpened_Event += interstitialOpenedEvent;
		crosspromo_registerCallback_interstitialOpened ( crosspromo_interstitialOpened_Event );
		
		crosspromo_interstitialClosed_Event += interstitialClosedEvent;
		crosspromo_registerCallback_interstitialClosed ( crosspromo_interstitialClosed_Event );
		
		crosspromo_interstitialContinuedToURL_Event += interstitialContinuedToURLEvent;
		crosspromo_registerCallback_interstitialContinuedToURL ( crosspromo_interstitialContinuedToURL_Event );

		// The array is built after all twelve registrations, so it holds the same delegate
		// instances that were handed over; each call replaces the array and drops the references
		// taken by the previous call.
		registeredCallbacks = new Delegate[] { crosspromo_moreGamesOpened_Event, crosspromo_moreGamesClosed_Event, crosspromo_moreGamesContinuedToURL_Event, crosspromo_noSpaceForNewData_Event, crosspromo_inGameLocation_Event, crosspromo_downloadedCompletion_Event, crosspromo_bannerOpened_Event, crosspromo_bannerContinuedToURL_Event, crosspromo_bannerClosed_Event, crosspromo_interstitialOpened_Event, crosspromo_interstitialClosed_Event, crosspromo_interstitialContinuedToURL_Event };

	}



	/// <summary>
	/// Removes each handler from its static event and makes no native call. Delegates are
	/// immutable, so the ones already handed over and kept in registeredCallbacks still call the
	/// handlers they were built with.
	/// </summary>
	public override void unsubscribeEvents()
	{


		// Removing a handler that was never added leaves the event unchanged; removing the last
		// one sets the field to null, so a later register call would pass null.
		crosspromo_moreGamesOpened_Event -= moreGamesOpenedEvent;

		crosspromo_moreGamesClosed_Event -= moreGamesClosedEvent;

		crosspromo_moreGamesContinuedToURL_Event -= moreGamesContinuedToURLEvent;

		
		crosspromo_noSpaceForNewData_Event -= noSpaceForNewDataEvent;

		
		crosspromo_inGameLocation_Event -= inGameLocationEvent;

		
		crosspromo_downloadedCompletion_Event -= downloadedCompletionEvent;

		
		crosspromo_bannerOpened_Event -= bannerOpenedEvent;

		
		crosspromo_bannerContinuedToURL_Event -= bannerContinuedToURLEvent;

		
		crosspromo_bannerClosed_Event -= bannerClosedEvent;
		
		crosspromo_interstitialOpened_Event -= interstitialOpenedEvent;

		
		crosspromo_interstitialClosed_Event -= interstitialClosedEvent;

		
		crosspromo_interstitialContinuedToURL_Event -= interstitialContinuedToURLEvent;
	}


}
