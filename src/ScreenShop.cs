/*
 * Shop screen that switches between tabbed product lists and a coming-soon panel, and refreshes
 * other open screens when it closes. configure finds the panels and the button group by child
 * name, then selects tab 1 through fill. fill either hands the tab to the ButtonGroup, which was
 * built with __fill as its callback, or calls __fill directly. __fill decides whether to rebuild,
 * picks __setList or __setComingSoon, and counts a store visit. __setList discards both scroll
 * lists and creates new ones, so mScrollList and mScrollListCurrencies are replaced on every list
 * rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

///////
public class ScreenShop : IScreen
{
    // VARS
    GameObject mGOTabLists;
    GameObject mGOTabComingSoon;
	GameObject mGOButtonTab1;
	GameObject mGOButtonTab2;
	GameObject mGOButtonTab3;
	GameObject mGOButtonTab4;

    UIScrollList mScrollList;
    UIScrollList mScrollListCurrencies;
    ButtonGroup mButtonGroup;
    /// <summary>
    /// Last tab handled by __fill; -1 matches no tab, so the first __fill call always builds
    /// content even without _force.
    /// </summary>
    int mSelectedTab = -1;

    ////////////////////////////////////////
    // GET/SET
    public override string NavBar
    {
        get { return "ScreenNavigationBar"; }
    }
    public override INavBar.eItem[] RightNavBarComponents
    {
        get { return null; }
    }
    public override INavBar.eItem[] LeftNavBarComponents
    {
        get { return new INavBar.eItem[] { INavBar.eItem.E_BACK_BUTTON }; }
    }
    public override System.Action BackCallback
    {
        get { return __closeShop; }
    }
    public override bool IsFullyLoaded
    {
        // Reports the product list's load state whenever it exists and ignores the currencies
        // list; the currencies list only counts when the product list is null, and with neither
        // list the screen counts as loaded.
        get { return mScrollList != null ? mScrollList.Loaded : mScrollListCurrencies != null ? mScrollListCurrencies.Loaded : true; }
    }
    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get { return ManagerBack.eBackSecondaryAction.E_NONE; }
    }

    ////////////////////////////////////////
    // ACTIONS
    void __closeShop()
    {
        // The inbox trigger and close() run only when the game flow accepts closing the shop; the
        // screen refreshes below run either way.
        if (ManagerGameFlow.getThis().closeShop())
        {
			// Trigger Inbox
			if (InboxManager.Instance.Timer != null)
			{
				InboxManager.Instance.Timer.needCallInbox();
				InboxManager.Instance.Timer.callInbox();
			}
        
            close();            
        }

        // Screens showing shop-dependent content are refreshed if present: the gatcha scroll list
        // and the loot of both map detail screens. Each step tolerates a missing GameObject or
        // component.
        if(ScreenManager.Instance.exists("Gatcha"))
        {
            GameObject lGo = ScreenManager.Instance.enqueue("Gatcha");
            if(lGo != null)
            {
                ScreenGatcha lScreenGatcha = lGo.GetComponent<ScreenGatcha>();
                if(lScreenGatcha != null)
                {
                    lScreenGatcha.recreateScrollList();
                }
            }
        }

        if(ScreenManager.Instance.exists("MapDetail"))
        {
            GameObject lGo = ScreenManager.Instance.enqueue("MapDetail");
            if(lGo != null)
            {
                ScreenMapDetail lScreenMapDetail = lGo.GetComponent<ScreenMapDetail>();
                if(lScreenMapDetail != null)
                {
                    lScreenMapDetail.reloadMapLoot();
                }
            }
        }
        
        if(ScreenManager.Instance.exists("MapSDDetail"))
        {
            GameObject lGo = ScreenManager.Instance.enqueue("MapSDDetail");
            if(lGo != null)
            {
                ScreenMapSDDetail lScreenMapSDDetail = lGo.GetComponent<ScreenMapSDDetail>();
                if(lScreenMapSDDetail != null)
                {
                    lScreenMapSDDetail.reloadMapLoot();
                }
            }
        }
    }

    void __setList(int _tab)
	{
        // Both panels must have been found by configure; otherwise nothing is shown, hidden or
        // rebuilt.
        if (mGOTabLists != null && mGOTabComingSoon != null)
        {
			// Show lists
			mGOTabLists.GetComponent<CanvasGroup>().alpha            = 1.0f;
			mGOTabLists.GetComponent<CanvasGroup>().interactable     = true;
            mGOTabLists.GetComponent<CanvasGroup>().blocksRaycasts   = true; 
            
			// Hide comingsoon
			mGOTabComingSoon.GetComponent<CanvasGroup>().alpha          = 0.0f;
			mGOTabComingSoon.GetComponent<CanvasGroup>().interactable   = false;
			mGOTabComingSoon.GetComponent<CanvasGroup>().blocksRaycasts = false;

			// Both existing lists are cleaned before their fields are overwritten with new
			// instances.
			if (mScrollList != null)
				mScrollList.clean();

			if (mScrollListCurrencies != null)
				mScrollListCurrencies.clean();
			
			// Filtered by shop id _tab + 1, so __fill's tab 0 reads shop 1 and the default tab 1
			// reads shop 2.
			mScrollList = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL,
										   base.gameObject,
										   false, // No repeat infinite
										   true,  // Open in center
										   false, //infinite loop
					                       "",
										   "Scroll",
										   new UIScrollListFilterClass[]
										   {
												UIScrollListFilterClass.idShop(_tab + 1)
										   });

			// The currencies list uses the same filter for every tab, yet it is rebuilt with the
			// product list each time.
			mScrollListCurrencies = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL,
								                     base.gameObject,
								                     false, // No repeat infinite
		                                             true,  // Open in center
		                                             false, //infinite loop
					                                 "",
		                                             "CurrenciesScroll",
		                                             new UIScrollListFilterClass[]
		                                             {
							                                UIScrollListFilterClass.idShopCurrencies()
		                                             });
			
			// Only the product list turns off CalculateAlpha; the currencies list keeps its
			// default.
			mScrollList.Box.CalculateAlpha = false;
        }
    }

    void __setComingSoon()
    {
        if(mGOTabLists != null && mGOTabComingSoon != null)
        {
			// Hide lists
			mGOTabLists.GetComponent<CanvasGroup>().alpha = 0.0f;
			mGOTabLists.GetComponent<CanvasGroup>().interactable = false;
            mGOTabLists.GetComponent<CanvasGroup>().blocksRaycasts = false; 
            
			// Show comingsoon
			mGOTabComingSoon.GetComponent<CanvasGroup>().alpha = 1.0f;
			mGOTabComingSoon.GetComponent<CanvasGroup>().interactable = true;
			mGOTabComingSoon.GetComponent<CanvasGroup>().blocksRaycasts = true;

			// Only the product list is cleaned here; the currencies list keeps its contents.
			if (mScrollList != null)
            	mScrollList.clean();
        }
    }

    /// <summary>
    /// Enables its own tab button and disables the other three, then builds the list for tab 1
    /// (shop id 2); __tab2 and __tab3 follow the same pattern, and __tab4 shows the coming-soon
    /// panel instead.
    /// </summary>
    void __tab1()
	{
        UIUtils.enableButton(mGOButtonTab1, true);
		UIUtils.enableButton(mGOButtonTab2, false);
		UIUtils.enableButton(mGOButtonTab3, false);
		UIUtils.enableButton(mGOButtonTab4, false);
        __setList(1);
    }

	void __tab2()
	{
		UIUtils.enableButton(mGOButtonTab1, false);
		UIUtils.enableButton(mGOButtonTab2, true);
        UIUtils.enableButton(mGOButtonTab3, false);
		UIUtils.enableButton(mGOButtonTab4, false);
        __setList(2);
	}

	void __tab3()
	{
		UIUtils.enableButton(mGOButtonTab1, false);
		UIUtils.enableButton(mGOButtonTab2, false);
        UIUtils.enableButton(mGOButtonTab3, true);
		UIUtils.enableButton(mGOButtonTab4, false);
		__setList(3);
	}

	void __tab4()
	{
		UIUtils.enableButton(mGOButtonTab1, false);
		UIUtils.enableButton(mGOButtonTab2, false);
        UIUtils.enableButton(mGOButtonTab3, false);
		UIUtils.enableButton(mGOButtonTab4, true);
        __setComingSoon();       
	}

    public void refresh()
    {
        // Re-runs the current tab with _force set. When a ButtonGroup exists, fill hands only the
        // tab index to it, and the force flag is not passed along.
        fill(mSelectedTab, true);
    }

	private void __fill(int _tab, bool _force)
    {
        // A repeated tab is skipped unless forced, so the scroll lists are not rebuilt needlessly.
        if (mSelectedTab != _tab || _force)
        {
            mSelectedTab = _tab;

            if (_tab == 0 || _tab == 1 || _tab == 2)
            {
                __setList(_tab);
            }
            else if (_tab == 3)
            {
                __setComingSoon();
            }
            else
            {
                // Any other value, e.g. 7, falls back to tab 0 and stores 0 as the selection.
                mSelectedTab = 0;
                __setList(0);
            }
        }

        // Stats
        if(_tab == 0 || _tab == 1)
        {
            // Visits are counted on every call, even when nothing was rebuilt, and they use the
            // requested _tab. Tabs 0 and 1 increment PStore_Visits, tab 2 increments
            // SStore_Visits, and tab 3 or an out-of-range value counts nothing.
            TrackingStatesManager.Instance.incPersistedValue(TrackingStatesManager.ePersistedValue.PStore_Visits);       
        }
        else if(_tab == 2)
        {
            TrackingStatesManager.Instance.incPersistedValue(TrackingStatesManager.ePersistedValue.SStore_Visits);
        }
    }

    public void fill(int _tab, bool _force = false)
    {
        if(mButtonGroup != null)
        {
            // With a group present, the tab goes through forceClick so that the group's selected
            // button stays in step.
            mButtonGroup.forceClick(_tab);   
        }
        else
        {
            __fill(_tab, _force);
        }
	}

	// METHODS
	public override void configure(string _params = "")
	{
		__setTitleTID("TID_SHOP");
		
		// Tabs
		Transform[] lTransforms = gameObject.transform.GetComponentsInChildren<Transform>();

		// Get tabs
		foreach (Transform transform in lTransforms)
		{
			// Names must match exactly. A later child with the same name overwrites an earlier
			// match.
			if (transform.name.Equals("List"))
				mGOTabLists = transform.gameObject;
			else if (transform.name.Equals("PvpComingSoon"))
				mGOTabComingSoon = transform.gameObject;
            else if (transform.name.Equals("ButtonGroup"))
            {
                // Created before the default fill below, so the initial tab is routed through the
                // group.
                mButtonGroup = new ButtonGroup(__fill, transform.gameObject);
            }
		}

		// default sc tab
        fill(1);

        __setBackButtonMode(IBackButton.eType.E_ARROW_BACK);
		translate();
	}

	public override void update()
	{
	}
	
	public override void translate()
	{
		// Only the product list is retranslated.
		if (mScrollList != null)
		{
			mScrollList.translate();                
		}
	}
}
