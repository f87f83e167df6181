using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// Displays the temporary instant rewards
public class UIScrollListFilterTypeInstantLoot : IUIScrollListFilterType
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
	private UIScrollListFilterTypeInstantLoot()
	{

	}

	/// Constructor
	/// <param name="_goTooltipAnchor">Anchor that will make the popups be shown in the correct scope</param>
	public UIScrollListFilterTypeInstantLoot(GameObject _goTooltipAnchor)
	{
		// The anchor is the only state kept; the rewards themselves are read from the shared
		// temporary list on each fill.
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
		// The loaded flag is cleared before any reward is read.
		mSelected 	= _selected;
		mLoaded 	= false;

		// Add temporary rewards
		if (_box != null && UIRewardsHelper.sTempRewards != null)
		{
			// The list is read at fill time, so a later fill shows whatever the shared list holds
			// by then.
			UIRewardsHelper.addRewardsToBox(_box, UIRewardsHelper.sTempRewards, UIRewardsHelper.eUIType.E_GRID_AMOUNT, mGOTooltipAnchor);
		}

		// The fill reports loaded even when no temporary rewards exist.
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
		// Element state is not tracked here, so defaults are returned.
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
