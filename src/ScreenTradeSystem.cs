/*
 * Builds the trade screen: configure sets the title, creates two horizontal scroll boxes under
 * this screen's game object, hands each finished offer to creature holders, then calls __fill and
 * __fillFilters to populate the boxes for the current state. Received offers go into the "Scroll"
 * box and three filter entries go into the "FilterScroll" box. Each filter entry receives
 * applyFilter, which walks the filter box, activates the entries whose Type matches and resets the
 * others. translate passes through to every filter entry in the same box.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class ScreenTradeSystem : IScreen
{
	/// <summary>
	/// Only one state exists, and nothing in this class assigns mState, so it keeps its default
	/// value 0, which is E_VIEW_OFFERS.
	/// </summary>
	private enum eScreenState
	{
		E_VIEW_OFFERS = 0
	}

	private eScreenState mState;

	/// <summary>
	/// Both boxes stay null until configure creates them, which is why applyFilter, __fill and
	/// translate check them before use.
	/// </summary>
	private GameObject mOffersReceivedBox = null;
	private GameObject mOffersReceivedFilterBox = null;

	public ScreenTradeSystem()
	{
	}

	public override string NavBar
	{
		get { return "ScreenNavigationBar"; }
	}

	public override INavBar.eItem[] RightNavBarComponents
	{
		// A new array is built on every read, so callers can change it without affecting later
		// reads.
		get { return new INavBar.eItem[]{ INavBar.eItem.E_SHOP, INavBar.eItem.E_CURRENCY_HARD, INavBar.eItem.E_CURRENCY_SOFT }; }
	}

	public override INavBar.eItem[] LeftNavBarComponents
	{
		get { return new INavBar.eItem[]{ INavBar.eItem.E_BACK_BUTTON }; }
	}

	public override System.Action BackCallback
	{
		get { return __back; }
	}

	public override bool IsFullyLoaded
	{
		get { return true; }
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}

	private void __back()
	{
	}

	/// <summary>
	/// Every entry whose Type equals _type gets active(), so two entries of the same type would
	/// both be active, and all other entries get reset(). Children without a
	/// ScreenTradeSystemOffersFilter component are skipped.
	/// </summary>
	private void applyFilter(ScreenTradeSystemOffersFilter.eType _type)
	{
		// Apply filter to items.
		if (mOffersReceivedFilterBox != null && mOffersReceivedFilterBox.GetComponent<ScrollBox>() != null)
		{
			ScrollBox lScrollbox = mOffersReceivedFilterBox.GetComponent<ScrollBox>();
			for (int lFilterIndex = 0; lFilterIndex < lScrollbox.Count; lFilterIndex++)
			{
				GameObject lGOFilter = lScrollbox.getAt(lFilterIndex);
				if (lGOFilter != null && lGOFilter.GetComponent<ScreenTradeSystemOffersFilter>() != null)
				{
					if (lGOFilter.GetComponent<ScreenTradeSystemOffersFilter>().Type == _type)
					{
						lGOFilter.GetComponent<ScreenTradeSystemOffersFilter>().active();
					}
					else
					{
						lGOFilter.GetComponent<ScreenTradeSystemOffersFilter>().reset();
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds one trade item for each received offer, in index order, skipping null offers. For
	/// example, with CountOffersToReceive at 3 and the offer at index 1 null, two items are added.
	/// </summary>
	private void __fill()
	{
		switch (mState)
		{
			case eScreenState.E_VIEW_OFFERS:
			{
				if (mOffersReceivedBox != null)
				{
					ManagerTrades lManagerTrades = ManagerTrades.getThis();
					if (lManagerTrades != null)
					{
						int lMax = lManagerTrades.CountOffersToReceive;
						for (int lIndex = 0; lIndex < lMax; lIndex++)
						{
							ManagerTrades.TTradeOffer lTTradeOffer = ManagerTrades.getThis().getOfferToReceiveAt(lIndex);
							if (lTTradeOffer != null)
							{
								GameObject lGO = __getPrefab("UI/Screens/ScreenTradeSystem Items/ScreenTradeSystemTradeItem", true);
								if (lGO != null)
								{
									lGO = (GameObject)GameObject.Instantiate(lGO);
									// Only the game object is null-checked, so this relies on the
									// box created in configure carrying a ScrollBox component.
									mOffersReceivedBox.GetComponent<ScrollBox>().add(lGO, true);
									lGO.GetComponent<ScreenTradeSystemTradeItem>().configure(lTTradeOffer);
								}
							}
						}
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Adds the filter entries in a fixed order: recommended, rank, then time remaining. The third
	/// configure argument is true only for the recommended entry.
	/// </summary>
	private void __fillFilters()
	{
		switch (mState)
		{
			case eScreenState.E_VIEW_OFFERS:
			{
				// Unity's bool conversion here is false both for a null reference and for a
				// destroyed object.
				if (mOffersReceivedFilterBox)
				{
					GameObject lGO = __getPrefab("UI/Screens/ScreenTradeSystem Items/ScreenTradeSystemOffersFilter", true);
					if (lGO != null)
					{
						lGO = (GameObject)GameObject.Instantiate(lGO);
						mOffersReceivedFilterBox.GetComponent<ScrollBox>().add(lGO, true);
						lGO.GetComponent<ScreenTradeSystemOffersFilter>().configure(ScreenTradeSystemOffersFilter.eType.E_RECOMENDED, applyFilter, true);
					}

					lGO = __getPrefab("UI/Screens/ScreenTradeSystem Items/ScreenTradeSystemOffersFilter", true);
					if (lGO != null)
					{
						lGO = (GameObject)GameObject.Instantiate(lGO);
						mOffersReceivedFilterBox.GetComponent<ScrollBox>().add(lGO, true);
						lGO.GetComponent<ScreenTradeSystemOffersFilter>().configure(ScreenTradeSystemOffersFilter.eType.E_RANK, applyFilter, false);
					}

					lGO = __getPrefab("UI/Screens/ScreenTradeSystem Items/ScreenTradeSystemOffersFilter", true);
					if (lGO != null)
					{
						lGO = (GameObject)GameObject.Instantiate(lGO);
						mOffersReceivedFilterBox.GetComponent<ScrollBox>().add(lGO, true);
						lGO.GetComponent<ScreenTradeSystemOffersFilter>().configure(ScreenTradeSystemOffersFilter.eType.E_TIME_REMAINING, applyFilter, false);
					}
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// The boxes must be created before __fill and __fillFilters run, because both methods silently
	/// do nothing while the boxes are null.
	/// </summary>
	public override void configure(string _params = "")
	{
		__setTitleTID("TID_TRADE");
		mOffersReceivedBox = ScrollBox.create(false, true, false, gameObject, gameObject, "Scroll", ScrollBox.eScrollType.E_HORIZONTAL);
		mOffersReceivedFilterBox = ScrollBox.create(false, true, false, gameObject, gameObject, "FilterScroll", ScrollBox.eScrollType.E_HORIZONTAL);

		UIUtils.uiTrigger("OnViewOffersReceived");

		// Every descendant named "AnchorCreature" gets its own holder, and each holder is handed
		// the full list of finished offers.
		Transform[] lObjectsToFind = GetComponentsInChildren<Transform>();
		foreach (Transform lObjectToFind in lObjectsToFind)
		{
			// Fill creatures in done offers.
			if (lObjectToFind.name == "AnchorCreature")
			{
				GameObject lGO = __getPrefab("UI/Screens/ScreenTradeSystem Items/ScreenTradeSystemCreatureHolder", true);
				if (lGO != null)
				{
					lGO = (GameObject)GameObject.Instantiate(lGO);
					lGO.transform.SetParent(lObjectToFind,false);
					ManagerTrades lManagerTrades = ManagerTrades.getThis();
					if (lManagerTrades != null)
					{
						// Every done offer is passed to setUp on the same holder, one after
						// another.
						int lMax = lManagerTrades.CountOffersDone;
						for (int lIndex = 0; lIndex < lMax; lIndex++)
						{
							ManagerTrades.TTradeOffer lTTradeOffer = ManagerTrades.getThis().getOfferDoneAt(lIndex);
							if (lTTradeOffer != null)
							{
								lGO.GetComponent<ScreenTradeSystemCreatureHolder>().setUp(lTTradeOffer);
							}
						}
					}
				}
			}
		}

		__fill();
		__fillFilters();
	}
	
	public override void update()
	{
	}

	/// <summary>
	/// Refreshes text only on the filter entries; the trade items in the offers box are not touched
	/// here.
	/// </summary>
	public override void translate()
	{
		// Filters.
		if (mOffersReceivedFilterBox != null && mOffersReceivedFilterBox.GetComponent<ScrollBox>() != null)
		{
			ScrollBox lScrollbox = mOffersReceivedFilterBox.GetComponent<ScrollBox>();
			for (int lFilterIndex = 0; lFilterIndex < lScrollbox.Count; lFilterIndex++)
			{
				GameObject lGOFilter = lScrollbox.getAt(lFilterIndex);
				if (lGOFilter != null && lGOFilter.GetComponent<ScreenTradeSystemOffersFilter>() != null)
				{
					lGOFilter.GetComponent<ScreenTradeSystemOffersFilter>().translate();
				}
			}
		}
	}
}
