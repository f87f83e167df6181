using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// Displays the gatcha stone and stone part list
public class UIScrollListFilterTypeGatchaStones : IUIScrollListFilterType
{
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
		// The loaded flag is cleared first so a caller cannot treat the box as ready while
		// elements are still being added.
		mSelected 	= _selected;
		mLoaded 	= false;

		if (_box != null)
		{
			// This is the same list-item prefab the chest list uses; only the type passed to
			// configure differs.
			GameObject lgoOriginal = Resources.Load ("UI/Screens/ScreenGatcha Items/ScreenGatchaListItem") as GameObject;
			// A missing prefab leaves the box empty, yet the fill still completes as loaded.
			if (lgoOriginal != null)
			{
				GameObject lgoElement = null;

				// Stones
				lgoElement = MonoBehaviour.Instantiate (lgoOriginal) as GameObject;
				lgoElement.GetComponent<ScreenGatchaListItem> ().configure(ScreenGatchaListItem.eType.E_STONE, GatchaManager.eRewardSize.E_SMALL);
				_box.add (lgoElement, true);

				lgoElement = MonoBehaviour.Instantiate(lgoOriginal) as GameObject;
				lgoElement.GetComponent<ScreenGatchaListItem> ().configure(ScreenGatchaListItem.eType.E_STONE, GatchaManager.eRewardSize.E_MEDIUM);
				_box.add (lgoElement, true);

				lgoElement = MonoBehaviour.Instantiate(lgoOriginal) as GameObject;
				lgoElement.GetComponent<ScreenGatchaListItem> ().configure(ScreenGatchaListItem.eType.E_STONE, GatchaManager.eRewardSize.E_BIG);
				_box.add (lgoElement, true);

				// Stone Parts
				lgoElement = MonoBehaviour.Instantiate(lgoOriginal) as GameObject;
				lgoElement.GetComponent<ScreenGatchaListItem> ().configure(ScreenGatchaListItem.eType.E_STONE_PART, GatchaManager.eRewardSize.E_SMALL);
				_box.add (lgoElement, true);

				lgoElement = MonoBehaviour.Instantiate(lgoOriginal) as GameObject;
				lgoElement.GetComponent<ScreenGatchaListItem> ().configure(ScreenGatchaListItem.eType.E_STONE_PART, GatchaManager.eRewardSize.E_MEDIUM);
				_box.add (lgoElement, true);

				lgoElement = MonoBehaviour.Instantiate(lgoOriginal) as GameObject;
				lgoElement.GetComponent<ScreenGatchaListItem> ().configure(ScreenGatchaListItem.eType.E_STONE_PART, GatchaManager.eRewardSize.E_BIG);
				_box.add (lgoElement, true);
			}
		}

		// This is reached whether or not the box or prefab existed.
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
		// Element state is not tracked, so a fixed default is returned.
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
