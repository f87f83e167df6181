using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// Displays a given reward list
public class UIScrollListFilterTypeMapRewards : IUIScrollListFilterType
{
	//---------------------------------------------------------------------------------------------
	// Members
	//---------------------------------------------------------------------------------------------

	//< Rewards to display
	private List<IProcessedReward> mRewards = null;

	//< Script that configures popup tooltips
	private GameObject mGOTooltipAnchor = null;

	//---------------------------------------------------------------------------------------------
	// Public methods
	//---------------------------------------------------------------------------------------------

	/// Constructor
	private UIScrollListFilterTypeMapRewards()
	{

	}

	/// Constructor
	/// <param name="_rewards">Rewards to display</param>
	/// <param name="_goTooltipAnchor">Anchor that will make the popups be shown in the correct scope</param>
	public UIScrollListFilterTypeMapRewards(List<IProcessedReward> _rewards, GameObject _goTooltipAnchor)
	{
		// The caller's list is stored as given, so changes made to it before fill runs will show
		// in the box.
		mRewards 			= _rewards;
		mGOTooltipAnchor 	= _goTooltipAnchor;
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
		// The loaded flag is cleared before the rewards are added.
		mSelected 	= _selected;
		mLoaded 	= false;

		// With a null list, nothing is added but the fill still ends as loaded.
		if (_box != null && mRewards != null)
		{
			// The inline layout is used, and the anchor sets the scope for the reward tooltips.
			UIRewardsHelper.addRewardsToBox(_box, mRewards, UIRewardsHelper.eUIType.E_INLINE, mGOTooltipAnchor);
		}

		// This is set regardless of whether any rewards were shown.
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
		// No per-element state is kept, so these queries return defaults.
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
