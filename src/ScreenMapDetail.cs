/*
 * Runs the detail screen for one map region: it finds its child objects by name, wires the map
 * view and the loot side panel to each other through callbacks, and fills the reward chests and
 * star counter from the region's data. `configure` must run first, since it sets every GameObject
 * field and the scroll lists that the other members read. Choosing a level on the map opens or
 * refreshes the loot panel and scrolls that level's button into view. The lore button and its
 * conversation share a key built from the region sku and the current level sku.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScreenMapDetail : IScreen
{
	private GameObject mGOMap = null;
	private GameObject mGOMapLoot = null;
	private GameObject mGOChest01 = null;
	private GameObject mGOChest02 = null;
	private GameObject mGOChest03 = null;
	private GameObject mGOLabelAmount = null;
	private GameObject mGOContent = null;
	private GameObject mGODownBorder = null;
	private GameObject mGOButtonLore = null;
	private GameObject mGOScrollView = null;
	private int  mCurrentSelected = -1;
	/// <summary>
	/// Empty until a level is opened, so the lore key and `reloadMapLoot` use an empty level part
	/// before then.
	/// </summary>
	private string mCurrentLevelSku = string.Empty;
	private string mCurrentRegionSku = string.Empty;
	/// <summary>
	/// Tracks whether the loot panel's "enabled" trigger has fired, so the enable and disable
	/// triggers stay paired and neither fires twice in a row.
	/// </summary>
	private bool mInfoShown = false;
	/// <summary>
	/// Rebuilt by every `configure`; the old lists are cleaned first. Both are null only before the
	/// first configure, and `IsFullyLoaded` then counts them as loaded.
	/// </summary>
	private UIScrollList mCreaturesBox = null;
	private UIScrollList mRunesBox = null;

	public override string NavBar
	{
		get
		{
			return("ScreenNavigationBar");
		}
	}

	public override INavBar.eItem[] RightNavBarComponents
	{
		get
		{
			return(new INavBar.eItem[]{	INavBar.eItem.E_HOME, INavBar.eItem.E_CURRENCY_TICKETS, INavBar.eItem.E_CURRENCY_ENERGY});
		}
	}

	public override INavBar.eItem[] LeftNavBarComponents
	{
		get
		{
			return(new INavBar.eItem[]{	INavBar.eItem.E_BACK_BUTTON });
		}
	}

	public override System.Action BackCallback
	{
		get
		{
			return(__back);
		}
	}

	public override bool IsFullyLoaded
	{
		get
		{
			// A missing scroll list counts as loaded, but a missing loot panel makes the screen
			// not loaded, so the screen waits until `configure` has found "MapLoot" and the panel
			// reports it is done.
			return((mCreaturesBox != null ? mCreaturesBox.Loaded : true) && (mRunesBox != null ? mRunesBox.Loaded : true) && mGOMapLoot != null && mGOMapLoot.GetComponent<ScreenMapDetailMapLoot>().IsFullyLoaded);
		}
	}

	#region Private
	/// <summary>
	/// Asks the game flow to switch to the world map and closes this screen only in the completion
	/// callback, after the state change.
	/// </summary>
	private void __back()
	{
		ManagerGameFlow lFlow = ManagerGameFlow.getThis();

		if(lFlow != null)
		{
			lFlow.changeState(ManagerGameFlow.eGameState.E_MAP, __playDone);
		}
	}

	public GameObject getFirstRewardOfType(IUIReward.eRewardType _type)
	{
        if (mGOMapLoot != null && mGOMapLoot.GetComponent<ScreenMapDetailMapLoot>()!=null)
		    return(mGOMapLoot.GetComponent<ScreenMapDetailMapLoot>().getFirstRewardOfType(_type));
        return(null);
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get
		{
			return(ManagerBack.eBackSecondaryAction.E_NONE);
		}
	}

	/// <summary>
	/// Returns a fresh copy of the map component's creature skus, so callers can change it freely;
	/// it is empty when there is no map or no map component.
	/// </summary>
	public List<string> Creatures
	{
		get
		{
			List<string> lList = new List<string>();

			if(mGOMap != null && mGOMap.GetComponent<IScreenMapDetailMap>() != null)
			{
				List<string> lPossibleCreaturesSkus = mGOMap.GetComponent<IScreenMapDetailMap>().PossibleCreaturesSkus;

				foreach(string lPossibleCreaturesSku in lPossibleCreaturesSkus)
				{
					lList.Add(lPossibleCreaturesSku);
				}
			}

			return(lList);
		}
	}

	public List<string> Runes
	{
		get
		{
			List<string> lList = new List<string>();
			
			if(mGOMap != null && mGOMap.GetComponent<IScreenMapDetailMap>() != null)
			{
				List<string> lposibleRunesSkus = mGOMap.GetComponent<IScreenMapDetailMap>().PossibleRunesSkus;
				
				foreach(string lPossibleRunesSku in lposibleRunesSkus)
				{
					lList.Add(lPossibleRunesSku);
				}
			}
			
			return(lList);
		}
	}

	public string SelectedRegionSku
	{
		get
		{
			return(mCurrentRegionSku);
		}
	}

	/// <summary>
	/// Called by the map component when a level is picked. The first pick fires the panel's enable
	/// trigger; later picks only re-run `setUp` with the new level. The lore button is then
	/// refreshed because its key now includes this level sku.
	/// </summary>
	private void __openLevelInfo(string _levelSku)
	{
		TrackingStatesManager.TrackRuneMapFunnel(TrackingStatesManager.eMapStep.Dungeon, 
		                                         mGOMap.GetComponent<IScreenMapDetailMap>().RegionSku);
		mCurrentLevelSku=_levelSku;
		if(mGOMapLoot != null)
		{
			if(!mInfoShown)
			{
				UIUtils.uiTrigger("OnMapLootDetailEnabled", mGOMapLoot);
				mInfoShown = true;
			}
			mGOMapLoot.GetComponent<ScreenMapDetailMapLoot>().setUp(_levelSku);
		}

		updateLoreButton();
	}

	/// <summary>
	/// Scrolls the map content left just enough that the chosen button's right edge is not hidden
	/// under the loot panel, which sits on the right of the canvas.
	/// </summary>
	private void __centerButton(GameObject _button)
	{
		if(mGOContent != null && mGOMapLoot != null && _button != null)
		{
			if(_button.transform.parent != null)
			{
				// If the button has a sibling named "Difficulty", that sibling's size and position
				// are used instead of the button's own.
				Transform lChild = _button.transform.parent.Find("Difficulty");
				if(lChild != null)
				{
					_button = lChild.gameObject;
				}
			}
			Transform lTransform = _button.transform.parent;
			Vector3 lOffset = new Vector3(_button.GetComponent<RectTransform>().rect.width * 0.5f * _button.transform.localScale.x, 
			                              _button.GetComponent<RectTransform>().rect.height * 0.5f* _button.transform.localScale.y, 
			                              0f);
			Vector3 lButtonSize = new Vector3(_button.GetComponent<RectTransform>().rect.width * _button.transform.localScale.x,
			                                  _button.GetComponent<RectTransform>().rect.height * _button.transform.localScale.y,
			                                  0);
			float lWidthAction = mGOMapLoot.GetComponent<RectTransform>().rect.width * mGOMapLoot.transform.localScale.x;
			// Usable width is the canvas width minus the scaled width of the loot panel. For
			// example, a 1920 canvas and a 600-wide panel leave 1320.
			float lPermitedWidth = UIManager.Instance.UICanvasResolution.x - lWidthAction;
			
			// Treats the button's position x as its left edge. A button at x 1200 with a scaled
			// width of 200 ends at 1400, so against 1320 the content moves left by 80. Buttons
			// already inside the limit leave the content where it is.
			if(_button.transform.position.x + (lButtonSize.x ) > lPermitedWidth)
			{
				Vector3 lMovePos = mGOContent.transform.localPosition;
				lMovePos.x -= _button.transform.position.x + (lButtonSize.x ) - lPermitedWidth;
				mGOContent.transform.localPosition = lMovePos;

			}
			if(mGOScrollView != null)
			{
				// Moving the content directly can push the scroll rect past its range, so the
				// normalized position is clamped back into 0..1.
				mGOScrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = Mathf.Clamp01(mGOScrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition);
			}
		}
	}

	private void __difficultyChanges(LevelManager.TLevel.eDifficultyLevel _difficultyLevel)
	{
		if(mGOMap != null)
		{
			mGOMap.GetComponent<IScreenMapDetailMap>().showDifficultyButtons(_difficultyLevel);
		}
	}

	/// <summary>
	/// Registered as the loot panel's close callback. It fires the disable trigger only if the
	/// panel was shown, which lets the next level pick show it again.
	/// </summary>
	private void __closeLevelInfo()
	{
		if(mGOMapLoot != null && mInfoShown)
		{
			UIUtils.uiTrigger("OnMapLootDetailDisabled", mGOMapLoot);
			mInfoShown = false;
		}
	}
	
	private void __playDone()
	{
		close();
	}

	private void __throwConversation()
	{
		// Uses the same key that `updateLoreButton` checks, so the button is visible only when
		// this conversation exists.
		ConversationManager.Instance.Play("opt_lore_" + mCurrentRegionSku + "_" + mCurrentLevelSku);
	}

	/// <summary>
	/// Only the chest's child named "Amount" is changed, and it shows the star total passed in.
	/// </summary>
	private void __configChest(GameObject _chest, 
	                           int _currentStarts, int _totalStars,
	                           string _reward, LevelManager.TRegion.eRewardType _rewardType, LevelManager.TRegion _region)
	{
		if(_chest != null)
		{
			Transform[] lTransforms = _chest.GetComponentsInChildren<Transform>();
			
			foreach(Transform lTransform in lTransforms)
			{
				if(lTransform.name == "Amount")
				{
					lTransform.GetComponent<Text>().text = _totalStars.ToString();
				}
			}
		}
	}

	/// <summary>
	/// Writes "current / total" into every descendant named "Text" under the label, for example "7
	/// / 12".
	/// </summary>
	private void __configLabel(int _currentStarts, int _totalStars)
	{
		if(mGOLabelAmount != null)
		{
			Transform[] lTransforms = mGOLabelAmount.GetComponentsInChildren<Transform>();
			
			foreach(Transform lTransform in lTransforms)
			{
				if(lTransform.name == "Text")
				{
					lTransform.GetComponent<Text>().text = _currentStarts + " / " + _totalStars;
				}
			}
		}
	}

	/// <summary>
	/// Does nothing unless the map component, all three chests and a non-empty region sku are
	/// present and the region resolves in the level manager.
	/// </summary>
	private void __configChests()
	{
		if(mGOMap != null && mGOMap.GetComponent<IScreenMapDetailMap>() != null &&
		   mGOChest01 != null && mGOChest02 != null && mGOChest03!=null)
		{
			string lRegionSku = mGOMap.GetComponent<IScreenMapDetailMap>().RegionSku;
			if(lRegionSku != string.Empty && lRegionSku != null)
			{
				LevelManager.TRegion lRegion = LevelManager.Instance.getInGameRegion(lRegionSku);
				if(lRegion != null)
				{
					// Chest thresholds add up by difficulty. With 5 easy, 4 medium and 3 hard
					// levels the chests show 5, 9 and 12, and the label shows the region's star
					// count over 12.
					__configChest(mGOChest01, 
					              lRegion.CountStars, lRegion.CountEasyLevels,
					              lRegion.FirstReward, LevelManager.TRegion.eRewardType.E_FIRST_REWARD, lRegion);
					__configChest(mGOChest02, 
					              lRegion.CountStars, lRegion.CountEasyLevels + lRegion.CountMediumLevels,
					              lRegion.SecondReward, LevelManager.TRegion.eRewardType.E_SECOND_REWARD, lRegion);
					__configChest(mGOChest03,
					              lRegion.CountStars, lRegion.CountEasyLevels + lRegion.CountMediumLevels + lRegion.CountHardLevels,
					              lRegion.ThirdReward, LevelManager.TRegion.eRewardType.E_THIRD_REWARD, lRegion);
					__configLabel(lRegion.CountStars, lRegion.CountEasyLevels + lRegion.CountMediumLevels + lRegion.CountHardLevels);
				}
			}
		}
	}
	#endregion

	#region Public
	/// <summary>
	/// Rebuilds the loot panel for the last opened level; before any level is opened this passes an
	/// empty sku.
	/// </summary>
	public void reloadMapLoot()
	{
		if(mGOMapLoot != null)
		{
			mGOMapLoot.GetComponent<ScreenMapDetailMapLoot>().setUp(mCurrentLevelSku);
		}
	}

	/// <summary>
	/// Keeps the panel's difficulty, the map's difficulty buttons and the scroll position in step
	/// for a level chosen from outside the map.
	/// </summary>
	public void selectLevel(LevelManager.TLevel.eDifficultyLevel _level, string _levelSku)
	{
		if(mGOMapLoot != null && mGOMap != null)
		{
			mGOMapLoot.GetComponent<ScreenMapDetailMapLoot>().selectLevel(_level);
			mGOMap.GetComponent<IScreenMapDetailMap>().showDifficultyButtons(_level);
			GameObject lGOButton = mGOMap.GetComponent<IScreenMapDetailMap>().getGO(_levelSku);
			__centerButton(lGOButton);
		}
	}

	/// <summary>
	/// Can be called again on the same screen; the screen's own "MapAnchor" is found again and set
	/// up for the new region.
	/// </summary>
	public override void configure(string _params = "")
	{
		// Cleared so that this call finds the screen's "MapAnchor" again; if none is found, the
		// map-dependent steps below are skipped.
		if(mGOMap != null)
		{
			mGOMap = null;
		}
        mCurrentRegionSku = _params;

        // The first pass binds the loot panel and its callbacks before the second pass sets up the
        // map, so the panel reference already exists when the map is given `__openLevelInfo` and
        // `__centerButton`.
        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
        
        foreach(Transform lTransform in lTransforms)
        {
            if(lTransform.name == "MapLoot")
            {
                mGOMapLoot = lTransform.gameObject;
				mGOMapLoot.GetComponent<ScreenMapDetailMapLoot>().setCallbackWhenClose(__closeLevelInfo);
				mGOMapLoot.GetComponent<ScreenMapDetailMapLoot>().setCallbackWhenDifficultyChanges(__difficultyChanges);
            }
            else if(lTransform.name == "ChestR1")
            {
                mGOChest01 = lTransform.gameObject;
            }
            else if(lTransform.name == "ChestR2")
            {
                mGOChest02 = lTransform.gameObject;
            }
            else if(lTransform.name == "ChestR3")
            {
                mGOChest03 = lTransform.gameObject;
            }
            else if(lTransform.name == "LabelAmount")
            {
                mGOLabelAmount = lTransform.gameObject;
            }
			else if(lTransform.name == "ButtonLore")
			{
				mGOButtonLore = lTransform.gameObject;
			}
        }

        foreach(Transform lTransform in lTransforms)
        {
            if(lTransform.name == "MapAnchor")
            {
                mGOMap = lTransform.gameObject;
				// The map gets the region sku along with this screen's open and center handlers;
				// later level picks reach the screen through these handlers.
				mGOMap.GetComponent<IScreenMapDetailMap>().setUp(_params, __openLevelInfo, __centerButton);
            }
            else if(lTransform.name == "Content")
            {
                mGOContent = lTransform.gameObject;
            }
            else if(lTransform.name == "DownBorder")
            {
                mGODownBorder = lTransform.gameObject;
            }
			else if(lTransform.name == "Scroll View")
			{
                Transform[] lScrollTransforms = lTransform.gameObject.GetComponentsInChildren<Transform>();

                foreach(Transform lST in lScrollTransforms)
                {
                    if(lST.name == "BG")
                    {
                        LevelManager.TRegion lRegion = LevelManager.Instance.getInGameRegion(mCurrentRegionSku);
                        if(lRegion!=null)
                        {
                            // The scroll view's "BG" image is loaded from the region's background
                            // folder; an unknown region leaves the current texture as it is.
                            lST.GetComponent<RawImage>().texture = Resources.Load<Texture>("Scene/Backgrounds/" + lRegion.Path + "/UI/map-detail-BG");
                        }
                    }
                }
				mGOScrollView = lTransform.gameObject;
			}
        }
		if(mGOMap != null && mGOMap.GetComponent<IScreenMapDetailMap>() != null)
		{
			TrackingStatesManager.TrackRuneMapFunnel(TrackingStatesManager.eMapStep.Map, mGOMap.GetComponent<IScreenMapDetailMap>().RegionSku);
			mCurrentSelected = mGOMap.GetComponent<IScreenMapDetailMap>().CurrentSelected;
			__configChests();
		}

		// Old lists are cleaned before new ones are built, so reconfiguring does not leave stale
		// creature or rune entries behind.
		if(mCreaturesBox!=null)
			mCreaturesBox.clean();

		if(mRunesBox!=null)
			mRunesBox.clean();

		if(mGOButtonLore != null)
		{
			// Removing the listener before adding it keeps a single lore handler when `configure`
			// runs more than once.
			mGOButtonLore.GetComponent<Button>().onClick.RemoveListener(__throwConversation);
			mGOButtonLore.GetComponent<Button>().onClick.AddListener(__throwConversation);
		}

		mCreaturesBox = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, 
		                                 gameObject, false, false, false, string.Empty, 
		                                 "Creatures", new UIScrollListFilterClass[]{ UIScrollListFilterClass.idMapCreatureReward(false, CreatureStats.eMode.E_NONE) });
		mRunesBox = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, 
		                             gameObject, false, false, false, string.Empty, 
		                             "Runes", new UIScrollListFilterClass[]{ UIScrollListFilterClass.idMapRuneReward(false) });

		__setBackButtonMode(IBackButton.eType.E_ARROW_BACK);
		translate();
		updateLoreButton();
	}

	/// <summary>
	/// Each frame the bottom border's x follows the content's x, so it scrolls horizontally
	/// together with the map.
	/// </summary>
	public override void update()
	{
		if(mGOContent != null && mGODownBorder != null)
		{
			Vector3 lPosition = mGODownBorder.transform.localPosition;
			lPosition.x = mGOContent.transform.localPosition.x;
			mGODownBorder.transform.localPosition = lPosition;
		}
	}

	/// <summary>
	/// Shows the lore button only when a conversation exists for the current region and level key.
	/// </summary>
	public void updateLoreButton()
	{
		if(mGOButtonLore != null)
		{
			mGOButtonLore.SetActive(ConversationManager.Instance.Exists("opt_lore_" + mCurrentRegionSku + "_" + mCurrentLevelSku));
		}
	}

	/// <summary>
	/// The title comes from the map component's name, so this depends on `configure` having set
	/// `mGOMap`.
	/// </summary>
	public override void translate()
	{
		__setTitleTID(mGOMap.GetComponent<IScreenMapDetailMap>().Name);
	}
	#endregion
}
