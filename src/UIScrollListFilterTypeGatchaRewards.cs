using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// Displays a reward list given a json array
public class UIScrollListFilterTypeGatchaRewards : IUIScrollListFilterType
{
	//---------------------------------------------------------------------------------------------
	// Members
	//---------------------------------------------------------------------------------------------

	//< Reward list
	private JSONArray mJSONArray = null;

	//< Script that configures popup tooltips
	private GameObject mGOTooltipAnchor = null;

	//---------------------------------------------------------------------------------------------
	// Public methods
	//---------------------------------------------------------------------------------------------

	/// Constructor
	private UIScrollListFilterTypeGatchaRewards()
	{

	}

	/// Constructor
	/// <param name="_jsonArray">Reward list to display</param>
	/// <param name="_goTooltipAnchor">Anchor that will make the popups be shown in the correct scope</param>
	public UIScrollListFilterTypeGatchaRewards(JSONArray _jsonArray, GameObject _goTooltipAnchor)
	{
		mJSONArray = _jsonArray;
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
		// The loaded flag stays false until the rewards have been added to the box.
		mSelected 	= _selected;
		mLoaded 	= false;

		// With a null array, nothing is added but the fill still ends as loaded.
		if (_box != null && mJSONArray != null)
		{
			// The JSON rewards are turned into processed rewards first, because the box helper
			// only takes a list of those.
			List<IProcessedReward> lRewards = UIRewardsHelper.jsonToList(mJSONArray);
			// The tooltip anchor is passed down so each reward's popup opens within the anchor's
			// scope.
			UIRewardsHelper.addRewardsToBox(_box, lRewards, UIRewardsHelper.eUIType.E_FLAG, mGOTooltipAnchor);
		}

		// The loaded flag is set whether or not any rewards were added.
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
		// No per-element state is kept here, so the queries below return defaults.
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
