/*
 * Drives the city hub screen. configure runs once: it creates the 3D canvas and wires buttons, the
 * chat strip, the XP bar and notification badges by scanning the prefab's children for exact
 * names. update waits until that canvas is initialized, attaches a building component under each
 * named anchor, and registers those buildings for clicks. It also sets up the ParallaxController
 * on the "Area" object, which handles scrolling, building navigation and 2D overlays. Each frame,
 * update also advances the chat tweens, closes navigation on taps away from buildings, and may
 * open the survey popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScreenCityBuilding : IScreen
{
	public static readonly float SCREEN_CITY_BUILDING_CANVAS = 25f;

	private Canvas3DCityBuilding mCanvas3D = null;

	private GameObject mGOTeamManagementButton = null;
	private GameObject mGOLotteryBtn = null;
	private GameObject mGOMissionsBtn = null;
	private GameObject mGOButtonInbox = null;
	private GameObject mGOAvatar = null;
	private GameObject mGOBottomPanel = null;
	private GameObject mGOChatText = null;
	/// <summary>
	/// E_NO_VISIBLE marks a new chat message as waiting to be shown; __emulateChat acts on it by
	/// calling __setChatLastMessage once the current tweens have finished.
	/// </summary>
	private eChatState mChatState = eChatState.E_VISIBLE;
	private enum eChatState
	{
		E_VISIBLE = 0,
		E_NO_VISIBLE,
	};
	private GameObject mGOChatPanel = null;
	private GameObject mGOChatBox = null;
	private GameObject mGOChatBackground = null;
	private GameObject mGOChatButton = null;
	private GameObject mGOChat = null;
	/// <summary>
	/// Created lazily in __addMessage, so the chat strip stays idle until the first new message
	/// arrives after configure.
	/// </summary>
	private VisualFXManager mChatFXs = null;
	private VisualFXManager mChatPanelFXs = null;
	private readonly float CHAT_TEXT_FX_TIME = 0.1f;
    private GameObject mGOArea = null;
    /// <summary>
    /// Null until configure runs and empty until update finds the anchors under an initialized 3D
    /// canvas, which is exactly what AreBuildingsLoaded tests.
    /// </summary>
    private List<IScreenCityBuilding> mBuildings;
	public override string NavBar
	{
		get { return "ScreenNavigationBarCityBuilding"; }
	}

	public override INavBar.eItem[] RightNavBarComponents
	{
        get { return new INavBar.eItem[]
            {
                    INavBar.eItem.E_CURRENCY_HARD,
                    INavBar.eItem.E_CURRENCY_SOFT,
                    INavBar.eItem.E_CURRENCY_ENERGY
            }; }
	}

	public override INavBar.eItem[] LeftNavBarComponents
	{
		get { return null; }
	}

	public override System.Action BackCallback
	{
		get { return null; }
	}

	public override bool IsFullyLoaded
	{
		// True once configure has created the canvas and it reports Loaded; buildings may still be
		// unregistered at that point.
		get { return mCanvas3D != null && mCanvas3D.Loaded; }
	}

	public bool AreBuildingsLoaded
	{
		get { return mBuildings != null && mBuildings.Count > 0; }
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get { return ManagerBack.eBackSecondaryAction.E_EXIT_GAME; }
	}

	public bool ScrollEnabled
	{
		set {
			// Adds the ParallaxController on demand so the value is kept even when set before
			// update configures the controller; does nothing if configure found no "Area" child.
			if(mGOArea != null)
			{
				if(mGOArea.GetComponent <ParallaxController>() == null)
				{
					mGOArea.AddComponent<ParallaxController>(); 
				}
				
				mGOArea.GetComponent<ParallaxController>().ScrollEnabled = value;
			}
		}
	}

    //-------------------------------------------
    // Callbacks
    //-------------------------------------------
    private void openShop()
    {
		ManagerGameFlow.getThis().openShop("ShopButton");
    }
    private void openBattle()
    {
		// Battle, team management, missions and avatar pass a done callback that closes this
		// screen after the state change; settings, chat, inbox and lottery pass none, so this
		// screen does not close itself for them.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_MAP, openBattleDone);
    }
	private void openBattleDone()
	{
		close();
	}
	private void openTeamManagement()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT, openTeamManagementDone);
	}
    private void openTeamManagementDone()
    {
        close();
    }
	private void openSettings()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING_SETTINGS);
	}
	private void openChat(){
		ManagerGameFlow flow = ManagerGameFlow.getThis();
		if (flow != null)
		{
			flow.changeState(ManagerGameFlow.eGameState.E_CHAT);
		}

	}
	private void openInbox()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_INBOX);
	}
	private void openLottery()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_LOTTERY);
	}
	private void openMissions()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_MISSIONS, openAvatarScreenDone);
	}
	private void openAvatarScreen()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR, openAvatarScreenDone);
	}
	private void openAvatarScreenDone()
	{
		close();
	}

	/// <summary>
	/// Converts the first registered building of the given type to screen pixels:
	/// WorldToViewportPoint gives 0..1 coordinates, which are scaled by the screen size, and z is
	/// dropped. For example, viewport (0.5, 0.25) on a 1920x1080 screen gives (960, 270, 0).
	/// Returns false with Vector3.zero when nothing matches or the controller is not set up yet.
	/// </summary>
	public bool getProjected(CityBuildingManager.eBuildingType _type, out Vector3 _result)
	{
		if(mBuildings != null && mGOArea != null && mGOArea.GetComponent<ParallaxController>() != null)
		{
			foreach(IScreenCityBuilding building in mBuildings)
			{
				if(building != null && building.Type == _type)
				{
					_result = mGOArea.GetComponent<ParallaxController>().Camera.WorldToViewportPoint(building.transform.position);
					_result.x *= Screen.width;
					_result.y *= Screen.height;
					_result.z = 0f;
					return true;
				}
			}
		}
		
		_result = Vector3.zero;
		return false;
	}
	
	/// <summary>
	/// Every enum value is visited, including types with no building placed. The chosen type
	/// becomes E_ENABLED and all others E_NOT_CLICKABLE.
	/// </summary>
	public void setOnlyBuildingEnabled(CityBuildingManager.eBuildingType _type)
	{
		foreach (CityBuildingManager.eBuildingType buildingType in Enum.GetValues(typeof(CityBuildingManager.eBuildingType))) 
		{
			setBuildingEnabled(buildingType, buildingType == _type ? IScreenCityBuilding.eEnableType.E_ENABLED : IScreenCityBuilding.eEnableType.E_NOT_CLICKABLE);    
		}			
	}
	
	/// <summary>
	/// Needs mGOArea and its ParallaxController to exist; the controller is added by update once
	/// buildings load, or by ScrollEnabled.
	/// </summary>
	public bool isBuildingNavOpen()
	{
		return mGOArea.GetComponent <ParallaxController>().IsBuildingNavOpen;
	}
		
	/// <summary>
	/// Applies to every registered building of that type; does nothing while the area or its
	/// ParallaxController is missing.
	/// </summary>
	public void setBuildingEnabled(CityBuildingManager.eBuildingType _type, IScreenCityBuilding.eEnableType _enabledType)
	{
		if(mBuildings != null && mGOArea != null && mGOArea.GetComponent<ParallaxController>() != null)
		{
			foreach(IScreenCityBuilding building in mBuildings)
			{
				if(building != null && building.Type == _type)
				{
					building.EnabledType = _enabledType;
				}
			}
		}
	}

	//------------------------------
	// Extra features
	//------------------------------
	private bool __isLastSibling(GameObject _go)
	{
		// Gathers the parent's direct children in the depth-first order GetComponentsInChildren
		// returns, which keeps them in sibling order, and compares the last one with _go.
		if(_go != null && _go.transform.parent != null)
		{
			Transform[] transforms = _go.transform.parent.GetComponentsInChildren<Transform>();
			List<GameObject> mGOTransformChildren = new List<GameObject>(); 	
			foreach (Transform transform in transforms) 
			{
				if(transform.transform.parent == _go.transform.parent)
				{
					mGOTransformChildren.Add(transform.transform.gameObject);
				}
			}
			if(mGOTransformChildren[mGOTransformChildren.Count -1] == _go)
			{
				return true;
			}
		}
		return false;
	}

	private void __addMessage()
	{
		// Registered with ManagerChat in configure. It only flags a message as pending while no
		// tween is running, so a message that arrives during the animation does not set the flag.
		if(mGOChatText != null && mGOChatText.GetComponent<Text>() != null)
		{
			if(mChatFXs == null)
			{
				mChatFXs = new VisualFXManager();
			}
			if(mChatFXs.Updating == false)
			{
				mChatState = eChatState.E_NO_VISIBLE;
			}
		}
	}

	private void __setChatLastMessage()
	{
		// Until the main tutorial is complete nothing is shown, but the pending flag stays set, so
		// the message appears on a later frame once the tutorial is done.
		if(!TutorialManager.Instance.IsMainTutorialComplete())
		{
			return;
		}
		if(mChatFXs != null && mChatFXs.Updating == false && mGOChatText != null && mGOChatText.GetComponent<Text>() != null)
		{
			// Shows the newest message, or keeps the previous text when the chat is empty. It then
			// restarts the tweens: one scales the background in Y from 0 to 1 over
			// CHAT_TEXT_FX_TIME, and a second flattens it again, passing 2 instead of 0 as the
			// argument after the duration.
			if(ManagerChat.getThis().CountMessages > 0)
			{
				mGOChatText.GetComponent<Text>().text = ManagerChat.getThis().LastMessage.mText;
			}
			if(mChatFXs == null)
			{
				mChatFXs = new VisualFXManager();
			}
			mChatFXs.clear();
			mChatFXs.addScale(mGOChatBackground,CHAT_TEXT_FX_TIME,0f,IEaseFunction.eType.E_LINEAL,false,false,new Vector3(1f,0f,1f), new Vector3(1f,1f,1f));
			mChatFXs.addScale(mGOChatBackground,CHAT_TEXT_FX_TIME,2f,IEaseFunction.eType.E_LINEAL,false,false,new Vector3(1f,1f,1f), new Vector3(1f,0f,0f));
			// Clearing the pending flag stops __emulateChat from restarting the animation on every
			// frame.
			mChatState = eChatState.E_VISIBLE;
		}
	}

	private void __emulateChat()
	{
		// Called from update every frame; the chat tweens only advance here.
		if(mChatFXs != null)
		{
			mChatFXs.update();
			if (mChatFXs.Updating == false && mChatState == eChatState.E_NO_VISIBLE)
			{
				__setChatLastMessage();
			}
		}	
		if(mChatPanelFXs != null)
		{
			mChatPanelFXs.update();
		}
	}
	private void __clickBuilding(GameObject _go)
	{
        // Handed to each building as its click callback in update. Every building type reaches the
        // default branch, which opens the shared BuildingNav prefab anchored on the clicked
        // object.
        if(mGOArea != null && mGOArea.GetComponent<ParallaxController>() != null && _go != null && _go.GetComponent<IScreenCityBuilding>() != null)
        {
			CityBuildingManager.eBuildingType building = _go.GetComponent<IScreenCityBuilding>().Type;
			switch (building)
			{
				default: 
					mGOArea.GetComponent<ParallaxController>().openNavigation(_go,"UI/Prefabs/Navigation/BuildingNav");
					break;	
			}


        }
    }

	//-------------------------------------------
	// Config
	//-------------------------------------------
	public override void configure(string _params = "")
	{
		// The null check on mCanvas3D makes the whole setup run only once, even if configure is
		// called again.
		if(mCanvas3D == null)
		{
			mCanvas3D = gameObject.AddComponent<Canvas3DCityBuilding>();
			mCanvas3D.configureScene(1);

            mBuildings = new List<IScreenCityBuilding>();

			// Objects are matched by exact name across all descendants, and an object with a
			// missing name is simply skipped. Each named button must carry a Button component,
			// since its listener is added without a check.
			Transform[] transforms = gameObject.transform.GetComponentsInChildren<Transform>();
			foreach (Transform transform in transforms) 
			{
				//Areas
				if (transform.name == "Area")
				{
					mGOArea = transform.gameObject;
				}
				//Buttons
				else if (transform.name == "ShopButton")
				{
					transform.GetComponent<Button>().onClick.AddListener(openShop);
				}
				else if (transform.name == "BattleButton")
				{
					transform.GetComponent<Button>().onClick.AddListener(openBattle);
				}
				else if (transform.name == "TeamManagementButton")
				{
					mGOTeamManagementButton = transform.gameObject;
					transform.GetComponent<Button>().onClick.AddListener(openTeamManagement);
				}
				else if (transform.name == "Avatar")
				{
					mGOAvatar = transform.gameObject;
				}
				else if (transform.name == "BottomPanel")
				{
					mGOBottomPanel = transform.gameObject;
				}
				else if (transform.name == "ChatText")
				{
					mGOChatText = transform.gameObject;
				}
				else if (transform.name == "ChatButton")
				{
					// In offline mode the chat button is kept but made non-interactable and gets
					// no listener.
					if (ManagerGameFlow.getThis().IsOffline)
					{
						transform.gameObject.GetComponent<Button>().interactable = false;
					}
					else
					{
						transform.gameObject.GetComponent<Button>().onClick.AddListener(openChat);
					}
					mGOChatButton = transform.gameObject;
				}
				else if (transform.name == "ChatBackground")
				{
					mGOChatBackground = transform.gameObject;
				}
				else if (transform.name == "ButtonInbox")
				{
					transform.gameObject.GetComponent<Button>().onClick.AddListener(openInbox);
					mGOButtonInbox = transform.gameObject;
				}
				else if (transform.name == "ButtonLottery")
				{
					transform.gameObject.GetComponent<Button>().onClick.AddListener(openLottery);
					mGOLotteryBtn = transform.gameObject;
				}
				else if (transform.name == "MissionsButton")
				{
					transform.gameObject.GetComponent<Button>().onClick.AddListener(openMissions);
					mGOMissionsBtn = transform.gameObject;
				}
				else if (transform.name == "AvatarEditButton")
				{
					transform.gameObject.GetComponent<Button>().onClick.AddListener(openAvatarScreen);
				}
				else if (transform.name == "Settings")
				{
					transform.gameObject.GetComponent<Button>().onClick.AddListener(openSettings);
				}
				else if (transform.name == "ProgressBar")
				{
					Transform[] transformsChilren = transform.GetComponentsInChildren<Transform>();
					foreach (Transform transformChildren in transformsChilren)
					{
						if (transformChildren.name == "Filling")
						{
							// The fill is XPRelative / MaxXPRelative, guarded by MaxXP. For
							// example, XPRelative 30 and MaxXPRelative 120 give 0.25, and a MaxXP
							// of 0 shows a full bar.
							if (AvatarManager.Instance.MaxXP != 0)
							{
								transformChildren.GetComponent<Image>().fillAmount = AvatarManager.Instance.XPRelative / AvatarManager.Instance.MaxXPRelative;
							}
							else
							{
								transformChildren.GetComponent<Image>().fillAmount = 1f;
							}
						}
					}
				}
			}

			mGOChat = GameLoop.getThis().ChatManager;
			// Routes each new chat message to __addMessage, which starts the chat-strip path.
			mGOChat.GetComponent<ManagerChat>().addCallbackFroNewMessage(__addMessage);

			// Links each badge type to its button; a button not found in the prefab is passed as
			// null.
			GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_FREE_LOTTERY, mGOLotteryBtn);
			GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_MISSIONS_OR_ACHIEVEMENTS_TO_GRANT, mGOMissionsBtn);
			GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_HAVE_NEW_CREATURES, mGOTeamManagementButton); 
            GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_HAVE_NEW_INBOX_ITEM, mGOButtonInbox); 

			// Runs only when a nav bar exists and the avatar is not already last. Each object
			// moves to the end of its own parent's children, bottom panel first and avatar second,
			// so if they share a parent the avatar ends after the panel and draws above it.
			if (mGOAvatar != null && mGONavBar != null && !__isLastSibling(mGOAvatar))
			{
				if (mGOBottomPanel != null)
				{
					mGOBottomPanel.transform.SetAsLastSibling();
				}
				if (mGOBottomPanel != null)
				{
					mGOBottomPanel.transform.SetAsLastSibling();
				}
				if (mGOAvatar != null)
				{
					mGOAvatar.transform.SetAsLastSibling();
				}
			}
		}
	}

	public override void update()
	{
	    //Buildings init
		if (mCanvas3D != null && mCanvas3D.Base != null && mCanvas3D.Initialized)
		{
			if(InboxManager.Instance.Timer != null)
			{
				InboxManager.Instance.Timer.callInbox();
			}
	        GameObject goBase = mCanvas3D.Base;
            mCanvas3D.configure();
			if (goBase != null)
			{
			    // For each transform under the base, its own descendants are scanned. Under a
			    // named anchor, descendants get the matching component in turn until one carries
			    // an IScreenCityBuilding, so only the first descendant below an anchor becomes
			    // that building.
			    Transform[] ts = goBase.GetComponentsInChildren<Transform>();
			    foreach (Transform t in ts)
			    {
			        Transform[] ts2 = t.GetComponentsInChildren<Transform>();
			        foreach (Transform t2 in ts2)
			        {
			            // GetComponentsInChildren includes the transform itself, which is skipped
			            // so the anchor never receives a building component.
			            if (t2 != t)
			            {
							if (t.name == "SchoolAnchor")
							{
								t2.gameObject.AddComponent<ScreenCityBuildingSchool>();
							}
							else if (t.name == "GatchaAnchor")
							{
								t2.gameObject.AddComponent<ScreenCityBuildingGatcha>();
							}
							else if (t.name == "AcademyTrainingAnchor")
							{
								t2.gameObject.AddComponent<ScreenCityBuildingAcademyTraining>();
							}
							else if (t.name == "TradingHouseAnchor")
							{
								t2.gameObject.AddComponent<ScreenCityBuildingTradingHouse>();
							}
							else if (t.name == "SoftCurrencyBuildingAnchor")
							{
								t2.gameObject.AddComponent<ScreenCityBuildingSoftCurrency>();
							}
							else if (t.name == "HardCurrencyBuildingAnchor")
							{
								t2.gameObject.AddComponent<ScreenCityBuildingHardCurrency>();
							}
							else if (t.name == "ResidenceAnchor")
							{
								t2.gameObject.AddComponent<ScreenCityBuildingResidence>();
							}	
							else if (t.name == "GuildsAnchor")
							{
								t2.gameObject.AddComponent<ScreenCityBuildingGuilds>();
							}	
							else if (t.name == "ArenaAnchor")
							{
								t2.gameObject.AddComponent<ScreenCityBuildingArena>();
							}	
							else if (t.name == "QuestsAnchor")
							{
								t2.gameObject.AddComponent<ScreenCityBuildingQuest>();
							}
							else if (t.name == "MenagerieAnchor")
							{
								t2.gameObject.AddComponent<ScreenCityBuildingMenagerie>();
							}

                            if (t2.GetComponent<IScreenCityBuilding>() != null)
                            {
                                // Each building gets __clickBuilding plus the canvas camera and
                                // layer; the break moves on to the next outer transform once one
                                // building is registered for it.
                                t2.GetComponent<IScreenCityBuilding>().configure(__clickBuilding, mCanvas3D.Camera, mCanvas3D.Layer);
                                mBuildings.Add(t2.GetComponent<IScreenCityBuilding>());
                                break; //Go to next transform
                            }
			            }
			        }
			    }

                // The ParallaxController is configured only after the buildings are found, with
                // the base, the canvas camera and the area rect.
                if (mGOArea != null)
                {
                    if(mGOArea.GetComponent<ParallaxController>() == null)
                    {
                        mGOArea.AddComponent<ParallaxController>();
                    }
                    mGOArea.GetComponent<ParallaxController>().configure(goBase, mCanvas3D.Camera, mCanvas3D.RectTransformArea);
                }
				
				// Coming-soon buildings get an overlay with true, buildings not yet obtained get
				// one with false, and obtained ones get none.
				foreach (IScreenCityBuilding ib in mBuildings)
				{
					if(AvatarManager.Instance.isBuildingCommingSoon(ib.Type))
					{
						mGOArea.GetComponent<ParallaxController>().add2DComingSoon(ib.gameObject,true);
					}
					else if (AvatarManager.Instance.isBuildingObtained(ib.Type) == false)
					{
						mGOArea.GetComponent<ParallaxController>().add2DComingSoon(ib.gameObject,false);
					}
				}
			}
			// Moved to the last sibling after building setup so the bottom panel draws above
			// everything set up before it.
			mGOBottomPanel.transform.SetAsLastSibling();
		}
	    //Emulate chat
	    __emulateChat();
        // A tap that hits no building and is not over the navigation prefab closes building
        // navigation, so tapping empty city space dismisses the menu.
        if (mBuildings != null && UIUtils.hasPressed() && UIUtils.getTouchesEnabledForCanvas3D())
        {
            bool aux = false;
			foreach(IScreenCityBuilding ib in mBuildings)
            {
                // ORs Clicked across all buildings, so one clicked building is enough to keep
                // navigation open.
                aux |= ib.Clicked;
            }

            if (!aux)
            {
                if (mGOArea != null)
                {
                    if (mGOArea.GetComponent<ParallaxController>() == null)
                    {
                        mGOArea.AddComponent<ParallaxController>();
                    }
                    
                    if (!mGOArea.GetComponent<ParallaxController>().isMouseUnderThisPrefab())
                    {
                        mGOArea.GetComponent<ParallaxController>().closeNavigation();
                    }
                }
            }
        }
        if (mGOArea != null && mGOArea.GetComponent<ParallaxController>() != null)
        {
            mGOArea.GetComponent<ParallaxController>().update();
        }
		// The survey popup is offered once the canvas is loaded and neither the GoToSurvey popup
		// nor the Splash screen is open; tweakSurvey is called right after opening it.
		if(mCanvas3D != null && mCanvas3D.Base != null && mCanvas3D.Loaded
          && !PopupManager.Instance.exists("GoToSurvey")
		  &&  !ScreenManager.Instance.exists("Splash")
          && SurveyManager.canOpenSurvey(SurveyManager.eType.E_OPEN_BETA))
        {
            SurveyManager.openSurveyPopup(SurveyManager.eType.E_OPEN_BETA);
			SurveyManager.tweakSurvey(SurveyManager.eType.E_OPEN_BETA);
        }
	}

    //-------------------------------------------
    // Prefab
    //-------------------------------------------
    public bool add2DExclamation(IScreenCityBuilding _building)
    {
        // Returns the controller's result, or false for a null building or before the area and its
        // controller exist.
        if (mGOArea != null && mGOArea.GetComponent<ParallaxController>() != null && _building != null)
        {
            return mGOArea.GetComponent<ParallaxController>().add2DExclamation(_building.gameObject);
        }
        return false;
    }

    public bool remove2D(IScreenCityBuilding _building)
    {
        // Returns true once removal has been passed to the controller, and false when the
        // controller or the building is missing.
        if (mGOArea != null && mGOArea.GetComponent<ParallaxController>() != null && _building != null)
        {
            mGOArea.GetComponent<ParallaxController>().remove2D(_building.gameObject);
            return true;
        }
        return false;
    }

	//-------------------------------------------
	// Translate
	//-------------------------------------------
	public override void translate()
	{
		
	}
}
