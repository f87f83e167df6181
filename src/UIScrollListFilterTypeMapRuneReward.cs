using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// Displays the rune rewards of the map detail
public class UIScrollListFilterTypeMapRuneReward : UIScrollListFilterTypeMap
{
	//---------------------------------------------------------------------------------------------
	// Members
	//---------------------------------------------------------------------------------------------

	//< Inverse mode
	private bool mInverse = false;

	//---------------------------------------------------------------------------------------------
	// Public methods
	//---------------------------------------------------------------------------------------------

	/// Constructor
	private UIScrollListFilterTypeMapRuneReward()
	{

	}

	/// Constructor
	/// <param name="_inverse">Shows the runes in reverse order</param>
	public UIScrollListFilterTypeMapRuneReward(bool _inverse)
	{
		// When true, the rune list from the map detail screen is reversed before it is shown.
		mInverse = _inverse;
	}

	/// <summary>
	/// Fill the specified _box with elements using _selected as the selected filter
	/// </summary>
	/// <param name="_box">The scroll box to fill with elements</param>
	/// <param name="_selected">Selected filter</param>
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		mSelected 	= _selected;
		mLoaded 	= false;

		// Nothing is added unless the map detail screen is registered.
		if (_box != null && ScreenManager.Instance.exists("MapDetail"))
		{
			GameObject mapDetailGO = ScreenManager.Instance.enqueue("MapDetail", "", UIManager.eUILayer.E_NORMAL_UI);
			ScreenMapDetail mapDetail = mapDetailGO.GetComponent<ScreenMapDetail>();
			if (mapDetail != null)
			{
				List<string> skus = mapDetail.Runes;
				if (skus != null)
				{
					// This reverses the screen's own list in place, so repeated fills with inverse
					// set flip it back and forth.
					if (mInverse) skus.Reverse();

					foreach(string sku in skus)
					{
					    // The prefab is loaded once per rune, and the coroutine yields until each
					    // load has finished.
					    ResourceRequest lRequest = Resources.LoadAsync("UI/Prefabs/Lists/ListRuneItem");
					    while (!lRequest.isDone)
					        yield return 0;

					    if (lRequest.asset != null)
					    {
					        GameObject lElement = MonoBehaviour.Instantiate(lRequest.asset) as GameObject;
					        lElement.GetComponent<ListRuneItem>().configure(sku);
					        _box.add(lElement, true);
					    }
					}
				}
			}
		}

		// The loaded flag is set after all runes, or at once if the screen or its list is missing.
		mLoaded = true;

		yield return null;
	}
		
	/// Recreates _go element with its parameters
	public override void recreateElement(GameObject _go, ScrollBox _box)
	{
	}

	/// Callback that will get called on update
	public override void update()
	{
	}
}
