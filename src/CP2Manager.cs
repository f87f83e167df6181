/*
 * Drives a cross-promotion plugin from a Unity scene. A debug UI edits targeting values stored in
 * PlayerPrefs, and static entry points pass those values to a platform client that the Instance
 * property creates lazily; on Android, creating it also spawns a second, persistent CP2Manager.
 * Native code reports back in two ways: through two registered function pointers that raise static
 * events, and through named string callbacks that mostly just log. Calls must go in order: Awake
 * registers callbacks, Start on the scene object grabs the Android activity and calls
 * InitCrossPromo, and only the initialized callback sets IsCP2Initialized, which the show, fetch
 * and update calls check first.
 */
using System;
using System.Runtime.InteropServices;
using AOT;
using UnityEngine;
using UnityEngine.UI;

public class CP2Manager : MonoBehaviour {

    /// <summary>
    /// Names the preference the open input panel edits. The onButton handlers that open the panel
    /// set it and validateInput reads it; a value that matches no branch there writes nothing.
    /// </summary>
    private string shouldChange = string.Empty;
	/// <summary>
	/// Fallback game code that getGameCode returns when none is stored, and that onButtonReset
	/// writes back.
	/// </summary>
	private static string GameCode = "-2"; // Crosspromo test Game Code
	/// <summary>
	/// Passed to the client at InitCrossPromo as its update interval in seconds.
	/// </summary>
	private static int UpdateIntervalInSec = 120; // 120 sec = 2 minutes
	private static string TAGLOG = "[Unity][CP2] ";
	/// <summary>
	/// CP2Log and CP2LogS use this tag instead of TAGLOG when isCallBack is true.
	/// </summary>
	private static string TAGLogCB = "[Unity][CP2][CallBack] ";

	// PRED KEYS
	private const string prefKeyGameCode = "gameCode";
	private const string prefKeyAdZone = "adZone";
	private const string prefKeyInstallDays = "installDays";
	private const string prefKeyLevel = "level";
	private const string prefKeyIAPCount = "iapCount";
	private const string prefKeyRetention = "retention";
	private const string prefKeyLanguage = "language";
	private const string prefKeyCountry = "country";

    public InputField inputField;
	public Text textLabel;
	public Button btnchangeValue;
	public Button btncancelValue;
	/// <summary>
	/// Set true only by CrossPromoInitialized, which is reached from the native initialized
	/// callback. The show, banner, fetch and update calls return early while it is false, and
	/// InitCrossPromo returns early once it is true.
	/// </summary>
	public static bool IsCP2Initialized = false;
	// The Unity Manager
	private static CP2Manager m_mgrInstance;

	// The platform specific client object
	private static CP2Interface m_clientInstance;

	public static IntPtr vm;
	/// <summary>
	/// Global JNI reference to the current Android activity, created in Start and handed to the
	/// client at InitCrossPromo.
	/// </summary>
	public static IntPtr androidActivity;
	
	/// <summary>
	/// Static so the static native forwarders can reach instance handlers; each CP2Manager's Awake
	/// adds its own handler.
	/// </summary>
	public static event crosspromo_CrossPromoInitialized crosspromo_CrossPromoInitialized_Event;

	public static event crosspromo_connectivityIssue crosspromo_connectivityIssue_Event;

	/// <summary>
	/// Lazily builds the client. A CrossPromo2Android is created only on Android, so elsewhere the
	/// client stays null and callers' null checks skip the native call.
	/// </summary>
	private static CP2Interface Instance {
		get {
			if (m_clientInstance == null)
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					m_clientInstance = new CrossPromo2Android();
				}
				// The first time the client exists, a persistent GameObject with its own
				// CP2Manager is made. Unity runs that component's Awake inside AddComponent,
				// before m_mgrInstance is assigned, and by then the getter already returns the
				// client.
				if (m_clientInstance != null && m_mgrInstance == null)
				{
					// Create the object that will handle returning calls from managed plugin code
					GameObject obj = new GameObject("CrossPromo2GameObject");
					m_mgrInstance  = obj.AddComponent<CP2Manager>();
					
					// Do not destroy this object as we must persist between scenes to access any singleton features
					DontDestroyOnLoad(obj);
				}
			}
			return m_clientInstance;
		}
		set {
			m_clientInstance = value;
		}
	}
	
	/// <summary>
	/// Registering in Awake wires the callbacks before Start calls InitCrossPromo. With both a
	/// scene manager and a persistent manager present, each adds its own handlers to the static
	/// events.
	/// </summary>
	private void Awake()
	{
		subscribeEvents();
	}

	public void onButtonDownload()
	{
		FetchDataManually();
	}

	public void onButtonInterstitial()
	{
		if (!IsCP2Initialized) {
			// A NullReferenceException thrown while logging is caught and reported through
			// Debug.Log rather than escaping the button handler.
			try{CP2Log ("onButtonInterstitial - Cross Promo hasn't been initialized! Call InitCrossPromo first!");}catch(NullReferenceException){
				Debug.Log("NullReferenceException catched on interstitial");
			}
			return;
		}
		
		if (Instance != null){
            CP2Log("<color=red>onButtonInterstitial</color> Should go and Show Interstitial native");
			Instance.ShowInterstitial(true);
		}
	}
	
	public void onButtonMoreGames()
	{
		if (!IsCP2Initialized) {
			try{CP2Log ("onButtonMoreGames - Cross Promo hasn't been initialized! Call InitCrossPromo first!");}catch(NullReferenceException){
				Debug.Log("[Unity][CP2] NullReferenceException catched on onButtonMoreGames");
			}
			return;
		}
		
		if (Instance != null) {
            CP2Log("<color=red>onButtonMoreGames</color> Should go and Show More Games native");
			Instance.ShowMoreGames(true);
		}
	}
	
	public void onButtonShowBanner()
	{
		if (!IsCP2Initialized) {
			CP2Log ("onButtonShowBanner - Cross Promo hasn't been initialized! Call InitCrossPromo first!");
			return;
		}
		
		if (Instance != null) {
            CP2Log("<color=red>onButtonShowBanner</color> Should go and Show Banner native");
			Instance.ShowBanner(true);
		}
	}
	
	public void onButtonHideBanner()
	{
		if (!IsCP2Initialized) {
			CP2Log ("onButtonHideBanner - Cross Promo hasn't been initialized! Call InitCrossPromo first!");
			return;
		}
		
		if (Instance != null) {
            CP2Log("<color=red>onButtonHideBanner</color> Should go and Show Banner native");
			// Same ShowBanner call as onButtonShowBanner, but with false.
			Instance.ShowBanner(false);
		}
	}

    /// <summary>
    /// Each of these edit handlers follows the same steps: prefill the input from the stored value,
    /// set the prompt, record in shouldChange which key the Change button will write, then show the
    /// panel. Numeric keys show 0 when unset.
    /// </summary>
    public void onButtonEnterGameCode()
    {
		CP2Log ("<color=red>Button Game Code Clicked</color>");
        inputField.text = PlayerPrefs.GetString(prefKeyGameCode);
		textLabel.text = "Enter New Game Code Value";
		shouldChange = "gamecode";
        ShowInput(true);
    }

    public void onButtonAdZone()
    {
		CP2Log ("<color=red>Button AdZone Clicked</color>");
		int currentAZ = PlayerPrefs.GetInt (prefKeyAdZone, 0);
        inputField.text = currentAZ.ToString ();
        textLabel.text = "Enter New AdZone Value";
		shouldChange = "adzone";
        ShowInput(true);
    }

    public void onButtonLanguage()
    {
		CP2Log ("<color=red>Button Language Clicked</color>");
		inputField.text = PlayerPrefs.GetString (prefKeyLanguage);
		textLabel.text = "Enter New Language Value";
		shouldChange = "language";
        ShowInput(true);
    }

    public void onButtonCountry()
    {
		CP2Log ("<color=red>Button Country Clicked</color>");
		inputField.text = PlayerPrefs.GetString (prefKeyCountry);
		textLabel.text = "Enter New Country Value";
		shouldChange = "country";
        ShowInput(true);
    }

    public void onButtonInstallDays()
    {
		CP2Log("<color=red>Button Install Days Clicked</color>");
		int currentValue = PlayerPrefs.GetInt (prefKeyInstallDays, 0);
		inputField.text = currentValue.ToString ();
		textLabel.text = "Enter New Install Dayes Value";
		shouldChange = "installdays";
        ShowInput(true);
    }

    public void onButtonLevel()
    {
		CP2Log("<color=red>Button LEVEL Clicked</color>");
		int currentValue = PlayerPrefs.GetInt (prefKeyLevel, 0);
		inputField.text = currentValue.ToString ();
		textLabel.text = "Enter New Level Value";
		shouldChange = "level";
        ShowInput(true);
    }

    public void onButtonIAPCount()
    {
		CP2Log("<color=red>Button IAP Count Clicked</color>");
		int currentValue = PlayerPrefs.GetInt (prefKeyIAPCount, 0);
		inputField.text = currentValue.ToString ();
		textLabel.text = "Enter New IAP Count Value";
		shouldChange = "iapcount";
        ShowInput(true);
    }

    public void onButtonRetention()
    {
		CP2Log("<color=red>Button Retention Clicked</color>");
		int currentValue = PlayerPrefs.GetInt (prefKeyRetention, 0);
		inputField.text = currentValue.ToString ();
		textLabel.text = "Enter New Retention Value";
		shouldChange = "retention";
        ShowInput(true);
    }

    /// <summary>
    /// Hiding before validating means the panel closes even when the text is coerced to 0.
    /// </summary>
    public void onButtonChange()
    {
		CP2Log ("<color=red>Change Button Clicked</color> App should go and process the new value");
		ShowInput (false);
		validateInput ();
    }

    public void onButtonCancel()
    {
		CP2Log ("<color=red>Cancel Button Clicked</color>Input fields should Hide");
        ShowInput(false);
    }

    /// <summary>
    /// Restores defaults: the game code goes to GameCode, the five numeric keys go to 0, and
    /// language and country are removed. It then saves and pushes the numeric values through
    /// UpdateGameParams, which only logs before initialization.
    /// </summary>
    public void onButtonReset() {
		CP2Log ("<color=red>RESET Button Clicked</color> The default Prefs should be reseted");
		CP2Log ("<color=red>Game Code</color> From <color=blue>"+PlayerPrefs.GetString(prefKeyGameCode)+"</color> to <color=green>"+GameCode+"</color>");
		CP2Log ("<color=red>Ad Zone</color> From <color=blue>"+PlayerPrefs.GetInt(prefKeyAdZone)+"</color> to <color=green>1</color>");
		CP2Log ("<color=red>Install Days</color> From <color=blue>"+PlayerPrefs.GetInt(prefKeyInstallDays)+"</color> to <color=green>0</color>");
		CP2Log ("<color=red>Level</color> From <color=blue>"+PlayerPrefs.GetInt(prefKeyLevel)+"</color> to <color=green>0</color>");
		CP2Log ("<color=red>IAP Count</color> From <color=blue>"+PlayerPrefs.GetInt(prefKeyIAPCount)+"</color> to <color=green>0</color>");
		CP2Log ("<color=red>Language</color> From <color=blue>"+PlayerPrefs.GetString(prefKeyLanguage)+"</color> to <color=green>null</color>");
		CP2Log ("<color=red>Country</color> From <color=blue>"+PlayerPrefs.GetString(prefKeyCountry)+"</color> to <color=green>null</color>");

		PlayerPrefs.SetString (prefKeyGameCode, GameCode);
		PlayerPrefs.SetInt (prefKeyAdZone, 0);
		PlayerPrefs.SetInt (prefKeyInstallDays, 0);
		PlayerPrefs.SetInt (prefKeyLevel, 0);
		PlayerPrefs.SetInt (prefKeyIAPCount, 0);
		PlayerPrefs.SetInt (prefKeyRetention, 0);
		PlayerPrefs.DeleteKey (prefKeyCountry);
		PlayerPrefs.DeleteKey (prefKeyLanguage);
		PlayerPrefs.Save ();
		UpdateGameParams ();
    }

    public void onButtonQuit() {
		CP2Log ("<color=red>QUIT Button Clicked</color> App should EXIT");
		// The static events outlive this object, so its handlers are removed before quitting.
		UnsubscribeEvents ();
        Application.Quit();
    }

	/// <summary>
	/// Parses once for every key. int.TryParse leaves 0 on failure, so "abc" gives 0, "-5" stays -5
	/// until the check below turns it into 0, and "7" is stored as 7.
	/// </summary>
	private void validateInput() {
		int convertedValue = 0;
		int.TryParse (inputField.text, out convertedValue);
		CP2Log ("<color=red>validateInput</color> for <color=green>"+shouldChange+"</color> with value <color=green>"+inputField.text+"</color> and Parsed Value = <color=green>"+convertedValue+"</color>");
		if (shouldChange == "gamecode"){
			// Game code, language and country keep the raw text, with no parsing or trimming.
			PlayerPrefs.SetString(prefKeyGameCode, inputField.text);
		}
		else if (shouldChange == "adzone" ){
			// Any value below 1 is stored as 0: an entry of 0, a negative number or unparsable
			// text all end up as 0.
			if (convertedValue < 1){
				CP2Log ("<color=red>validateInput</color> for <color=green>"+shouldChange+"</color> -> Invalid Value -> force to 0");
				convertedValue = 0;
			}
			PlayerPrefs.SetInt(prefKeyAdZone, convertedValue);
		}
		else if (shouldChange == "language") {
			PlayerPrefs.SetString(prefKeyLanguage, inputField.text);
			// Only the five numeric values reach the client through UpdateGameParams, so language
			// and country changes are not sent with it.
			CP2Log("Language changed. <color=red>You need to relaunch the app for the change to be effective</color>");
		}
		else if (shouldChange == "country") {
			PlayerPrefs.SetString(prefKeyCountry, inputField.text);
			CP2Log("Country changed. <color=red>You need to relaunch the app for the change to be effective</color>");
		}
		else if (shouldChange == "installdays") {
			if (convertedValue < 1){
				CP2Log ("<color=red>validateInput</color> for <color=green>"+shouldChange+"</color> -> Invalid Value -> force to 0");
				convertedValue = 0;
			}
			PlayerPrefs.SetInt(prefKeyInstallDays, convertedValue);
		}
		else if (shouldChange == "level") {
			if (convertedValue < 1){
				CP2Log ("<color=red>validateInput</color> for <color=green>"+shouldChange+"</color> -> Invalid Value -> force to 0");
				convertedValue = 0;
			}
			PlayerPrefs.SetInt(prefKeyLevel, convertedValue);
		}
		else if (shouldChange == "iapcount") {
			if (convertedValue < 1){
				CP2Log ("<color=red>validateInput</color> for <color=green>"+shouldChange+"</color> -> Invalid Value -> force to 0");
				convertedValue = 0;
			}
			PlayerPrefs.SetInt(prefKeyIAPCount, convertedValue);
		}
		else if (shouldChange == "retention") {
			if (convertedValue < 1){
				CP2Log ("<color=red>validateInput</color> for <color=green>"+shouldChange+"</color> -> Invalid Value -> force to 0");
				convertedValue = 0;
			}
			PlayerPrefs.SetInt(prefKeyRetention, convertedValue);
		}
		// Save and push run after every branch, including a shouldChange that matched none; in
		// that case nothing new was written.
		PlayerPrefs.Save ();
		UpdateGameParams ();
	}

	private string getGameCode(){
		string gameCode = PlayerPrefs.GetString (prefKeyGameCode);
		// PlayerPrefs.GetString returns an empty string for a missing key, so an unset or cleared
		// code falls back to GameCode. This is the value InitCrossPromo sends.
		return (gameCode.Length < 1) ? GameCode : gameCode;
	}

	private int getInstallDays(){
		// The numeric getters return 0 for unset keys, the same value onButtonReset writes.
		return PlayerPrefs.GetInt (prefKeyInstallDays, 0);
	}

	private int getAdZone(){
		return PlayerPrefs.GetInt (prefKeyAdZone, 0);
	}

	private string getLanguage(){
		return PlayerPrefs.GetString (prefKeyLanguage);
	}

	private string getCountry(){
		return PlayerPrefs.GetString (prefKeyCountry);
	}
	
	private int getIAPCount(){
		return PlayerPrefs.GetInt (prefKeyIAPCount, 0);
	}
	
	private int getLevel(){
		return PlayerPrefs.GetInt (prefKeyLevel, 0);
	}

	private int getRetention(){
		return PlayerPrefs.GetInt (prefKeyRetention, 0);
	}	
	/// <summary>
	/// Passing true activates the input field, label and both buttons; false deactivates them.
	/// </summary>
	private void ShowInput(bool _hide){
		CP2Log ("<color=red>HideInput</color> called with <color=green>"+_hide+"</color>");
		this.inputField.gameObject.SetActive (_hide);
		this.textLabel.gameObject.SetActive (_hide);
		this.btnchangeValue.gameObject.SetActive (_hide);
		this.btncancelValue.gameObject.SetActive (_hide);
	}
	
	public void CP2Log(string message, bool isCallBack = false){
		// The instance logger pads the message with newlines; CP2LogS below is the static variant
		// without padding, used from static methods.
		Debug.Log(Environment.NewLine + ((isCallBack) ? TAGLogCB : TAGLOG) + message + Environment.NewLine);
	}

	public static void CP2LogS(string message, bool isCallBack = false){
		Debug.Log(((isCallBack) ? TAGLogCB : TAGLOG) + message);
	}

	public static void InitCrossPromo()
	{
		if (IsCP2Initialized){
			CP2LogS("Cross Promo has already been initialized.");return;
		}

		// The Instance check runs the lazy getter first, which creates m_mgrInstance, so the
		// getter calls on it in the argument list have a target.
		if (Instance != null)
		{
			CP2LogS("InitCrossPromo");
            // Argument order matches UpdateGameParams, except for the leading activity and game
            // code and the trailing interval.
            Instance.InitCrossPromo(androidActivity, m_mgrInstance.getGameCode(), m_mgrInstance.getInstallDays(), m_mgrInstance.getRetention(), m_mgrInstance.getLevel(), m_mgrInstance.getAdZone(), m_mgrInstance.getIAPCount(), UpdateIntervalInSec);
		}
	}
	
	public static void FetchDataManually()
	{
		if (!IsCP2Initialized){
			CP2LogS("Cross Promo hasn't been initialized! Call InitCrossPromo first!");return;
		}
		
		if (Instance != null){
			Instance.FetchDataManually();
		}
	}
	
	public static void UpdatePromotionCode()
	{
		if (!IsCP2Initialized){
			CP2LogS("Cross Promo hasn't been initialized! Call InitCrossPromo first!");return;
		}

        if (Instance != null)
		{
            CP2LogS("<color=red>UpdatePromotionCode</color> Should go and update game params native");
            Instance.updatePromotionCode ();
		}
	}

    public static void UpdateGameParams()
    {
		// Before initialization this only logs, so values edited then reach the client only when
		// InitCrossPromo reads them from PlayerPrefs.
		if (!IsCP2Initialized){
			CP2LogS("Cross Promo hasn't been initialized! Call InitCrossPromo first!");return;
		}

        if (Instance != null)
        {
            CP2LogS("<color=red>UpdateGameParams</color> Should go and update game params native");
            Instance.UpdateGameParams(m_mgrInstance.getInstallDays(),m_mgrInstance.getRetention(),m_mgrInstance.getLevel(),m_mgrInstance.getAdZone(),m_mgrInstance.getIAPCount());
        }
    }

	/// <summary>
	/// Unity sends this to every active CP2Manager, so when the scene and persistent objects are
	/// both present the client's pause or resume is triggered once per object.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		bool pause = pauseStatus;
		if (pause == true) {
			Debug.Log("C# Unity Pause");			
			CrossPromoOnPause("");
		} else {
			Debug.Log("C# Unity Resume");				
			CrossPromoOnResume("");
		}
	}

	void Start()
	{
		// The persistent manager has no UI; the scene manager starts the plugin.
		if (this == m_mgrInstance) return;
		try{CP2Log ("<color=red>Call Start() </color>");}catch(NullReferenceException){Debug.Log("Null Point exception on Start()");}
		// The activity is read from UnityPlayer.currentActivity and wrapped in a JNI global
		// reference, so it stays valid after the local reference frame ends.
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		vm = IntPtr.Zero;
		androidActivity = AndroidJNI.NewGlobalRef(jo.GetRawObject());
		// The edit panel starts hidden, before the plugin is initialized.
		ShowInput (false);
		CP2Log ("In function Start () called: InitCrossPromo();");
		InitCrossPromo ();
	}

	void Update()
	{	
	}

    /// <summary>
    /// Handler for the static initialized event; it routes into CrossPromoInitialized, which sets
    /// IsCP2Initialized.
    /// </summary>
    public void CrossPromoInitializedEvent()
    {
        CrossPromoInitialized(string.Empty);
		CP2Log ("[Unity][Cp2][CB] CrossPromoInitialized callback from c# was called.",true);
    }

    /// <summary>
    /// Handler for the connectivity event; it only logs through connectivityIssueCP.
    /// </summary>
    public void connectivityIssue()
    {
        connectivityIssueCP(string.Empty);
		CP2Log ("[Unity][Cp2][CB] connectivityIssue callback from c# was called.",true);
    }
	
	public void CrossPromoInitialized(string args)
	{
        try
        {
            CP2Log("[Unity][Cp2][CB] CrossPromo was initialized.",true);
        }
        catch (NullReferenceException)
        {
            Debug.Log("[Unity][Cp2][CB] NullReferenceException catched on CrossPromoInitialized() -> CrossPromo was initialized.");
        }
		
		// The flag is static, so initialization through either manager object enables the guarded
		// calls on both.
		IsCP2Initialized = true;
	}
	
	public void CrossPromoOnPause(string args)	
	{
		CP2Log("CrossPromoOnPause");
		if (Instance != null)
		{
			Instance.TriggerOnPause();
		}
	}
	
	public void CrossPromoOnResume(string args)	
	{
		CP2Log("CrossPromoOnResume");
		if (Instance != null)
		{
			Instance.TriggerOnResume();
		}
	}
	
    /// <summary>
    /// The string callbacks from here down only log their argument with the callback tag.
    /// </summary>
    public void moreGamesOpenedCP(string args)
	{
		CP2Log("moreGamesOpenedCP: " + args,true);
	}
	
	public void interstitialOpenedCP(string args)
	{
		CP2Log("interstitialOpenedCP: " + args,true);
	}
	
	public void bannerOpenedCP(string args)
	{
		CP2Log("bannerOpenedCP: " + args,true);
	}
	
    public void moreGamesContinuedtoUrlCP(string args)
    {
        CP2Log("moreGamesContinuedtoUrlCP: " + args,true);
    }

    public void interstitialContinuedtoUrlCP(string args)
    {
        CP2Log("interstitialContinuedtoUrlCP: " + args,true);
    }
	
	public void bannerContinuedtoUrlCP(string args)
	{
		CP2Log("bannerContinuedtoUrlCP: " + args,true);
	}
	
	public void moreGamesClosedCP(string args)
	{
		CP2Log("moreGamesClosedCP: " + args,true);
	}
	
	public void interstitialClosedCP(string args)
	{
		CP2Log("interstitialClosedCP: " + args,true);
	}
	
	public void bannerClosedCP(string args)
	{
		CP2Log("bannerClosedCP: " + args,true);
	}
	
	public void inGameLocationTiggeredCP(string args)
	{
		CP2Log("inGameLocationTiggeredCP: " + args,true);
	}

	public void downloadedCompletionResultCP(string args)
	{
        try
        {
            CP2Log("downloadedCompletionResultCP: " + args,true);
        }
        catch (NullReferenceException)
        {
            Debug.Log("downloadedCompletionResultCP args = " + args);
        }
	}
    /// <summary>
    /// Maps an error code to a title and text that are only logged. For example, "2" gives
    /// Interstitial Error and Interstitial NOT Available, and anything other than "1" to "3" gives
    /// the Error and Unknown Error pair.
    /// </summary>
    public void triggerErrorCP(string args)
    {
        string errorTitle = string.Empty;
        string errorString = string.Empty;

        switch (args)
        {
            case "1":
                errorTitle = "Moregames Error";
                errorString = "Moregames NOT Available";
                break;
            case "2":
                errorTitle = "Interstitial Error";
                errorString = "Interstitial NOT Available";
                break;
            case "3":
                errorTitle = "Banner Error";
                errorString = "Banner NOT AVAILABLE";
                break;
            default:
                errorTitle = "Error";
                errorString = "Unknown Error";
                break;
        }

        CP2Log("triggerErrorCP: " + args,true);
        CP2Log("triggerErrorCP result nexts: errorTitle = " + errorTitle + " & errorString = " + errorString,true);
    }
    public void trackCrossPromoActionCP(string args)
    {
        CP2Log("trackCrossPromoActionCP: " + args,true);
    }
    /// <summary>
    /// Three-argument overload; it logs each value with a label.
    /// </summary>
    public void trackCrossPromoActionCP(string url_, string element_, string campaignID_)
    {
        CP2Log("trackCrossPromoActionCP: url =  " + url_ + " element =  " + element_ + " campaignID = " + campaignID_,true);        
    }

    public void noSpaceForNewDataCP(string args)
    {
        CP2Log("noSpaceForNewDataCP: " + args,true);
    }
    public void connectivityIssueCP(string args)
    {
        CP2Log("connectivityIssueCP: " + args ,true);
    }
	#region Native callbacks

    /// <summary>
    /// Both imports take a cdecl function pointer built from the delegate types below.
    /// </summary>
    [DllImport("crossPromoUnity")]
    private static extern void crosspromo_registerCallback_CrossPromoInitialized([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_CrossPromoInitialized callBackFunction);

	[DllImport("crossPromoUnity")]
	private static extern void crosspromo_registerCallback_connectivityIssue([MarshalAs(UnmanagedType.FunctionPtr)]crosspromo_connectivityIssue callBackFunction);

    [UnmanagedFunctionPointer (CallingConvention.Cdecl)]
    public delegate void crosspromo_CrossPromoInitialized();

	[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
	public delegate void crosspromo_connectivityIssue();

	private static readonly crosspromo_CrossPromoInitialized nativeCrossPromoInitialized = onNativeCrossPromoInitialized;
	private static readonly crosspromo_connectivityIssue nativeConnectivityIssue = onNativeConnectivityIssue;

	/// <summary>
	/// AOT runtimes can only call back into static methods marked MonoPInvokeCallback, so native
	/// code invokes these static forwarders, which then raise the static events.
	/// </summary>
	[MonoPInvokeCallback(typeof(crosspromo_CrossPromoInitialized))]
	private static void onNativeCrossPromoInitialized(){
		// The null check skips raising the event when no handler is attached, since invoking a
		// null event throws.
		if (crosspromo_CrossPromoInitialized_Event != null) crosspromo_CrossPromoInitialized_Event();
	}

	[MonoPInvokeCallback(typeof(crosspromo_connectivityIssue))]
	private static void onNativeConnectivityIssue(){
		if (crosspromo_connectivityIssue_Event != null) crosspromo_connectivityIssue_Event();
	}

	/// <summary>
	/// Stores the handlers in static events and passes static forwarding callbacks to native code.
	/// The static fields keep them reachable, so they are not collected while native code holds the pointers.
	/// </summary>
	private void subscribeEvents(){
		// Adding the instance handler before registering means a callback raised right after
		// registration already has a listener.
		crosspromo_CrossPromoInitialized_Event += CrossPromoInitializedEvent;
		crosspromo_registerCallback_CrossPromoInitialized(nativeCrossPromoInitialized);

		crosspromo_connectivityIssue_Event += connectivityIssue;		
		crosspromo_registerCallback_connectivityIssue(nativeConnectivityIssue);
		Instance.subscribeEvents();
	}

	/// <summary>
	/// Removes only this object's handlers and asks the client to unsubscribe. The native function
	/// pointers stay registered, so any later callback still reaches the forwarders, which find
	/// fewer or no listeners.
	/// </summary>
	private void UnsubscribeEvents(){
		crosspromo_CrossPromoInitialized_Event -= CrossPromoInitializedEvent;
		crosspromo_connectivityIssue_Event -= connectivityIssue;
		Instance.unsubscribeEvents();
	}
	#endregion
}
