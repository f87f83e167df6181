/*
 * Runs a rune screen for one creature. configure finds the child panels by name, wires their
 * callbacks back into this class, builds a horizontal creature scroll list and loads the creature
 * whose sku arrives as the params string. Tapping a list card swaps the creature in the holder. A
 * rune selected in the left or right panel is sent to the ungraved or engraved detail panel.
 * Engrave, ungrave, sell and power-up either change creature data here and reload the panels, or
 * move to a game flow state that later calls ungraveDone, engraved, reload or reloadFromPowerup.
 * update marks the starting creature active once its list element exists.
 */
using UnityEngine;
using System;

public class ScreenCharacterRunes : IScreen 
{	
	public const string SCREEN_NAME = "CharacterRunes";
	#region Vars
	private GameObject mGOCreatureHolder = null;
	private GameObject mGOSwitch = null;
	private GameObject mGOLeftPanel = null;
	private GameObject mGORightPanel = null;
	private GameObject mGOUngravedRunePanel = null;
	private GameObject mGOEngravedRunePanel = null;
	/// <summary>
	/// Last tapped list card, kept so its glow can be switched off when a different card is tapped.
	/// </summary>
	private GameObject mGOLastPicked = null;
	private UIScrollList mScrollList = null;
	/// <summary>
	/// Sku still waiting to be shown as active in the scroll list. update consumes it once the list
	/// reports the element exists, then sets it to empty so this happens only once.
	/// </summary>
	private string mItemToDisable = null;
	/// <summary>
	/// Sku of the creature last loaded into the holder. It is handed to the character management
	/// state when the screen is left.
	/// </summary>
	private string mSku = null;
	#endregion

	#region Properties
	public override string NavBar
	{
		get {return "ScreenNavigationBar";}
	}
	public override INavBar.eItem[] RightNavBarComponents
	{
		get {return new INavBar.eItem[] {INavBar.eItem.E_HOME, INavBar.eItem.E_CURRENCY_HARD, INavBar.eItem.E_CURRENCY_SOFT};}
	}
	public override INavBar.eItem[] LeftNavBarComponents
	{
		get {return new INavBar.eItem[] {INavBar.eItem.E_BACK_BUTTON};}
	}
	public override bool IsFullyLoaded
	{
		// True only when the scroll list is loaded (or not created yet), the left panel is loaded
		// and a holder with a CreatureHolder reports loaded. A missing left panel or holder gives
		// false.
		get{return (mScrollList != null ? mScrollList.Loaded : true) && mGOLeftPanel != null && mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>().IsFullyLoaded && (mGOCreatureHolder != null && mGOCreatureHolder.GetComponent<CreatureHolder>() != null && mGOCreatureHolder.GetComponent<CreatureHolder>().IsFullyLoaded);}
	}
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get{return ManagerBack.eBackSecondaryAction.E_NONE;}
	}
	public override Action BackCallback
	{
		// Back does not close at once. __closeCharacterRunes asks for a state change first, and
		// close runs only in its completion callback.
		get{return __closeCharacterRunes;}
	}
	public GameObject EngravedRune
	{
		get
		{
			if (mGORightPanel != null && mGORightPanel.GetComponent<ScreenCharacterRunesRightPanel>() != null)
			{
				return mGORightPanel.GetComponent<ScreenCharacterRunesRightPanel>().EngravedRune;
			}
			return null;
		}
	}
	public GameObject EngravableRune
	{
		get
		{
			// Resolves the creature data from the holder's sku. The result is null if a panel, the
			// holder or the data is missing.
			if (mGOLeftPanel != null && mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>() != null && mGOCreatureHolder != null && mGOCreatureHolder.GetComponent<CreatureHolder>() != null)
			{
				CreatureData creatureData = CreatureManager.Instance.get(mGOCreatureHolder.GetComponent<CreatureHolder>().Sku);
				if (creatureData != null)
				{
					return mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>().getEngravableRune(creatureData);
				}
			}
			return null;
		}
	}
	public GameObject EngravableRuneType
	{
		get
		{
			// Same lookup as EngravableRune, but asks the left panel for the rune type instead of
			// the rune.
			if (mGOLeftPanel != null && mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>() != null && mGOCreatureHolder != null && mGOCreatureHolder.GetComponent<CreatureHolder>() != null)
			{
				CreatureData creatureData = CreatureManager.Instance.get(mGOCreatureHolder.GetComponent<CreatureHolder>().Sku);
				if (creatureData != null)
				{
					return mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>().getEngravableRuneType(creatureData);
				}
			}
			return null;
		}
	}
	public GameObject getFirstListItem(bool _filter)
	{
		if (mGOLeftPanel != null && mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>() != null)
		{
			return mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>().getFirstListItem(_filter);
		}
		return null;
	}
	public bool RunePanelFiltered
	{
		// Unlike the accessors above, this reads the left panel directly, so it needs configure to
		// have run with non-empty params.
		get{return mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>().Filtered;}
	}
	public bool RuneSelectedForEngrave
	{
		// Also reads its panel without a check, under the same precondition as RunePanelFiltered.
		get{return mGOUngravedRunePanel.GetComponent<ScreenCharacterRunesUngravedRune>().RuneSelected;}
	}
	public void changeToEngravableTab()
	{
		if (mGOLeftPanel != null && mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>() != null && mGOCreatureHolder != null && mGOCreatureHolder.GetComponent<CreatureHolder>() != null)
		{
			CreatureData creatureData = CreatureManager.Instance.get(mGOCreatureHolder.GetComponent<CreatureHolder>().Sku);
			if (creatureData != null)
			{
				mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>().changeToEngravableTab(creatureData);
			}
		}
	}
	#endregion
	
	#region Events
	private void __closeCharacterRunes()
	{
		// Passes mSku so the next state receives the creature last shown here.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT, __closeCharacterRunesDone, mSku);
	}
	private void __closeCharacterRunesDone()
	{
		close();
	}
	private void __upRuneTapped(string _runeSku)
	{
	}

	private void __configCallbacks()
	{
	}

	private void __onTappedElement(string _sku)
	{
		if (mGOCreatureHolder != null && mGOCreatureHolder.GetComponent<CreatureHolder>() != null)
		{
			// A creature already in the holder first has its list element set back to normal, and
			// the holder is cleared before the new creature is added.
			if (mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature)
			{
				__cancelCreature(mGOCreatureHolder.GetComponent<CreatureHolder>().Sku);
				mGOCreatureHolder.GetComponent<CreatureHolder>().unSetUp();
			}
			__addCreature(_sku);	
		}
	}

	private void onTappedElement(GameObject _picked)
	{
		if (mGOCreatureHolder != null && mGOCreatureHolder.GetComponent<CreatureHolder>() != null)
		{
			if (mGOLastPicked != null)
			{	
				// Turns off the glow of the previous card so only the newest pick glows.
				mGOLastPicked.GetComponent<ListCreatureCircularCard>().GlowEnabled = false;
			}
			__onTappedElement(_picked.GetComponent<ListCreatureCircularCard>().Sku);
			_picked.GetComponent<ListCreatureCircularCard>().State = EScrollListElementState.E_ACTIVE;
			_picked.GetComponent<ListCreatureCircularCard>().GlowEnabled = true;
			mGOLastPicked = _picked;	
		}
	}
	private void __all()
	{
		if (mScrollList != null)
		{
			mScrollList.clean();
		}
		// Any existing list is cleaned first, so repeated calls do not stack lists. Tapping an
		// element routes to onTappedElement.
		mScrollList = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, gameObject, false, true, false, string.Empty, "Box", new UIScrollListFilterClass[]{UIScrollListFilterClass.idObtainedAll(true, false, CreatureStats.eMode.E_ELEMENT_LEVEL, true, false, false, true, true, null)});
		mScrollList.setCallbackTapElement(onTappedElement);
		if (mGOCreatureHolder != null && mGOCreatureHolder.GetComponent<CreatureHolder>() != null && mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature)
		{
			// The current holder creature is queued for update to mark active, because its element
			// may not exist yet.
			mItemToDisable = mGOCreatureHolder.GetComponent<CreatureHolder>().Sku;
		}
	}
	private void __callbackWhenRuneSelected(string _runeSku, bool _fromLeft)
	{
		// Both side panels share this callback. The flag routes a left-panel pick to the ungraved
		// detail panel and a right-panel pick to the engraved one.
		if (_fromLeft)
		{
			if (mGOUngravedRunePanel != null)
			{
				mGOUngravedRunePanel.GetComponent<ScreenCharacterRunesUngravedRune>().setRuneSku(_runeSku);
			}
		}
		else
		{
			if (mGOEngravedRunePanel != null)
			{
				mGOEngravedRunePanel.GetComponent<ScreenCharacterRunesEngravedRune>().setRuneSku(_runeSku);
			}
		}
	}
	/// <summary>
	/// Rebuilds both rune lists and hides both detail panels. A reload always ends with no detail
	/// panel shown.
	/// </summary>
	private void __reload()
	{
		if (mGOLeftPanel != null)
		{
			mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>().reload();
		}
		if (mGORightPanel != null)
		{
			mGORightPanel.GetComponent<ScreenCharacterRunesRightPanel>().reload();
		}
		if (mGOUngravedRunePanel != null)
		{
			mGOUngravedRunePanel.GetComponent<ScreenCharacterRunesUngravedRune>().Visible = false;
		}
		if (mGOEngravedRunePanel != null)
		{
			mGOEngravedRunePanel.GetComponent<ScreenCharacterRunesEngravedRune>().Visible = false;
		}
	}
	private void __callbackWhenRuneUngrave(string _runeSku)
	{
		// Only changes state. The actual removal happens when that flow calls ungraveDone.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_RUNES_UNGRAVE, null, _runeSku);
	}
	public void ungraveDone(string _runeSku)
	{
		// Acts only if the holder has a creature and the sku is non-empty, obtained and currently
		// engraved. Otherwise nothing changes.
		if (mGORightPanel != null && mGORightPanel.GetComponent<ScreenCharacterRunesRightPanel>() != null && mGOCreatureHolder != null && mGOCreatureHolder.GetComponent<CreatureHolder>() != null && mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature && _runeSku != string.Empty && _runeSku != null && RuneManager.Instance.ObtainedRunesSkus.Contains(_runeSku) && CreatureManager.Instance.isRuneEngraved(_runeSku))
		{
			string creatureSku = mGOCreatureHolder.GetComponent<CreatureHolder>().Sku;
			CreatureData creatureData = CreatureManager.Instance.get(creatureSku);
			if (creatureData != null)
			{
				// Records the decouple and removes the rune from the creature data before
				// __reload, so the rebuilt lists show the rune as free.
				ManagerGameFlow.getThis().addActionCreatureRuneDecouple(_runeSku, creatureSku);
				creatureData.removeRuneSku(_runeSku);
				__reload();
				mGORightPanel.GetComponent<ScreenCharacterRunesRightPanel>().unselectAll();
				if (mGOEngravedRunePanel != null)
				{
					mGOEngravedRunePanel.GetComponent<ScreenCharacterRunesEngravedRune>().ungraved();
				}	
			}
		}
	}
	private void __callbackWhenRuneEngrave(string _runeSku)
	{
		// The mirror of ungraveDone's checks: the rune must be obtained and not yet engraved.
		if (mGOCreatureHolder != null && mGOCreatureHolder.GetComponent<CreatureHolder>() != null && mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature && _runeSku != string.Empty && _runeSku != null && RuneManager.Instance.ObtainedRunesSkus.Contains(_runeSku) && !CreatureManager.Instance.isRuneEngraved(_runeSku))
		{
			string creatureSku = mGOCreatureHolder.GetComponent<CreatureHolder>().Sku;
			CreatureData creatureData = CreatureManager.Instance.get(creatureSku);
			RuneManager.TRune rune = RuneManager.Instance.getRune(_runeSku);
			if (creatureData != null && rune != null)
			{	
				// Tracking runs before the shape check, so both the direct path and the destroy
				// path are tracked.
				TrackingStatesManager.TrackRuneAction(rune.Sku, TrackingStatesManager.eRuneAction.Install);
				
				// With two runes of this shape already on the creature, nothing is changed here.
				// For example, with A at position 0 and B at 1, engraving C moves to the destroy
				// state with (C, A, B, creature). Otherwise the coupling is recorded, the rune is
				// added, the ungraved panel is told it was engraved and the lists are reloaded.
				if (creatureData.countRunesByShape(rune.ShapeSku) == 2)
				{
					string runeToRemove = creatureData.getRuneByShapeAndPosition(rune.ShapeSku, 0);
					string runeToKeep = creatureData.getRuneByShapeAndPosition(rune.ShapeSku, 1);
					ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_RUNES_DESTROY, null, _runeSku , runeToRemove, runeToKeep, creatureSku);
				}
				else
				{
					ManagerGameFlow.getThis().addActionCreatureRuneCouple(_runeSku, creatureSku);
					creatureData.addRuneSku(_runeSku);
					engraved();
					__reload();
				}
			}
		}
	}
	private void __callbackWhenEngravedCloses()
	{
		// Clears the right-panel selection and resets the engraved detail panel, the same steps
		// ungraveDone and __addCreature run.
		if (mGORightPanel != null && mGORightPanel.GetComponent<ScreenCharacterRunesRightPanel>() != null)
		{
			mGORightPanel.GetComponent<ScreenCharacterRunesRightPanel>().unselectAll();
			if (mGOEngravedRunePanel != null)
			{
				mGOEngravedRunePanel.GetComponent<ScreenCharacterRunesEngravedRune>().ungraved();
			}			
		}
	}
	private void __callbackWhenUngravedCloses()
	{
		if (mGOLeftPanel != null && mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>() != null)
		{
			mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>().unselectAll();
		}		
	}
	private void __callbackWhenRuneSell(string _runeSku)
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_RUNES_SELL, null, _runeSku);
	}
	private void __callbackWhenPowerup(string _runeSku)
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_RUNES_POWER_UP, null, _runeSku);
	}

	#endregion
	
	#region Methods
	public void engraved()
	{
		if (mGOUngravedRunePanel != null)
		{
			mGOUngravedRunePanel.GetComponent<ScreenCharacterRunesUngravedRune>().engraved();
		}
	}
	public void reload()
	{
		__reload();
	}
	/// <summary>
	/// Refreshes only the two detail panels. The lists are not rebuilt, unlike reload.
	/// </summary>
	public void reloadFromPowerup()
	{
		if (mGOUngravedRunePanel != null)
		{
			mGOUngravedRunePanel.GetComponent<ScreenCharacterRunesUngravedRune>().refresh();
		}
		if (mGOEngravedRunePanel != null)
		{
			mGOEngravedRunePanel.GetComponent<ScreenCharacterRunesEngravedRune>().refresh();
		}
	}
	#endregion

	#region Logic
	private void __cancelCreature(string _sku, bool _holdingMouse = false)
	{
		// Sets the creature's list element back to normal so it no longer shows as picked.
		if (mScrollList != null)
		{
			mScrollList.setElementState(_sku, EScrollListElementState.E_NORMAL);	
		}
	}
	/// <summary>
	/// Needs mGOCreatureHolder to be set, which only configure does. The previous creature is
	/// cleared, the new one is set up, the right panel is pointed at it with its selection cleared,
	/// and then everything reloads.
	/// </summary>
	public void __addCreature(string _sku)
	{
		mSku = _sku;
		if (mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature)
		{
			__cancelCreature(mGOCreatureHolder.GetComponent<CreatureHolder>().Sku);
			mGOCreatureHolder.GetComponent<CreatureHolder>().unSetUp();
		}
		mGOCreatureHolder.GetComponent<CreatureHolder>().setUp(CreatureHolder.eMode.E_CHARACTER_MANAGEMENT_SCREEN, false, _sku, null, null, false, CreatureStats.eMode.E_CLASS_ELEMENT_LEVEL, "CharacterManagement");
		if (mGORightPanel != null)
		{
			mGORightPanel.GetComponent<ScreenCharacterRunesRightPanel>().setCreatureSku(_sku);
			mGORightPanel.GetComponent<ScreenCharacterRunesRightPanel>().unselectAll();
			if (mGOEngravedRunePanel != null)
			{
				mGOEngravedRunePanel.GetComponent<ScreenCharacterRunesEngravedRune>().ungraved();
			}
		}
		__reload();
	}
	public override void configure(string _params = "")
	{
		__setTitleTID("TID_TEAM_MANAGEMENT");
		__setBackButtonMode(IBackButton.eType.E_ARROW_BACK);
		// With null or empty params nothing is found or wired, and every panel field stays null.
		if (_params != string.Empty && _params != null)
		{	
			// The array is taken before holders are instantiated, so the new holder's own children
			// are not visited by this loop.
			Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
			foreach(Transform transform in transforms)
			{
				// Any child whose name starts with CreatureHolder gets a fresh holder prefab. If
				// several match, the field keeps the last one.
				if (transform.name.IndexOf("CreatureHolder") == 0)
				{
					mGOCreatureHolder = Instantiate(__getPrefab("UI/Prefabs/Screens & Popups/CreatureHolder"));
					mGOCreatureHolder.transform.SetParent(transform.transform, false);
				}
				else if (transform.name == "LeftPanel")
				{
					mGOLeftPanel = transform.gameObject;
					mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>().configure(__callbackWhenRuneSelected);
				}
				else if (transform.name == "RightPanel")
				{
					mGORightPanel = transform.gameObject;
					mGORightPanel.GetComponent<ScreenCharacterRunesRightPanel>().configure(__callbackWhenRuneSelected);
				}
				else if (transform.name == "UngravedRune")
				{
					mGOUngravedRunePanel = transform.gameObject;
					// Ungrave actions come only from the engraved panel, and engrave and sell only
					// from the ungraved panel. Power-up is wired to both.
					mGOUngravedRunePanel.GetComponent<ScreenCharacterRunesUngravedRune>().configure(__callbackWhenRuneEngrave, __callbackWhenUngravedCloses, __callbackWhenRuneSell, __callbackWhenPowerup);
					mGOUngravedRunePanel.GetComponent<ScreenCharacterRunesRunePanel>().configure();
				}
				else if (transform.name == "EngravedRune")
				{
					mGOEngravedRunePanel = transform.gameObject;
					mGOEngravedRunePanel.GetComponent<ScreenCharacterRunesEngravedRune>().configure(__callbackWhenRuneUngrave, __callbackWhenEngravedCloses, __callbackWhenPowerup);
					mGOEngravedRunePanel.GetComponent<ScreenCharacterRunesRunePanel>().configure();
				}
			}
			// params is the creature sku. It is both queued to show as active and loaded into the
			// holder.
			mItemToDisable = _params;
			mSku = _params;
			__all();
			__addCreature(_params);
			__reload();
		}
	}
	public override void update()
	{
		// Waits each frame until the list holds the element, because it may not exist right after
		// __all builds the list.
		if (mScrollList != null && mItemToDisable != string.Empty && mItemToDisable != null && mScrollList.existsElement(mItemToDisable))
		{
			mScrollList.setElementState(mItemToDisable, EScrollListElementState.E_ACTIVE);
			mItemToDisable = string.Empty;
		}
	}
	public override void translate()
	{
		// Only the left panel is asked to translate.
		if (mGOLeftPanel != null)
		{
			mGOLeftPanel.GetComponent<ScreenCharacterRunesLeftPanel>().translate();

		}
	}	

	#endregion
}
