/*
 * Compares two owned creatures side by side. Each side has a creature holder and a spells panel,
 * both sides feed one shared central stats panel, and a horizontal list of all obtained creatures
 * supplies the candidates. Tapping an enabled card fills the right holder first and the left one
 * only while the right is taken. Tapping a disabled card whose sku sits in a holder cancels that
 * holder. Adding a creature marks its card active, and each holder's remove callback sets the card
 * back to normal and resets that side of the central panel. configure must run first, because it
 * creates the holders and spells panels that the add and remove methods use without null checks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScreenCharacterCompare : IScreen
{
	private GameObject mGOCreatureHolderLeft = null;
	private GameObject mGOCreatureHolderRight = null;
	private GameObject mGOSpellsAnchorLeft = null;
	private GameObject mGOSpellsAnchorRight = null;
	private GameObject mGOSpellsTooltipAnchorLeft = null;
	private GameObject mGOSpellsTooltipAnchorRight = null;
	private GameObject mGOSwitch = null;
	private GameObject mGOCentralPanel= null;

	/// <summary>
	/// Single list of obtained creatures, built once by __all during configure.
	/// </summary>
	private UIScrollList mScrollList = null;

	/// <summary>
	/// Skus whose list cards still need to be set active. A list element may not exist yet, so
	/// update retries each frame until existsElement finds it, then sets the field to "". Both null
	/// and "" mean nothing is pending.
	/// </summary>
	private string mItemToDisableLeft = null;
	private string mItemToDisableRight = null;

	public override string NavBar { get { return "ScreenNavigationBar"; } }

	public override INavBar.eItem[] RightNavBarComponents
	{
		get
		{
			return new INavBar.eItem[] { INavBar.eItem.E_HOME, INavBar.eItem.E_CURRENCY_HARD, INavBar.eItem.E_CURRENCY_SOFT,};
		}
	}

	public override INavBar.eItem[] LeftNavBarComponents
	{
		get
		{
			return new INavBar.eItem[] { INavBar.eItem.E_BACK_BUTTON };
		}
	}

	public override System.Action BackCallback { get { return __closeCharacterManagementCompare; } }

    public override bool IsFullyLoaded
    {
        get
        {
            // Loading is finished only when the list is loaded, or no list exists, and both
            // holders exist and report loaded. A missing holder or a missing CreatureHolder
            // component keeps this false.
            return
				   (mScrollList != null ? mScrollList.Loaded : true) &&
				mGOCreatureHolderLeft != null && mGOCreatureHolderLeft.GetComponent<CreatureHolder>() != null && mGOCreatureHolderLeft.GetComponent<CreatureHolder>().IsFullyLoaded
				&& mGOCreatureHolderRight != null && mGOCreatureHolderRight.GetComponent<CreatureHolder>() != null && mGOCreatureHolderRight.GetComponent<CreatureHolder>().IsFullyLoaded;
        }
    }

    #region callbacks

    /// <summary>
    /// The sku passed to configure, handed back to character management on back; it stays null when
    /// configure got no sku.
    /// </summary>
    private string mSku = null;

	private void __closeCharacterManagementCompare()
	{
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT, __closeCharacterManagementCompareDone, mSku);
	}

	private void __closeCharacterManagementCompareDone()
	{
        close();
	}

    #endregion

	private void __configCallbacks()
	{
		// Picking, tapping and tapping a disabled element each have their own handler, so card
		// state logic stays separate from holder logic.
		mScrollList.setCallbackPickElements(onPickedElement);
		mScrollList.setCallbackTapElement(onTappedElement);
		mScrollList.setCallbackTapDisabledElement(onTappedDisabledElement);
	}

	private void __all()
	{
		if (mScrollList != null)
		{
			mScrollList.clean();
		}

        // Built with the E_ELEMENT_LEVEL stats mode and an idObtainedAll filter; the remaining
        // flags are passed as they stand.
        mScrollList = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, gameObject, false, true, false, "", "Box",
		                               new UIScrollListFilterClass[]
		                               {
			UIScrollListFilterClass.idObtainedAll(true, false, CreatureStats.eMode.E_ELEMENT_LEVEL, false, false, false, true, true)
		                               }
		);
        __configCallbacks();

		// If a holder already holds a creature, its sku is queued so update activates that card
		// once the new list contains it.
		if (mGOCreatureHolderLeft != null && mGOCreatureHolderLeft.GetComponent<CreatureHolder>() != null && mGOCreatureHolderLeft.GetComponent<CreatureHolder>().HasCreature)
		{
			mItemToDisableLeft = mGOCreatureHolderLeft.GetComponent<CreatureHolder>().Sku;
		}
		if (mGOCreatureHolderRight != null && mGOCreatureHolderRight.GetComponent<CreatureHolder>() != null && mGOCreatureHolderRight.GetComponent<CreatureHolder>().HasCreature)
		{
			mItemToDisableRight = mGOCreatureHolderRight.GetComponent<CreatureHolder>().Sku;
		}

	}

	private void onPickedElement(GameObject _picked, GameObject _src)
	{
		// Both holder drop areas are re-enabled. The picked card becomes active, and the source
		// card glows and stops taking input.
		__setHoldersEnabled(true);
        _picked.GetComponent<ListCreatureCircularCard>().State = EScrollListElementState.E_ACTIVE;
        _src.GetComponent<ListCreatureCircularCard>().GlowEnabled = true;
        _src.GetComponent <ListCreatureCircularCard>().Interactable = false;
	}



    /// <summary>
    /// Replaces whatever the left holder shows: the old card is set back to normal and the holder
    /// is emptied before __addCreatureLeft fills it. Does nothing if the left holder or its
    /// component is missing.
    /// </summary>
    private void __onTappedElementLeft(string _sku)
    {
        if (mGOCreatureHolderLeft != null && mGOCreatureHolderLeft.GetComponent<CreatureHolder>() != null)
        {
            if (mGOCreatureHolderLeft.GetComponent<CreatureHolder>().HasCreature)
            {
				__cancelCreature(mGOCreatureHolderLeft.GetComponent<CreatureHolder>().Sku, false);
				mGOCreatureHolderLeft.GetComponent<CreatureHolder>().unSetUp();
            }
            __addCreatureLeft(_sku);
        }
    }

    private void __onTappedElementRight(string _sku)
    {
        if (mGOCreatureHolderRight != null && mGOCreatureHolderRight.GetComponent<CreatureHolder>() != null)
        {
            if (mGOCreatureHolderRight.GetComponent<CreatureHolder>().HasCreature)
            {
				__cancelCreature(mGOCreatureHolderRight.GetComponent<CreatureHolder>().Sku, false);
                mGOCreatureHolderRight.GetComponent<CreatureHolder>().unSetUp();                
            }
            __addCreatureRight(_sku);
        }
    }

	/// <summary>
	/// The right slot wins: with both slots empty the creature goes right; with only the right
	/// filled it goes left; with both filled the tap is ignored. For example, a first tap on sku A
	/// fills the right, a tap on B fills the left, and a third tap does nothing until one side is
	/// removed.
	/// </summary>
	private void onTappedElement(GameObject _picked)
	{
		if (mGOCreatureHolderRight != null && mGOCreatureHolderRight.GetComponent<CreatureHolder>() != null && !mGOCreatureHolderRight.GetComponent<CreatureHolder>().HasCreature)
		{
			__onTappedElementRight(_picked.GetComponent<ListCreatureCircularCard>().Sku);
            _picked.GetComponent<ListCreatureCircularCard>().State = EScrollListElementState.E_ACTIVE;
		}
		else if (mGOCreatureHolderLeft != null && mGOCreatureHolderLeft.GetComponent<CreatureHolder>() != null && !mGOCreatureHolderLeft.GetComponent<CreatureHolder>().HasCreature)
		{
			__onTappedElementLeft(_picked.GetComponent<ListCreatureCircularCard>().Sku);
            _picked.GetComponent<ListCreatureCircularCard>().State = EScrollListElementState.E_ACTIVE;
		}

	}

	/// <summary>
	/// Cards without a ListCreatureCircularCard are ignored. The right holder is checked first, so
	/// when both holders hold the same sku only the right one is cancelled.
	/// </summary>
	private void onTappedDisabledElement(GameObject _picked)
    {
        if (_picked.GetComponent<ListCreatureCircularCard>() == null)
        {
            return;
        }
        if (mGOCreatureHolderRight != null && mGOCreatureHolderRight.GetComponent<CreatureHolder>() != null && mGOCreatureHolderRight.GetComponent<CreatureHolder>().HasCreature &&
                    mGOCreatureHolderRight.GetComponent<CreatureHolder>().Sku == _picked.GetComponent<ListCreatureCircularCard>().Sku)
        {
            mGOCreatureHolderRight.GetComponent<CreatureHolder>().cancel();
        }
        else if (mGOCreatureHolderLeft != null && mGOCreatureHolderLeft.GetComponent<CreatureHolder>() != null && mGOCreatureHolderLeft.GetComponent<CreatureHolder>().HasCreature &&
            mGOCreatureHolderLeft.GetComponent<CreatureHolder>().Sku == _picked.GetComponent<ListCreatureCircularCard>().Sku)
        {
            mGOCreatureHolderLeft.GetComponent<CreatureHolder>().cancel();
        }
    }


    /// <summary>
    /// A missing holder or component is skipped, so this is harmless before configure has created
    /// the holders.
    /// </summary>
    private void __setHoldersEnabled(bool _enabled)
    {
        if (mGOCreatureHolderLeft != null && mGOCreatureHolderLeft.GetComponent<CreatureHolder>() != null)
        {
			mGOCreatureHolderLeft.GetComponent<CreatureHolder>().setAreaEnabled(_enabled);
        }
        if (mGOCreatureHolderRight != null && mGOCreatureHolderRight.GetComponent<CreatureHolder>() != null)
        {
			mGOCreatureHolderRight.GetComponent<CreatureHolder>().setAreaEnabled(_enabled);
        }
    }


	/// <summary>
	/// Registered as the left holder's remove callback in __addCreatureLeft. The removed card goes
	/// back to normal, the left spells are cleared, and the holder is emptied if it still holds a
	/// creature. The left side of the central panel (_primary false) is then reset.
	/// </summary>
	public void __removeLeft(string _sku, bool _holdingMouse)
    {
        mScrollList.setElementState(_sku, EScrollListElementState.E_NORMAL);
		mGOSpellsAnchorLeft.GetComponent<CreatureSpellsPanel>().clear();

        if (mGOCreatureHolderLeft.GetComponent<CreatureHolder>().HasCreature)
        {
			__cancelCreature(mGOCreatureHolderLeft.GetComponent<CreatureHolder>().Sku, false);
            mGOCreatureHolderLeft.GetComponent<CreatureHolder>().unSetUp();
		}
		// Any left sku still waiting in the queue is set to normal if it is now in the list.
		if (mItemToDisableLeft != "" && mItemToDisableLeft != null && mScrollList.existsElement(mItemToDisableLeft))
        {
			mScrollList.setElementState(mItemToDisableLeft, EScrollListElementState.E_NORMAL);
		}



		if (mGOCentralPanel != null && mGOCentralPanel.GetComponent<ScreenCharacterCompareCentralPanel>() != null)
		{
			mGOCentralPanel.GetComponent<ScreenCharacterCompareCentralPanel>().resetCreatureSku(false);
		}
    }

    /// <summary>
    /// A creature already on the left is released first: its card goes normal, the holder is
    /// emptied and its spells are cleared. The holder is then set up with __removeLeft as its
    /// remove callback, in character-compare mode with class-element-level stats.
    /// </summary>
    public void __addCreatureLeft(string _sku)
    {
        if (mGOCreatureHolderLeft.GetComponent<CreatureHolder>().HasCreature)
        {
			__cancelCreature(mGOCreatureHolderLeft.GetComponent<CreatureHolder>().Sku, false);
            mGOCreatureHolderLeft.GetComponent<CreatureHolder>().unSetUp();
			mGOSpellsAnchorLeft.GetComponent<CreatureSpellsPanel>().clear();
		}
        mGOCreatureHolderLeft.GetComponent<CreatureHolder>().setUp(CreatureHolder.eMode.E_CHARACTER_COMPARE_SCREEN, false, _sku, __removeLeft,null, true, CreatureStats.eMode.E_CLASS_ELEMENT_LEVEL, "CharacterCompare");
		mGOSpellsAnchorLeft.GetComponent<CreatureSpellsPanel>().setUp(_sku, mGOSpellsTooltipAnchorLeft);

		if (mGOCentralPanel != null && mGOCentralPanel.GetComponent<ScreenCharacterCompareCentralPanel>() != null)
		{
			mGOCentralPanel.GetComponent<ScreenCharacterCompareCentralPanel>().setCreatureSku(_sku,false);
			// The left side marks its own card active here, and only when the central panel is
			// present. __addCreatureRight leaves card state to its callers.
			mScrollList.setElementState(_sku, EScrollListElementState.E_ACTIVE);		
		}

		// The queue is cleared so update cannot activate a card for an earlier left creature.
		mItemToDisableLeft = "";
    }




	/// <summary>
	/// Mirror of __removeLeft for the right side. The central panel is reset with _primary true,
	/// the flag the right side uses throughout.
	/// </summary>
	public void __removeRight(string _sku, bool _holdingMouse)
    {
        mScrollList.setElementState(_sku, EScrollListElementState.E_NORMAL);
		mGOSpellsAnchorRight.GetComponent<CreatureSpellsPanel>().clear();

		if (mGOCreatureHolderRight.GetComponent<CreatureHolder>().HasCreature)
        {
			__cancelCreature(mGOCreatureHolderRight.GetComponent<CreatureHolder>().Sku, false);
			mGOCreatureHolderRight.GetComponent<CreatureHolder>().unSetUp();
		}
		if (mItemToDisableRight != "" && mItemToDisableRight != null && mScrollList.existsElement(mItemToDisableRight))
        {
			mScrollList.setElementState(mItemToDisableRight, EScrollListElementState.E_NORMAL);
		}


		if (mGOCentralPanel != null && mGOCentralPanel.GetComponent<ScreenCharacterCompareCentralPanel>() != null)
		{
			mGOCentralPanel.GetComponent<ScreenCharacterCompareCentralPanel>().resetCreatureSku(true);
		}
    }

	/// <summary>
	/// Mirror of __addCreatureLeft for the right side. Unlike the left version it does not set the
	/// list card active.
	/// </summary>
	public void __addCreatureRight(string _sku)
    {
		if (mGOCreatureHolderRight.GetComponent<CreatureHolder>().HasCreature)
        {
			__cancelCreature(mGOCreatureHolderRight.GetComponent<CreatureHolder>().Sku, false);
			mGOCreatureHolderRight.GetComponent<CreatureHolder>().unSetUp();
			mGOSpellsAnchorRight.GetComponent<CreatureSpellsPanel>().clear();
		}
		mGOCreatureHolderRight.GetComponent<CreatureHolder>().setUp(CreatureHolder.eMode.E_CHARACTER_COMPARE_SCREEN, false, _sku, __removeRight, null, true, CreatureStats.eMode.E_CLASS_ELEMENT_LEVEL, "CharacterCompare");
		mGOSpellsAnchorRight.GetComponent<CreatureSpellsPanel>().setUp(_sku, mGOSpellsTooltipAnchorRight);

		if (mGOCentralPanel != null && mGOCentralPanel.GetComponent<ScreenCharacterCompareCentralPanel>() != null)
		{
			mGOCentralPanel.GetComponent<ScreenCharacterCompareCentralPanel>().setCreatureSku(_sku,true);
		}

		// configure puts the sku back into this field right after this call, so an initial
		// creature's card is still activated by update.
		mItemToDisableRight = "";
    }

    /// <summary>
    /// Only sets the card back to normal; the holder itself is emptied by the caller. A null list
    /// is skipped.
    /// </summary>
    private void __cancelCreature(string _sku, bool _holdingMouse)
    {    
        if (mScrollList != null)
        {
            mScrollList.setElementState(_sku, EScrollListElementState.E_NORMAL);
        }
    }



    /// <summary>
    /// Scans every child by name and builds each part under its anchor. A name that appears more
    /// than once replaces the earlier reference, and a missing anchor leaves its field null.
    /// </summary>
    public override void configure(string _params = "")
    {
        __setTitleTID("TID_TEAM_MANAGEMENT");

        Transform[] components = gameObject.GetComponentsInChildren<Transform>();

        for (int i = 0; i < components.Length; i++)
        {
            //setting the creature holder ************
            if (components[i].name == "CreatureHolder")
            {
                mGOCreatureHolderLeft = GameObject.Instantiate(__getPrefab("UI/Prefabs/Screens & Popups/CreatureHolder"));
                // SetParent with worldPositionStays false keeps the prefab's local layout under
                // the anchor.
                mGOCreatureHolderLeft.transform.SetParent(components[i].transform, false);
            }

			//setting the creature holder ************
			else if (components[i].name == "CreatureHolderCompare")
			{
				mGOCreatureHolderRight = GameObject.Instantiate(__getPrefab("UI/Prefabs/Screens & Popups/CreatureHolder"));
				mGOCreatureHolderRight.transform.SetParent(components[i].transform, false);
			}

			else if (components[i].name == "CenterPanel")
			{
				mGOCentralPanel = components[i].gameObject;
				// The central panel's stat panels are built here, before any creature is added.
				mGOCentralPanel.GetComponent<ScreenCharacterCompareCentralPanel>().configure();
			}
			else if (components[i].name == "SpellsAnchorLeft")
			{
				mGOSpellsAnchorLeft = GameObject.Instantiate(__getPrefab("UI/Prefabs/Panels/CreatureSpellsPanel"));
				// This SetParent keeps world position, so local position, scale and rotation are
				// reset by hand to sit the panel on the anchor.
				mGOSpellsAnchorLeft.transform.SetParent(components[i]);
				mGOSpellsAnchorLeft.transform.localPosition = Vector3.zero;
				mGOSpellsAnchorLeft.transform.localScale = Vector3.one;
				mGOSpellsAnchorLeft.transform.localRotation = Quaternion.identity;
			}
			else if (components[i].name == "SpellsAnchorRight")
			{
				mGOSpellsAnchorRight = GameObject.Instantiate(__getPrefab("UI/Prefabs/Panels/CreatureSpellsPanel"));
				mGOSpellsAnchorRight.transform.SetParent(components[i]);
				mGOSpellsAnchorRight.transform.localPosition = Vector3.zero;
				mGOSpellsAnchorRight.transform.localScale = Vector3.one;
				mGOSpellsAnchorRight.transform.localRotation = Quaternion.identity;
			}

			else if (components[i].name == "SpellsTooltipAnchorRight")
			{
				mGOSpellsTooltipAnchorRight = components[i].gameObject;
			}
			else if (components[i].name == "SpellsTooltipAnchorLeft")
			{
				mGOSpellsTooltipAnchorLeft = components[i].gameObject;
			}
		}

		// Runs after the scan because __all reads the holders; at this point they are empty, so
		// nothing is queued yet.
		__all();

        __setBackButtonMode(IBackButton.eType.E_ARROW_BACK);

        // Given a non-empty sku, for example "x", the creature is shown on the right and mSku is
        // set to "x" for the back call. The right queue is set to "x" after __addCreatureRight has
        // cleared it, so update activates the card once the list holds it.
        if (_params != "")
        {
			mSku = _params;
            __addCreatureRight(_params);
            mItemToDisableRight = _params;
        }
    }

    /// <summary>
    /// Drains the two queues. Each sku is applied once, as soon as its card exists, and then
    /// cleared.
    /// </summary>
    public override void update()
    {
		if (mScrollList != null)
		{
			if (mItemToDisableLeft != "" && mItemToDisableLeft != null && mScrollList.existsElement(mItemToDisableLeft))
			{
				mScrollList.setElementState(mItemToDisableLeft, EScrollListElementState.E_ACTIVE);
				mItemToDisableLeft	= "";
			}
			if (mItemToDisableRight != "" && mItemToDisableRight != null && mScrollList.existsElement(mItemToDisableRight))
			{
				mScrollList.setElementState(mItemToDisableRight, EScrollListElementState.E_ACTIVE);
				mItemToDisableRight	= "";
			}
		}
    }

    public override void translate()
    {
        if (mGOSwitch != null && mGOSwitch.GetComponent<CreaturesSwitch>() != null)
        {
            mGOSwitch.GetComponent<CreaturesSwitch>().translate();
        }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }
}
