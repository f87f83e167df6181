using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// Displays the gatcha chest list
public class UIScrollListFilterTypeGatchaChests : IUIScrollListFilterType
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
		// The selection is stored and the loaded flag cleared before any element is added, so a
		// caller polling the loaded flag never sees a half-filled list as finished.
		mSelected 	= _selected;
		mLoaded 	= false;

		if (_box != null)
		{
			// The prefab is loaded synchronously, so the whole list is built within the first step
			// of the coroutine.
			GameObject lgoOriginal = Resources.Load ("UI/Screens/ScreenGatcha Items/ScreenGatchaListItem") as GameObject;
			// If the prefab is missing, the box is left as it was and the fill still reports
			// itself as loaded.
			if (lgoOriginal != null)
			{
				GameObject lgoElement = null;

				// One element is created per chest size, added in the order small, medium, big;
				// the list order follows this order.
				lgoElement = MonoBehaviour.Instantiate (lgoOriginal) as GameObject;
				lgoElement.GetComponent<ScreenGatchaListItem> ().configure(ScreenGatchaListItem.eType.E_CHEST, GatchaManager.eRewardSize.E_SMALL);
				_box.add (lgoElement, true);

				lgoElement = MonoBehaviour.Instantiate(lgoOriginal) as GameObject;
				lgoElement.GetComponent<ScreenGatchaListItem> ().configure(ScreenGatchaListItem.eType.E_CHEST, GatchaManager.eRewardSize.E_MEDIUM);
				_box.add (lgoElement, true);

				lgoElement = MonoBehaviour.Instantiate(lgoOriginal) as GameObject;
				lgoElement.GetComponent<ScreenGatchaListItem> ().configure(ScreenGatchaListItem.eType.E_CHEST, GatchaManager.eRewardSize.E_BIG);
				_box.add (lgoElement, true);
			}
		}

		// This is set even when the box is null or nothing was added, so waiting callers always
		// finish.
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
		// This filter keeps no per-element state, so every state query returns a fixed default.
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
