/*
 * Drives a gacha screen with two tabs, stones and chests. Each tab shows a horizontal scroll list
 * of items next to a creature holder prefab that plays the opening flow. configure finds the named
 * child objects, builds the holder and the tab group, and selects the first tab. __setTab rebuilds
 * the list through __toStones or __toChests, and each of those picks an item and passes it to
 * __active. __active records the selected item, toggles the timer or the free-gacha panels, sets
 * the holder up again for the item's type and size, and refreshes the texts through translate.
 * update keeps the timer running, and reset returns the holder to its first state on the same tab
 * and item.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenGatcha : IScreen 
{
	private enum eVisualState
	{
		E_CHEST,
		E_STONE
	}

	#region Private variables

	private GameObject		mGOHolder;

	private GameObject		mGOTimeHolder;
	private GameObject		mGOTimer;
	private GameObject		mGOTimerParent;

	/// <summary>
	/// The active list item. update and translate read its Time and Size, and __active sets it
	/// before it creates the timer.
	/// </summary>
	private GameObject		mGOEnabled;

	private UIScrollList    mScrollList;
	/// <summary>
	/// Which list is shown. It also picks the description source in translate and the second timer
	/// argument in update.
	/// </summary>
	private eVisualState    mState;
	/// <summary>
	/// Starts at -1 so that the first __setTab call, whatever its tab, passes the change check and
	/// builds a list.
	/// </summary>
	private int				mLastTab = -1;
	/// <summary>
	/// Index of the active item in the current list. A forced rebuild keeps it so that reset can
	/// reselect the item, and a normal tab switch clears it to -1.
	/// </summary>
	private int				mLastSelected = -1;

	private GameObject		mGOItemName;
	private GameObject		mGODesc1;
	private GameObject		mGODesc2;

	private GameObject		mGOFreeGatchas;
	private GameObject		mGOPanelTitle;

	private GameObject		mGOButtonStones;
	private GameObject		mGOButtonTreasures;
	private ButtonGroup		mButtonGroup;

	/// <summary>
	/// Type of the active item. __active sets it, and translate uses it to choose the free-gacha
	/// and title texts.
	/// </summary>
	private ScreenGatchaListItem.eType	mType;
	#endregion

	public ScreenGatcha()
	{
	}

	public override string NavBar
	{
		get{return "ScreenNavigationBar";}
	}

	public override INavBar.eItem[] RightNavBarComponents 
	{ 
		get{return new INavBar.eItem[]{INavBar.eItem.E_CURRENCY_HARD, 
																	 INavBar.eItem.E_CURRENCY_SOFT};} 
	}

	public override INavBar.eItem[] LeftNavBarComponents 
	{ 
		get{return new INavBar.eItem[]{INavBar.eItem.E_BACK_BUTTON};} 
	}

	/// <summary>
	/// Loaded only when the list is absent or has finished loading, and the holder exists, is fully
	/// loaded and is not animating. A missing holder counts as not loaded.
	/// </summary>
	public override bool IsFullyLoaded
	{
		get{ return     (mScrollList != null ? mScrollList.Loaded : true) && 
												(mGOHolder != null && 
												 mGOHolder.GetComponent<ScreenGatchaCreatureHolder>().IsFullyLoaded &&
												 !mGOHolder.GetComponent<ScreenGatchaCreatureHolder>().AnimationInProcess);}
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{ 
		get{ return ManagerBack.eBackSecondaryAction.E_NONE; }
	}

	/// <summary>
	/// Reading this getter has a side effect: while the holder is busy, it skips the holder's
	/// current step when skipping is allowed. Only an idle holder yields __cancel as the back
	/// action; otherwise the getter returns null.
	/// </summary>
	public override System.Action BackCallback
	{
		get
		{
			if(mGOHolder.GetComponent<ScreenGatchaCreatureHolder>().IsIdle)
			{
				return __cancel;
			}
			else
			{
				if(mGOHolder.GetComponent<ScreenGatchaCreatureHolder>().CanSkip)
				{
					mGOHolder.GetComponent<ScreenGatchaCreatureHolder>().skip();
				}
				return null;
			}
		}
	}

	/// <summary>
	/// Leaves for the city-building state. The screen is torn down only when that change reports
	/// done through __cancelDone.
	/// </summary>
	private void __cancel()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING,
																					__cancelDone);
	}

	private void __cancelDone()
	{
		if(mGOHolder != null)
		{
			mGOHolder.GetComponent<ScreenGatchaCreatureHolder>().unSetUp();
			close();
		}
	}

	/// <summary>
	/// Callback handed to the holder in setUp. It advances the holder to its next state, but only
	/// while both the list and the holder exist.
	/// </summary>
	private void __purchase()
	{
		if(mScrollList != null && mGOHolder != null)
		{
			mGOHolder.GetComponent<ScreenGatchaCreatureHolder>().nextState();
		}
	}

	/// <summary>
	/// Owned count for an item, asked of GatchaManager by the item's type and size. A type outside
	/// the three listed yields 0.
	/// </summary>
	private int __count(GameObject	_go)
	{
		switch(_go.GetComponent<ScreenGatchaListItem>().Type)
		{
			case ScreenGatchaListItem.eType.E_CHEST:
				return GatchaManager.Instance.getNumOfObtainedChests(_go.GetComponent<ScreenGatchaListItem>().Size);
			case ScreenGatchaListItem.eType.E_STONE:
				return GatchaManager.Instance.getNumOfObtainedStones(_go.GetComponent<ScreenGatchaListItem>().Size);
			case ScreenGatchaListItem.eType.E_STONE_PART:
				return GatchaManager.Instance.getNumOfObtainedStoneParts(_go.GetComponent<ScreenGatchaListItem>().Size);
			default:
				return 0;
		}
	}
	
	/// <summary>
	/// Does nothing when the item is already active, when the list is missing, or when the object
	/// has no list item component. It scans the whole list, enables only the clicked item, and
	/// records that item's index in mLastSelected.
	/// </summary>
	private void __active(GameObject _go)
	{
		if(mGOEnabled != _go && mScrollList != null && _go != null && _go.GetComponent<ScreenGatchaListItem>() != null)
		{
			mType = _go.GetComponent<ScreenGatchaListItem>().Type;
			for(int i = 0, c = mScrollList.Count; i < c; ++i)
			{
				GameObject	go = mScrollList.getAt(i);
				if(go != null && go.GetComponent<ScreenGatchaListItem>() != null)
				{
					go.GetComponent<ScreenGatchaListItem>().ItemEnabled = (_go == go);
					if(_go == go)
					{
						mLastSelected = i;
					}
				}
			}			
			mGOEnabled = _go;
			
			// The timer and the free/title panels are exclusive: one is shown at alpha 1 while the
			// other goes to 0.
			if(mGOTimeHolder != null && mGOTimerParent != null)
			{
				if(_go.GetComponent<ScreenGatchaListItem>().IsTimed)
				{
					long	time = _go.GetComponent<ScreenGatchaListItem>().Time;
					// A positive Time shows a countdown. The timer prefab is made once and then
					// reused, reparented under the anchor, and the free and title panels are
					// hidden. A Time of zero or less destroys the timer and shows the panels.
					if(time > 0)
					{
						if(mGOTimer == null)
						{
							mGOTimer = (GameObject)GameObject.Instantiate(__getPrefab("UI/Screens/ScreenGatcha Items/ScreenGatchaCircularTimer", true));
						}
						mGOTimer.transform.SetParent(mGOTimeHolder.transform, false);
						UIUtils.uiTrigger("OnShowingTimer", mGOTimeHolder);
						mGOTimerParent.GetComponent<CanvasGroup>().alpha = (1.0f);
						if(mGOFreeGatchas != null)
						{
							mGOFreeGatchas.GetComponent<CanvasGroup>().alpha = (0.0f);
						}
						if(mGOPanelTitle != null)
						{
							mGOPanelTitle.GetComponent<CanvasGroup>().alpha = (0.0f);
						}
					}
					else
					{
						if(mGOTimer != null)
						{
							DestroyImmediate(mGOTimer);
							mGOTimer = null;
						}
						mGOTimerParent.GetComponent<CanvasGroup>().alpha = (0.0f);

						if(mGOFreeGatchas != null)
						{
							mGOFreeGatchas.GetComponent<CanvasGroup>().alpha = (1.0f);
						}
						if(mGOPanelTitle != null)
						{
							mGOPanelTitle.GetComponent<CanvasGroup>().alpha = (1.0f);
						}
					}
				}
				else
				{
					if(mGOTimer != null)
					{
						DestroyImmediate(mGOTimer);
						mGOTimer = null;
					}

					mGOTimerParent.GetComponent<CanvasGroup>().alpha = (0.0f);
					// For untimed items, the free and title panels appear only when enough of the
					// item is owned.
					bool	hasOwnedEggs = false;
					
					switch(_go.GetComponent<ScreenGatchaListItem>().Type)
					{
					case ScreenGatchaListItem.eType.E_CHEST:
						hasOwnedEggs = (__count(_go) != 0);
						break;
					case ScreenGatchaListItem.eType.E_STONE:
						hasOwnedEggs = (__count(_go) != 0);
						break;
					// A stone part counts as owned only when the owned count reaches the part's
					// Amount. For example, with an Amount of 10, owning 7 keeps the panels hidden
					// and owning 10 shows them. An empty sku or a missing part entry also leaves
					// them hidden.
					case ScreenGatchaListItem.eType.E_STONE_PART:
						string	sku = GatchaManager.Instance.getStonePartSku(_go.GetComponent<ScreenGatchaListItem>().Size);
						if(sku != string.Empty)
						{
							GatchaManager.TCreaturePart	part = GatchaManager.Instance.getStonePart(sku);
							if(part != null)
							{
								hasOwnedEggs = (__count(_go) >= part.Amount);
							}
						}
						break;
					}
					

					if(hasOwnedEggs)
					{
						if(mGOFreeGatchas != null)
						{
							mGOFreeGatchas.GetComponent<CanvasGroup>().alpha = (1.0f);
						}
						if(mGOPanelTitle != null)
						{
							mGOPanelTitle.GetComponent<CanvasGroup>().alpha = (1.0f);
						}
					}
					else
					{
						if(mGOFreeGatchas != null)
						{
							mGOFreeGatchas.GetComponent<CanvasGroup>().alpha = (0.0f);
						}
						if(mGOPanelTitle != null)
						{
							mGOPanelTitle.GetComponent<CanvasGroup>().alpha = (0.0f);
						}
					}
				}
			}
			else
			{
				if(mGOTimer != null)
				{
					DestroyImmediate(mGOTimer);
					mGOTimer = null;
				}
				mGOTimerParent.GetComponent<CanvasGroup>().alpha = (0.0f);
			}
			
			// The holder is unset before setUp so that it does not carry the previous item's type
			// and size. __purchase is passed as the holder's purchase step.
			if(mGOHolder != null)
			{
				mGOHolder.GetComponent<ScreenGatchaCreatureHolder>().unSetUp();
				mGOHolder.GetComponent<ScreenGatchaCreatureHolder>().setUp(_go.GetComponent<ScreenGatchaListItem>().Type, 
																																 _go.GetComponent<ScreenGatchaListItem>().Size,
																																 __purchase);
			}
			
			// Runs last so that the texts read the newly set mGOEnabled and mType.
			translate();
		}
	}

	/// <summary>
	/// Rebuilds the chest list when the state changes or _force is set. A normal switch clears
	/// mLastSelected, so index 0 is activated. A forced rebuild keeps the index: item 2 is
	/// reselected if the new list has more than 2 items, otherwise item 0. An empty list activates
	/// nothing.
	/// </summary>
	private void __toChests(bool _force = false)
	{
		if(mState != eVisualState.E_CHEST || _force)
		{
			if(!_force)
			{
				mLastSelected = -1;
			}
			mState = eVisualState.E_CHEST;
			
			if(mScrollList != null)
			{
				// The old list is cleaned before a new one replaces it on the same gameObject.
				mScrollList.clean();
			}
			
			mScrollList = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL,
										gameObject,
										false,
										true,
										false,
										string.Empty,
										"Box",
										new UIScrollListFilterClass[]{UIScrollListFilterClass.idGatchaChest()});
			
			mScrollList.CalculateAlpha = false;
			// A click on any element goes to __active.
			mScrollList.setCallbackClickElement(__active);
			
			if(mScrollList.Count > 0)
			{
				if(mLastSelected >= 0 && mLastSelected < mScrollList.Count)
				{
					__active(mScrollList.getAt(mLastSelected));
				}
				else
				{
					__active(mScrollList.getAt(0));
				}
			}
		}
	}

	public bool isChestMode()
	{
		return mState == eVisualState.E_CHEST;
	}

	/// <summary>
	/// Same flow as __toChests, but with the stone filter and the E_STONE state.
	/// </summary>
	private void __toStones(bool _force = false)
	{
		if(mState != eVisualState.E_STONE || _force)
		{
			if(!_force)
			{
				mLastSelected = -1;
			}
			mState = eVisualState.E_STONE;
			
			if(mScrollList != null)
			{
				mScrollList.clean();
			}
			
			mScrollList = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL,
										gameObject,
										false,
										true,
										false,
										string.Empty,
										"Box",
										new UIScrollListFilterClass[]{UIScrollListFilterClass.idGatchaStones()});
			
			mScrollList.CalculateAlpha = false;
			mScrollList.setCallbackClickElement(__active);
			
			if(mScrollList.Count > 0)
			{
				if(mLastSelected >= 0 && mLastSelected < mScrollList.Count)
				{
					__active(mScrollList.getAt(mLastSelected));
				}
				else
				{
					__active(mScrollList.getAt(0));
				}
			}
		}
	}

	public bool isStoneMode()
	{
		return mState == eVisualState.E_STONE;
	}

	/// <summary>
	/// Asks every item in the list to recreate itself, then passes the stored active item to
	/// __active again.
	/// </summary>
	public void recreateScrollList()
	{
		for(int i = 0; i < mScrollList.Count; ++i)
		{
			GameObject	go = mScrollList.getAt(i);
			if(go != null)
			{
				ScreenGatchaListItem	item = go.GetComponent<ScreenGatchaListItem>();
				if(item != null)
				{
					item.recreate();
				}
			}
		}
		
		if(mGOEnabled != null)
		{
			__active(mGOEnabled);
		}
	}

	public void selectItem(int _idx)
	{
		if(mScrollList != null && _idx >= 0 && _idx < mScrollList.Count)
		{
			__active(mScrollList.getAt(_idx));
		}
	}

	/// <summary>
	/// Fires OnTapedChest, which moves the nav bar by the negative offset set up in configure. It
	/// then returns the holder to its first state and forces the current tab to rebuild while
	/// keeping the selected index.
	/// </summary>
	public void reset()
	{
		UIUtils.uiTrigger("OnTapedChest");
		if(mGOHolder != null)
		{
			mGOHolder.GetComponent<ScreenGatchaCreatureHolder>().firstState();
			recreateScrollList();
			__setTab(mLastTab, true);
		}
	}

	/// <summary>
	/// Unsets the holder when this component is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		if(mGOHolder != null)
		{
			mGOHolder.GetComponent<ScreenGatchaCreatureHolder>().unSetUp();
		}
	}

	/// <summary>
	/// Tab 0 maps to stones and any other value to chests. _forceUpdate bypasses the same-tab check
	/// and is passed on so that the selection is kept.
	/// </summary>
	private void __setTab(int _tab, bool _forceUpdate = false)
	{
		if(_tab != mLastTab || _forceUpdate)
		{
			if(_tab == 0)
			{
				__toStones(_forceUpdate);
			}
			else
			{
				__toChests(_forceUpdate);
			}
			mLastTab = _tab;
		}
	}

	#region IScreenModal implementation

	/// <summary>
	/// Must run before the other calls, because it fills the fields by matching descendant names. A
	/// name that is absent leaves its field null, and the null checks elsewhere depend on that.
	/// </summary>
	public override void configure(string _params = "")
	{
		__setTitleTID("TID_GATCHA");

		Transform[]	lGOs = gameObject.transform.GetComponentsInChildren<Transform>();
		foreach(Transform t in lGOs)
		{
			if(t.name == "HolderAnchor")
			{
				// The holder prefab is created under HolderAnchor and configured with this
				// screen's object.
				mGOHolder = (GameObject)GameObject.Instantiate(__getPrefab("UI/Screens/ScreenGatcha Items/ScreenGatchaItemHolder", true));
				mGOHolder.transform.SetParent(t.transform, false);
				mGOHolder.GetComponent<ScreenGatchaCreatureHolder>().configure(gameObject);
			}	
			else if(t.name == "TimerAnchor")
			{
				mGOTimeHolder = t.gameObject;	
			}
			else if(t.name == "Timer")
			{
				mGOTimerParent = t.gameObject;	
			}
			else if(t.name == "ItemName")
			{
				mGOItemName = t.gameObject;	
			}
			else if(t.name == "DescriptionLine1")
			{
				mGODesc1 = t.gameObject;	
			}
			else if(t.name == "DescriptionLine2")
			{
				mGODesc2 = t.gameObject;	
			}
			else if(t.name == "ButtonGroup")
			{
				// The group is built with __setTab as its callback.
				mButtonGroup= new ButtonGroup(__setTab, t.gameObject, string.Empty);
			}
			else if(t.name == "FreeGachas")
			{
				mGOFreeGatchas = t.gameObject;	
			}
			else if(t.name == "PanelTitle")
			{
				mGOPanelTitle = t.gameObject;	
			}
			else if(t.name == "ButtonStones")
			{
				mGOButtonStones = t.gameObject;	
			}
			else if(t.name == "ButtonTreasures")
			{
				mGOButtonTreasures = t.gameObject;	
			}
		}
		
		if(mButtonGroup != null)
		{
			// Index 0 is the tab that __setTab maps to stones.
			mButtonGroup.forceClick(0);
		}

		// Navbar moves out a litle
		if(mGONavBar != null)
		{
			// Two movement effects shift the nav bar by its own height: OnTapChest moves it by
			// +height and OnTapedChest by -height, so the pair cancel out.
			UIFXMovementWithOffset	offcomp = mGONavBar.AddComponent<UIFXMovementWithOffset>();
			offcomp.FXTime = 0.25f;
			offcomp.TriggerName = "OnTapChest";
			offcomp.Ease = IEaseFunction.eType.E_LINEAL;
			offcomp.Y = mGONavBar.GetComponent<RectTransform>().rect.height;
			offcomp.Loop = false;

			offcomp = mGONavBar.AddComponent<UIFXMovementWithOffset>();
			offcomp.FXTime = 0.25f;
			offcomp.TriggerName = "OnTapedChest";
			offcomp.Ease = IEaseFunction.eType.E_LINEAL;
			offcomp.Y = -mGONavBar.GetComponent<RectTransform>().rect.height;
			offcomp.Loop = false;
		}

		// Notification markers for stones and chests are attached to the matching tab buttons.
		GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_HAVE_GATCHA_STONE,
		                                                  mGOButtonStones);

		GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_HAVE_GATCHA_CHEST,
		                                                  mGOButtonTreasures);
	}

	/// <summary>
	/// Acts only while a timer exists, and reads the Time of the active item. Chest items pass
	/// 28800 as the second argument and stone items pass 86400.
	/// </summary>
	public override void update ()
	{
		if(mGOTimer != null)
		{
			switch(mState)
			{
			case eVisualState.E_CHEST:
				mGOTimer.GetComponent<ScreenGatchaCircularTimer>().setTime(mGOEnabled.GetComponent<ScreenGatchaListItem>().Time, 28800);
				break;
			case eVisualState.E_STONE:
				mGOTimer.GetComponent<ScreenGatchaCircularTimer>().setTime(mGOEnabled.GetComponent<ScreenGatchaListItem>().Time, 86400);
				break;
			}
		}
	}
	
	/// <summary>
	/// Refreshes the list texts first. It then sets the name and the two description lines, which
	/// GatchaManager fills by Size through ref parameters. Last, it sets the panel and title text
	/// for mType, with stone parts reusing the stone keys, and reruns any TextModifier so that it
	/// applies to the new text.
	/// </summary>
	public override void translate()
	{
		if(mScrollList != null)
		{
			mScrollList.translate();
		}
		
		if(mGOEnabled != null && mGOItemName != null && mGODesc1 != null && mGODesc2 != null)
		{
			string	translationKey = string.Empty;
			string	line1 = string.Empty;
			string	line2 = string.Empty;

			switch(mState)
			{
			case eVisualState.E_CHEST:
				GatchaManager.Instance.getChestDescriptions(mGOEnabled.GetComponent<ScreenGatchaListItem>().Size, ref translationKey, ref line1, ref line2);
				break;
			case eVisualState.E_STONE:
				GatchaManager.Instance.getStoneDescriptions(mGOEnabled.GetComponent<ScreenGatchaListItem>().Size, ref translationKey, ref line1, ref line2);
				break;
			}
			
			mGOItemName.GetComponent<Text>().text = translationKey;
			mGODesc1.GetComponent<Text>().text = line1;
			mGODesc2.GetComponent<Text>().text = line2;
		}

		if(mGOFreeGatchas != null && mGOPanelTitle != null)
		{
			switch(mType)
			{
			case ScreenGatchaListItem.eType.E_CHEST:
				mGOFreeGatchas.GetComponentInChildren<Text>().text = TranslationsManager.Instance.get("TID_OPEN_CHEST_GATCHA_DESC");
				mGOPanelTitle.GetComponentInChildren<Text>().text = TranslationsManager.Instance.get("TID_OPEN_CHEST_GATCHA_TITLE");
				break;
			case ScreenGatchaListItem.eType.E_STONE:
				mGOFreeGatchas.GetComponentInChildren<Text>().text = TranslationsManager.Instance.get("TID_OPEN_SOULSTONE_GATCHA_DESC");
				mGOPanelTitle.GetComponentInChildren<Text>().text = TranslationsManager.Instance.get("TID_OPEN_SOULSTONE_GATCHA_TITLE");
				break;
			case ScreenGatchaListItem.eType.E_STONE_PART:
				mGOFreeGatchas.GetComponentInChildren<Text>().text = TranslationsManager.Instance.get("TID_OPEN_SOULSTONE_GATCHA_DESC");
				mGOPanelTitle.GetComponentInChildren<Text>().text = TranslationsManager.Instance.get("TID_OPEN_SOULSTONE_GATCHA_TITLE");
				break;
			}

			if(mGOFreeGatchas.GetComponent<TextModifier>() != null)
			{
				mGOFreeGatchas.GetComponent<TextModifier>().update();
			}
			
			if(mGOPanelTitle.GetComponent<TextModifier>() != null)
			{
				mGOPanelTitle.GetComponent<TextModifier>().update();
			}
		}
	}

	#endregion
}
