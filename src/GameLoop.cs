using UnityEngine;
using UnityEngine.SceneManagement;

/*
|-----------------------------
Main App loop.
|-----------------------------
*/
public class GameLoop : MonoBehaviour
{

	//
	// Singleton.
	//
	static GameLoop mThis = null;

	//
	// Managers.
	//
	GameObject mGOChatManager = null;
	GameObject mGOFriendsManager = null;
	GameObject mGODailyRewardsManager = null;
	GameObject mGOGameFlowManager = null;
	GameObject mGOQuestsManager = null;
	GameObject mGOTradesManager = null;
	GameObject mGOBackManager = null;
	GameObject mGOGOLazyLoader = null;
	GameObject mGOMemoryManager = null;
	GameObject mGOPVPConfigureBattle = null;
	GameObject mGOManagerQualitySettings = null;
	GameObject mGOManagerUnloading = null;

	ServerManager.ServerConfig mServerConfig = null;

	/*
	|--------------------------------------
	| METHODS
	|--------------------------------------
	*/
	public static GameLoop getThis()
	{
		// Is GameLoop initialised ?
		if (mThis == null)
		{
			// Falls back to a scene lookup by name; returns null if no object named "GameLoop"
			// exists or it lacks this component.
			GameObject GOGameLoop = GameObject.Find("GameLoop");
			if (GOGameLoop != null)
			{
				mThis = GOGameLoop.GetComponent<GameLoop>();
			}
		}

		return mThis;
	}

	/*
	============================================================================================================
	GET / SET
	============================================================================================================
	*/
	public ServerManager.ServerConfig ServerConfig
	{
		get { return mServerConfig; }
	}

	/*
	============================================================================================================
	SERVER CONFIGURATION
	============================================================================================================
	*/
	private void __initManagers()
	{
		// May be null when no settings asset is in Resources; the else branch covers that case.
		CaletySettings CurrentCaletySettings = (CaletySettings)Resources.Load("CaletySettings");

		mServerConfig = new ServerManager.ServerConfig();
		if (CurrentCaletySettings != null)
		{
			// The selected build environment index is used for all three server arrays, so each
			// array needs an entry at that index or the lookup throws.
			mServerConfig.m_strServerURL = CurrentCaletySettings.m_strLocalServerURL[CurrentCaletySettings.m_iBuildEnvironmentSelected];
			mServerConfig.m_strServerPort = CurrentCaletySettings.m_strLocalServerPort[CurrentCaletySettings.m_iBuildEnvironmentSelected];
			mServerConfig.m_strServerDomain = CurrentCaletySettings.m_strLocalServerDomain[CurrentCaletySettings.m_iBuildEnvironmentSelected];
			mServerConfig.m_eBuildEnvironment = (CaletyConstants.eBuildEnvironments)CurrentCaletySettings.m_iBuildEnvironmentSelected;
			mServerConfig.m_strClientVersion = CurrentCaletySettings.GetClientBuildVersion();

			// Environments below index 3 never force a restrictive version check; index 3 and up
			// always do.
			if (CurrentCaletySettings.m_iBuildEnvironmentSelected < 3)
			{
				mServerConfig.m_bIsNewVersionRestrictive = false;
			}
			else
			{
				mServerConfig.m_bIsNewVersionRestrictive = true;
			}

			mServerConfig.m_bIsUsingHTTPS = false;	// Always local build.
		}
		else
		{
			// Without settings, the server fields other than the version check, platform build and
			// social platform keep their defaults.
			mServerConfig.m_bIsNewVersionRestrictive = false;
		}

		mServerConfig.m_strClientPlatformBuild = "android";

		// Only the Google Play and Amazon markets set a social platform; any other market leaves
		// it unset.
		if (GameCenterManager.SharedInstance.GetAndroidMarketSelected() == CaletyConstants.MARKET_GOOGLE_PLAY)
		{
			mServerConfig.m_strSocialPlatform = CaletyConstants.SOCIAL_PLATFORM_ANDROID_GOOGLE;
		}
		else if (GameCenterManager.SharedInstance.GetAndroidMarketSelected() == CaletyConstants.MARKET_AMAZON)
		{
			mServerConfig.m_strSocialPlatform = CaletyConstants.SOCIAL_PLATFORM_ANDROID_AMAZON;
		}

		// Set server key

		mServerConfig.m_strServerApplicationSecretKey = "YOUR_SERVER_SECRET_KEY";
		// Runs after every server field above is filled in, since the config is passed by
		// reference at this point.
		ServerManager.SharedInstance.Initialise(ref mServerConfig);

		//
		// Initialise Chat
		//
		mGOChatManager = new GameObject();
		mGOChatManager.AddComponent<ManagerChat>();

		// Persist ChatManager.
		GameObject.DontDestroyOnLoad(mGOChatManager);

		//
		// Initialise Friends
		//
		mGOFriendsManager = new GameObject();
		mGOFriendsManager.AddComponent<ManagerFriends>();

		// Persist FriendsManager.
		GameObject.DontDestroyOnLoad(mGOFriendsManager);

		//
		// Create the DailyRewards Manager.
		//

		// Create the object that contains the DailyRewards Manager.
		mGODailyRewardsManager = new GameObject();

		// Create the component that contains the DailyRewards Manager.
		mGODailyRewardsManager.AddComponent<ManagerDailyRewards>();

		// Persist DailyRewards Manager.
		GameObject.DontDestroyOnLoad(mGODailyRewardsManager);

		//
		// Create the Game Flow Manager.
		//

		// Create the object that contains the Game Flow Manager.
		mGOGameFlowManager = new GameObject();

		// Create the component that contains the Game Flow Manager.
		mGOGameFlowManager.AddComponent<ManagerGameFlow>();

		// Persist Game Flow Manager.
		GameObject.DontDestroyOnLoad(mGOGameFlowManager);

		//
		// Create the Quests Manager.
		//

		// Create the object that contains the Quests Manager.
		mGOQuestsManager = new GameObject();

		// Create the component that contains the Quests Manager.
		mGOQuestsManager.AddComponent<ManagerQuests>();

		// Persist Quests Manager.
		GameObject.DontDestroyOnLoad(mGOQuestsManager);

		//
		// Create the Trades Manager.
		//

		// Create the object that contains the Trades Manager.
		mGOTradesManager = new GameObject();

		// Create the component that contains the Trades Manager.
		mGOTradesManager.AddComponent<ManagerTrades>();

		// Persist Trades Manager.
		GameObject.DontDestroyOnLoad(mGOTradesManager);
		
		//
		// Create the Back Manager.
		//

		// Create the object that contains the Back Manager.
		mGOBackManager = new GameObject();

		// Create the component that contains the Back Manager.
		mGOBackManager.AddComponent<ManagerBack>();

		// Persist Back Manager.
		GameObject.DontDestroyOnLoad(mGOBackManager);

		//
		// Create the GameObject Lazy Loader.
		//

		// Create the object that contains the GameObject Lazy Loader.
		mGOGOLazyLoader = new GameObject();
		
		// Create the component that contains the GameObject Lazy Loader.
		mGOGOLazyLoader.AddComponent<GameObjectLazyLoader>();
		
		// Persist GameObject Lazy Loader.
		GameObject.DontDestroyOnLoad(mGOGOLazyLoader);

		//
		// Create the MemoryManager.
		//
		mGOMemoryManager = new GameObject();
		mGOMemoryManager.AddComponent<ManagerMemory>();

		GameObject.DontDestroyOnLoad(mGOMemoryManager);

		//
		// Create PVP Configrue Battle Manager
		//
		mGOPVPConfigureBattle = new GameObject();
		mGOPVPConfigureBattle.AddComponent<ManagerConfigurePVPBattle>();
		GameObject.DontDestroyOnLoad(mGOPVPConfigureBattle);

		// Create the Quality Settings Manager.
		//
		mGOManagerQualitySettings = new GameObject();
		mGOManagerQualitySettings.AddComponent<ManagerQualitySettings>();
		GameObject.DontDestroyOnLoad(mGOManagerQualitySettings);

		// Create the Unloading Manager.
		mGOManagerUnloading = new GameObject();
		mGOManagerUnloading.AddComponent<ManagerUnloading>();
		GameObject.DontDestroyOnLoad(mGOManagerUnloading);

		GameManager.Initialise();
	}

	/// <summary>
	/// Each accessor returns null until Awake has created the managers.
	/// </summary>
	public GameObject ChatManager
	{
		get {return mGOChatManager;}
	}

	public GameObject FriendsManager
	{
		get {return mGOFriendsManager;}
	}

	public GameObject DailyRewardsManager
	{
		get { return mGODailyRewardsManager; }
	}

	public GameObject GameFlowManager
	{
		get { return mGOGameFlowManager; }
	}

	public GameObject BackManager
	{
		get { return mGOBackManager; }
	}

	void Awake()
	{
		QualitySettingsManager.SharedInstance.ConfigureAntiAlias();
		QualitySettingsManager.SharedInstance.ConfigureFrameRate();
		QualitySettingsManager.SharedInstance.ConfigureQualitySettingsLevel();
		QualitySettingsManager.SharedInstance.ConfigureScreenFXs();
		ContentManager.InitDefinitions();
		TimeUtils.Instance.setInitialMilliseconds();
		
		// Setting the game timescale for all platforms.
		Time.timeScale = 1.0f;
		// Keeps the fixed step tied to the time scale; at scale 1.0 the physics step is 0.02
		// seconds, 50 steps a second.
		Time.fixedDeltaTime = 0.02f * Time.timeScale;

		//
		// This object won't be destroyed when a new level is loaded.
		//
		GameObject.DontDestroyOnLoad(this);
		// These lookups run before any scene change, so the named objects must exist in the first
		// scene for them to persist.
		GameObject.DontDestroyOnLoad(GameObject.Find("FingerGestures"));
		GameObject.DontDestroyOnLoad(GameObject.Find("EventSystem"));
		GameObject.DontDestroyOnLoad(GameObject.Find("Scene Cameras"));
		GameObject.DontDestroyOnLoad(GameObject.Find("ResourceLoader"));


		//
		// Initialize Platform Manager
		//
		DeviceUtilsManager PlatformManager = DeviceUtilsManager.SharedInstance;
		NativeEventsManager NativeManager = NativeEventsManager.SharedInstance;

		//
		// Hide the popups canvas
		//
		GameObject objVipPopup = GameObject.Find("Canvas (Popups)");
		// The popups canvas is optional; when it is absent nothing is hidden.
		if (objVipPopup != null)
		{
			objVipPopup.SetActive(false);
		}

		//
		// Managers
		//
		__initManagers();

		gameObject.AddComponent<FPS>();
		// Only single touch input is accepted from here on.
		Input.multiTouchEnabled = false;
	}

	// Use this for initialization
	void Start()
	{
		ResourcesManager resMan = ResourcesManager.SharedInstance;
		// Set in Start, after Awake on every object has run, so the asset bundle manager is
		// attached once initialisation has finished.
		resMan.SetAssetBundleManager(AssetBundles.AssetBundleManagerImpl.Instance);
	}

	/*
    ============================================================================================================
    PERSISTENCE
    ============================================================================================================
    */
	public void makeObjectPersistent(GameObject _go)
	{
		// Null input is ignored instead of being passed on.
		if (_go != null)
		{
			GameObject.DontDestroyOnLoad(_go);
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Popups, tooltips, notifications and missions update every frame; the tutorial only
		// updates when enabled in configuration.
		PopupManager.Instance.update();
		TooltipManager.Instance.update();
		GameNotificationsManager.Instance.update();

		// MISSIONS UPDATE
		MissionsManager.Instance.update();

		// Update the game tutorial
		if (GlobalConfiguration.TUTORIAL_ENABLED)
		{
			TutorialManager.Instance.Update();
		}
	}
}
