/*
 * Sandbox screen whose buttons trigger login, logout, achievement and leaderboard views, random
 * avatar faces and a store purchase. configure hooks each button by child name and hides the buy
 * button. It starts the store with product ids built from the shop definitions and passes it a
 * public key for the selected Android market. Finally it queues a download of every "creatures"
 * bundle. update shows the buy button once the store reports it is initialised. It also logs
 * download progress and dismisses the download group when progress reaches one.
 */
using UnityEngine;

using AssetBundles;

public class ScreenSandboxTest : IScreen
{
	public override string 				NavBar 						{ get { return string.Empty; } }
	public override INavBar.eItem[] 	RightNavBarComponents 		{ get { return null; } }
	public override INavBar.eItem[] 	LeftNavBarComponents 		{ get { return null; } }
	public override System.Action 		BackCallback 				{ get { return null; } }
	public override bool 				IsFullyLoaded 				{ get { return true; } }
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }

	private GameObject mBuyButton = null;
	readonly string fakePlatformUserId = string.Empty;

	public override void configure (string _params = "")
	{
		// Buttons are matched by exact object name. A child with none of these names gets no
		// listener.
		Transform[] lTransforms = gameObject.transform.GetComponentsInChildren<Transform>(); 
		foreach(Transform lTransform in lTransforms)
		{
			if(lTransform.name == "Fake Auth Button")
			{
				lTransform.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(fakeAuth);
			}
			if(lTransform.name == "Login Button")
			{
				lTransform.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(login);
			}
			if(lTransform.name == "Logout Button")
			{
				lTransform.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(logout);
			}
			if(lTransform.name == "Show Achievements Button")
			{
				lTransform.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(achievements);
			}
			if(lTransform.name == "Show Leaderboards Button")
			{
				lTransform.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(leaderboards);
			}
			if(lTransform.name == "Generate Random Faces")
			{
				lTransform.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(generateFaces);
			}
			if(lTransform.name == "Buy cel1")
			{
				// The buy button starts hidden. update turns it on once the store is initialised.
				mBuyButton = lTransform.gameObject;
				mBuyButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(buy);
				mBuyButton.SetActive(false);
			}
		}
		// Each shop definition's "sku" is appended to this prefix to make one product id. The
		// array is sized to the definition count and filled in iteration order.
		const string productPrefix = "com.valdemex.runeguard.dev.";
		var shopContent = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_SHOP);
		string[] productIds = new string[shopContent.Count];
		int nb = 0;
		foreach(DefinitionNode node in shopContent.Values)
		{
			productIds[nb] = new System.Text.StringBuilder(productPrefix).Append(node.Get("sku")).ToString();
			nb++;
		}
		StoreManager.SharedInstance.Initialise(ref productIds);
		CaletySettings caletySettings = (CaletySettings)Resources.Load("CaletySettings");

		// When the settings asset cannot be loaded, no key is sent. Otherwise the key comes from
		// the selected market's array, at the index of the selected build environment.
		if(caletySettings != null)
		{
			if(caletySettings.m_iAndroidMarketSelected == CaletyConstants.MARKET_GOOGLE_PLAY)
			{
				StoreManager.SharedInstance.onReceivedPublicKey(caletySettings.m_strAndroidPublicKeysGoogle[caletySettings.m_iBuildEnvironmentSelected]);
			}
			else if(caletySettings.m_iAndroidMarketSelected == CaletyConstants.MARKET_AMAZON)
			{
				StoreManager.SharedInstance.onReceivedPublicKey(caletySettings.m_strAndroidPublicKeysAmazon[caletySettings.m_iBuildEnvironmentSelected]);
			}
		}
		
		// The group is started before bundles are queued, so update can report overall progress
		// for all of them.
		AssetBundleManagerImpl.Instance.StartDownloadGroup();
		AssetBundleManagerImpl.Instance.DownloadAllBundlesOfType("creatures");

	}

	public override void update ()
	{
		mBuyButton.SetActive(StoreManager.SharedInstance.IsInitialised());
		// Progress is logged only while items remain queued. For example, a progress of 0.5 logs
		// "Overall Download Progress50%", with no space before the number.
		if(AssetBundleManagerImpl.Instance.GetDownloadItemsInQueue() > 0)
		{
			float progress = AssetBundleManagerImpl.Instance.GetOverallDownloadProgress();
			Debug.Log("Overall Download Progress" + progress * 100.0f + "%");

			// The group is dismissed only when progress equals exactly 1.
			if(progress == 1.0f)
			{
				AssetBundleManagerImpl.Instance.DismissDownloadGroup();
			}
		}
	}
	public override void translate ()
	{
	}

	void fakeAuth()
	{
		GameSessionManager.SharedInstance.LogInToServer(fakePlatformUserId);
	}

	void login()
	{
		GameSessionManager.SharedInstance.LogInToGameCenter(false);
	}
	void logout()
	{
		GameSessionManager.SharedInstance.LogOutFromGameCenter();
	}
	void achievements()
	{
		GameCenterManager.SharedInstance.ShowAchievements(false);
	}
	void leaderboards()
	{
		GameCenterManager.SharedInstance.ShowLeaderboards(false);
	}

	void generateFaces()
	{
		// This needs an AvatarFaceRenderer on the same object. The face generation runs as a
		// coroutine owned by this screen.
		StartCoroutine(GetComponent<AvatarFaceRenderer>().GenerateRandomFaces());
	}

	void buy()
	{
		// The product id is written out in full here and is not built from the prefix used in
		// configure.
		StoreManager.SharedInstance.RequestProduct("com.valdemex.runeguard.cel1");
	}
}
