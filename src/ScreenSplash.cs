using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


/// <summary>
/// Splash screen while the game loads.
/// </summary>
public class ScreenSplash : IScreen
{
	//-----------------------------------------------
	// Attributes
	//-----------------------------------------------
	private GameObject mGOSurveyButton;
	private GameObject mGOProgress;
	private GameObject mGOProgressBar;
	private GameObject mGOProgressBarForeground;
	private GameObject mGOGameLoadingProgression;
	private GameObject mGOVersion;

	private eStartState mStartState;
	private int mRevision;

	//-----------------------------------------------
	// Methods
	//-----------------------------------------------
	/// <summary>
	/// Start play.
	/// </summary>
	private void __play()
	{
		TrackingStatesManager.TrackRuneLoading ();
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, __playDone);
	}

	/// <summary>
	/// Play done.
	/// </summary>
	private void __playDone()
	{

	}

	/// <summary>
	/// Opens the Privacy Policy URL
	/// </summary>
	private void __openPP()
	{
		TrackingStatesManager.TrackRunePrivacyPolicy ();
		Application.OpenURL( GlobalConstants.LEGAL_URL );
	}

	/// <summary>
	/// Shows the debug standalone gameplay simulator popup.
	/// </summary>
	public void showGameplaySim()
	{
		#if (UNITY_IOS || UNITY_ANDROID) && !UNITY_EDITOR
		if(Debug.isDebugBuild)
		#endif
		{
			PopupManager.Instance.enqueue("GameplaySim", "GameplaySim", string.Empty, UIManager.eUILayer.E_DEBUG_UI);
		}
	}

	/// <summary>
	/// Configure the screen.
	/// </summary>
	public override void configure(string _params = "")
	{
		Transform[] childs = gameObject.transform.GetComponentsInChildren<Transform>();
		for(int i = 0; i < childs.Length; i++)
		{
			if (childs[i].name == "ButtonPP") 
			{
				childs[i].gameObject.GetComponent<Button>().onClick.AddListener (__openPP);
			}
			else if (childs[i].name == "Version") 
			{
				mGOVersion = childs[i].gameObject;
				CaletySettings caletySettings = (CaletySettings)Resources.Load("CaletySettings");
				if(caletySettings != null)
				{
					childs[i].gameObject.GetComponent<Text>().text = caletySettings.GetClientBuildVersion() + ".0";
				}
			}
			else if (childs[i].name == "ProgressBar") 
			{
				mGOProgressBar = childs[i].gameObject;
			}
			else if (childs[i].name == "ProgressBarForeground") 
			{
				mGOProgressBarForeground = childs[i].gameObject;
			}
			else if (childs[i].name == "Progress") 
			{
				mGOProgress = childs[i].gameObject;
			}
			else if (childs[i].name == "GameLoadingProgression") 
			{
				mGOGameLoadingProgression = childs[i].gameObject;
			}
		}

		if (mGOProgressBar != null && mGOProgressBarForeground != null && mGOProgress != null) {
			var width = mGOProgressBar.GetComponent<RectTransform> ().rect.width;
			var height = mGOProgressBar.GetComponent<RectTransform> ().rect.height;
			var progress = (float)mStartState / (float)eStartState.E_DONE;
			mGOProgressBarForeground.GetComponent<RectTransform> ().sizeDelta = new Vector2 (width * progress, height);
			mGOProgress.GetComponent<Text> ().text = ((int)(progress * 100)).ToString () + "%";
		}

		TrackingStatesManager.TrackRuneLoading (mStartState);
	}

	/// <summary>
	/// Initialize/Load/Synchronize everythign
	/// </summary>
	/// <remarks> I have made this function to make the app more readble, there's a lot of stuff ongoing so i'm spliting every
	/// load/save/synchronize in its proper state, so optimization can be accomplish in the future</remarks>
	private void __incState()
	{
		switch(mStartState)
		{
			case eStartState.E_INITIALIZING:
				ManagerGameFlow.getThis().addActionLogin();

				mStartState = eStartState.E_LOGIN;
				break;
			case eStartState.E_LOGIN:
				ManagerGameFlow.getThis().addActionTransaction();

				mStartState = eStartState.E_TRANSACTION;
				break;
			case eStartState.E_TRANSACTION:
				LoadingFunnelManager.Instance.send(LoadingFunnelManager.eSteps.E_TRANSACTION);
				ManagerGameFlow.getThis().addActionProfileLocation( DeviceUtilsManager.SharedInstance.GetDeviceCountryCode() );
				
				mStartState = eStartState.E_COUNTRY;
				break;
			case eStartState.E_COUNTRY:
				LoadingFunnelManager.Instance.send(LoadingFunnelManager.eSteps.E_COUNTRY);
				GameSessionManager.SharedInstance.LogInToGameCenter(true);
				
				mStartState = eStartState.E_GAME_CENTER;
				break;
			case eStartState.E_GAME_CENTER:
				LoadingFunnelManager.Instance.send(LoadingFunnelManager.eSteps.E_SOCIAL_PLATFORM);
				mStartState = eStartState.E_UNIVERSE;
				break;
			case eStartState.E_UNIVERSE:
				LoadingFunnelManager.Instance.send(LoadingFunnelManager.eSteps.E_UNIVERSE);

				ManagerGameFlow.getThis().addActionUniverse();

				//we start a call here
				InboxManager.Instance.Timer.needCallInbox();

				mStartState = eStartState.E_TRACKING;
				break;
			case eStartState.E_TRACKING:
				LoadingFunnelManager.Instance.send(LoadingFunnelManager.eSteps.E_TRACKING);
				ManagerGameFlow.getThis().addActionValuesTrackingGet();

				//it is here because the last always should be the profile
				if(mGOGameLoadingProgression != null) 
				{
					CanvasGroup groupProgression = mGOGameLoadingProgression.GetComponent<CanvasGroup>();
					groupProgression.alpha = 0.0f;
				}

				mStartState = eStartState.E_OTHERS;
				break;
			case eStartState.E_OTHERS:
				LoadingFunnelManager.Instance.send(LoadingFunnelManager.eSteps.E_FINISH);
				GameNotificationsManager.Instance.translate();
				mStartState = eStartState.E_DONE;
				break;
		case eStartState.E_DONE:
			if(ManagerGameFlow.getThis().CanChangeState && !PersistenceManager.Instance.AcceptedLegal)
				ManagerGameFlow.getThis().changeState( ManagerGameFlow.eGameState.E_LEGAL_TERMS );
			break;
		}

		if(mGOProgressBar != null && mGOProgressBarForeground != null && mGOProgress != null) 
		{
			var width = mGOProgressBar.GetComponent<RectTransform> ().rect.width;
			var height = mGOProgressBar.GetComponent<RectTransform> ().rect.height;
			var progress = (float)mStartState / (float)eStartState.E_DONE;
			mGOProgressBarForeground.GetComponent<RectTransform> ().sizeDelta = new Vector2 (width * progress, height);
			mGOProgress.GetComponent<Text> ().text = ((int)(progress*100)).ToString () + "%";
		}

		TrackingStatesManager.TrackRuneLoading (mStartState);
	}


	/// <summary>
	///  Update
	/// </summary>
	public override void update()
	{
		if(!ScreenManager.Instance.exists("CityBuilding"))
		{
			if(mStartState == eStartState.E_DONE && PersistenceManager.Instance.AcceptedLegal)
			{
				__play();
			}
		}
		else
		{
			GameObject newScreen = ScreenManager.Instance.enqueue("CityBuilding");
			var screenComponent = newScreen.GetComponent<ScreenCityBuilding>();

			if(screenComponent.IsFullyLoaded)
			{
				this.close(); 
			}
		}

		if(ManagerGameFlow.getThis().hasPendingActions()) 
		{
			__incState();
		}

		if(mGOVersion != null && mRevision != ServerManager.SharedInstance.GetRevisionVersion())
		{
			mRevision = ServerManager.SharedInstance.GetRevisionVersion();
			CaletySettings caletySettings = (CaletySettings)Resources.Load("CaletySettings");
			if(caletySettings != null)
			{
				mGOVersion.gameObject.GetComponent<Text>().text = caletySettings.GetClientBuildVersion() + "." + mRevision.ToString();
			}
		}
	}

	/// <summary>
	/// Translate the screen to set texts values.
	/// </summary>
	public override void translate()
	{

	}

	//-----------------------------------------------
	// Delegate & Events
	//-----------------------------------------------
	/// <summary>
	/// Gets the navigation bar identifier for current screen
	/// </summary>
	/// <value>The navigation bar identifier.</value>
	public override string NavBar
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// Gets the right nav bar components.
	/// </summary>
	/// <value>The right nav bar components.</value>
	public override INavBar.eItem[] RightNavBarComponents
	{
		get { return null; }
	}

	/// <summary>
	/// Gets the left nav bar components.
	/// </summary>
	/// <value>The left nav bar components.</value>
	public override INavBar.eItem[] LeftNavBarComponents
	{
		get { return null; }
	}

	/// <summary>
	/// Gets the callback for when back button is pressed
	/// </summary>
	/// <value>The back callback.</value>
	public override System.Action BackCallback
	{
		get { return null; }    
	}

	/// <summary>
	/// Whether the loading sequence has finished.
	/// </summary>
	/// <value><c>true</c> if is fully loaded; otherwise, <c>false</c>.</value>
	public override bool IsFullyLoaded
	{
		get { return mStartState == eStartState.E_DONE; }
	}

	/// <summary>
	/// Gets the back secondary action.
	/// </summary>
	/// <value>The back secondary action.</value>
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get { return ManagerBack.eBackSecondaryAction.E_EXIT_GAME; }    
	}

	public enum eStartState
	{
		E_INITIALIZING,
		E_LOGIN,
		E_TRANSACTION,
		E_COUNTRY,
		E_GAME_CENTER,
		E_UNIVERSE,
		E_TRACKING,
		E_OTHERS,
		E_DONE
	}
}
