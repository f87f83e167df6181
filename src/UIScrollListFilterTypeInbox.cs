using UnityEngine;
using System.Collections;

/// Displays the letters of an inbox tray
public class UIScrollListFilterTypeInbox : IUIScrollListFilterType
{
	//---------------------------------------------------------------------------------------------
	// Members
	//---------------------------------------------------------------------------------------------

	//< Tray
	private InboxManager.eInboxCategory mTray = InboxManager.eInboxCategory.E_UNKNOWN;

	//---------------------------------------------------------------------------------------------
	// Public methods
	//---------------------------------------------------------------------------------------------

	/// Constructor
	private UIScrollListFilterTypeInbox()
	{

	}

	/// Constructor
	/// <param name="_tray">Inbox tray</param>
	public UIScrollListFilterTypeInbox(InboxManager.eInboxCategory _tray)
	{
		// Trays E_UNKNOWN and E_COUNT are not real trays; fill adds nothing for them.
		mTray = _tray;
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
		mSelected 	= _selected;
		mLoaded 	= false;

		// E_COUNT and E_UNKNOWN are rejected before the manager is asked for the tray.
		if (_box != null && mTray != InboxManager.eInboxCategory.E_COUNT && mTray != InboxManager.eInboxCategory.E_UNKNOWN)
		{
			InboxTray lTray = InboxManager.Instance.getTray(mTray);
			if (lTray != null)
			{
				// Letters are added in tray index order, and null entries are skipped.
				for(int i = 0; i < lTray.Count; ++i)
				{
					InboxTray.Letter lLetter = lTray.getAt(i);
					if (lLetter != null)
					{
					    // The prefab is requested again for every letter, and the coroutine yields
					    // each frame until it is ready, so a long tray fills over several frames.
					    ResourceRequest lRequest = Resources.LoadAsync("UI/Popups/PopupInbox Items/PopupInboxGiftsItemCollect");
					    while (!lRequest.isDone)
					        yield return 0;

					    if (lRequest.asset != null)
					    {
					        GameObject lGO = MonoBehaviour.Instantiate(lRequest.asset) as GameObject;
					        lGO.GetComponent<PopupInboxGiftsItemCollect>().configure(lLetter);
					        // The element is triggered before it is added to the box.
					        UIUtils.uiTrigger(string.Empty, lGO);
					        _box.add(lGO, true);
					    }
                    }
				}
			}
		}

		// This is set only after every letter has been processed, or at once if the tray is
		// invalid or missing.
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
		// No per-letter state is kept, so these queries return defaults.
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

	/// Do we already have an element with this _sku?
	public override bool existsElement(string _sku, ScrollBox _box)
	{
		return false;
	}

	/// Callback that will get called on update
	public override void update()
	{
	}
}
