using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// Displays the possible lottery rewards
public class UIScrollListFilterTypeLotteryLoot : IUIScrollListFilterType
{
	//---------------------------------------------------------------------------------------------
	// Members
	//---------------------------------------------------------------------------------------------

	//< Script that configures popup tooltips
	private GameObject mGOTooltipAnchor = null;

	//---------------------------------------------------------------------------------------------
	// Public methods
	//---------------------------------------------------------------------------------------------

	/// Constructor
	private UIScrollListFilterTypeLotteryLoot()
	{

	}

	/// Constructor
	/// <param name="_goTooltipAnchor">Anchor that will make the popups be shown in the correct scope</param>
	public UIScrollListFilterTypeLotteryLoot(GameObject _goTooltipAnchor)
	{
		// The anchor is kept so that reward popups open in the caller's scope.
		mGOTooltipAnchor = _goTooltipAnchor;
	}

	//---------------------------------------------------------------------------------------------
	// Inherited methods
	//---------------------------------------------------------------------------------------------

	/// <summary>
	/// Fill the specified _box with elements using _selected as the selected filter
	/// </summary>
	/// <param name="_box">The scroll box to fill with elements</param>
	/// <param name="_selected">Selected filter</param>
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		// The loaded flag stays false until the fixed reward list has been added.
		mSelected 	= _selected;
		mLoaded 	= false;

		if (_box != null)
		{
			// This is a fixed showcase list with one of each kind, every amount set to 1, and the
			// box shows them in this order.
			List<IProcessedReward> lRewards = new List<IProcessedReward>();
			lRewards.Add(new TProcessedRewardEnergy(1));
			lRewards.Add(new TProcessedRewardSC(1));
			lRewards.Add(new TProcessedRewardHC(1));
			// The chest sku is fetched from the gatcha manager each time the list is filled, not
			// stored.
			lRewards.Add(new TProcessedRewardGatchaChest(1, GatchaManager.Instance.getChestSku(GatchaManager.eRewardSize.E_SMALL)));
			// There is one potion entry per size, small through big.
			lRewards.Add(new TProcessedRewardPotion(1, PotionsManager.eSize.E_SMALL));
			lRewards.Add(new TProcessedRewardPotion(1, PotionsManager.eSize.E_MEDIUM));
			lRewards.Add(new TProcessedRewardPotion(1, PotionsManager.eSize.E_BIG));
			lRewards.Add(new TProcessedRewardInstantTicket(1));
			lRewards.Add(new TProcessedRewardBook(1));
			// The grid-with-name layout is used so that each possible reward is labelled.
			UIRewardsHelper.addRewardsToBox(_box, lRewards, UIRewardsHelper.eUIType.E_GRID_NAME, mGOTooltipAnchor);
		}

		// This is set even when the box is null.
		mLoaded = true;

		yield return null;
	}
		
	/// Recreates _go element with its parameters
	public override void recreateElement(GameObject _go, ScrollBox _box)
	{
	}

	/// Sets the _go element _enabled flag
	public override void setElementEnabled(string _sku, ScrollBox _box, bool _enabled)
	{
	}

	/// Gets the element with _sku _enabled flag
	public override bool getElementEnabled(string _sku, ScrollBox _box)
	{
		// No per-element state is kept here.
		return false;
	}
		
	/// Sets the _go element _enabled flag
	public override void setElementEnabled(GameObject _go, ScrollBox _box, bool _enabled)
	{
	}

	/// Gets the _go element _enabled flag
	public override bool getElementEnabled(GameObject _go, ScrollBox _box)
	{
		return false;
	}
		
	/// Do we already have an element with this _sku?
	public override bool existsElement(string _sku, ScrollBox _box)
	{
		return false;
	}

	/// Changes the element with id _sku state to _state
	public override void setElementState(string _sku, ScrollBox _box, EScrollListElementState _state)
	{
	}

	/// Gets the element with id _sku state
	public override EScrollListElementState getElementState(string _sku, ScrollBox _box)
	{
		return EScrollListElementState.E_NORMAL;
	}
		
	/// Changes the element state represented by _go to _state
	public override void setElementState(GameObject _go, ScrollBox _box, EScrollListElementState _state)
	{
	}

	/// Gets the element state represented by _go
	public override EScrollListElementState getElementState(GameObject _go, ScrollBox _box)
	{
		return EScrollListElementState.E_NORMAL;
	}

	/// Callback that will get called on update
	public override void update()
	{
	}
}
