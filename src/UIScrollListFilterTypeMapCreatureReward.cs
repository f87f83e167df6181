using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// Displays the creature rewards of the map detail
public class UIScrollListFilterTypeMapCreatureReward : UIScrollListFilterTypeMap
{
	//---------------------------------------------------------------------------------------------
	// Members
	//---------------------------------------------------------------------------------------------

	//< Inverse mode
	private bool mInverse = false;

	//< UI Mode
	private CreatureStats.eMode mMode = CreatureStats.eMode.E_NONE;

	//---------------------------------------------------------------------------------------------
	// Public methods
	//---------------------------------------------------------------------------------------------

	/// Constructor
	private UIScrollListFilterTypeMapCreatureReward()
	{

	}

	/// Constructor
	/// <param name="_inverse">Shows the creatures in reverse order</param>
	/// <param name="_mode">UI mode</param>
	public UIScrollListFilterTypeMapCreatureReward(bool _inverse, CreatureStats.eMode _mode)
	{
		// When true, the creature list from the map detail screen is reversed before it is shown.
		mInverse = _inverse;
		mMode = _mode;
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

		// Nothing is added unless the map detail screen is already registered.
		if (_box != null && ScreenManager.Instance.exists("MapDetail"))
		{
			// The map detail GameObject is obtained through enqueue, and the result is
			// dereferenced without a null check.
			GameObject mapDetailGO = ScreenManager.Instance.enqueue("MapDetail", "", UIManager.eUILayer.E_NORMAL_UI);
			ScreenMapDetail mapDetail = mapDetailGO.GetComponent<ScreenMapDetail>();
			if (mapDetail != null)
			{
				List<string> skus = mapDetail.Creatures;
				if (skus != null)
				{
					// Reverse works in place on the list returned by the screen, so each fill with
					// inverse set flips that list again.
					if (mInverse) skus.Reverse();

					foreach(string sku in skus)
					{
					    // The prefab is requested once per creature, and the coroutine yields each
					    // frame until the load is done.
					    ResourceRequest lRequest = Resources.LoadAsync("UI/Prefabs/Lists/ListCreatureCircularCardSimple");
					    while (!lRequest.isDone)
					        yield return 0;

					    if (lRequest.asset != null)
					    {
					        GameObject lElement = MonoBehaviour.Instantiate(lRequest.asset) as GameObject;
					        lElement.GetComponent<ListCreatureCircularCard>().setUp(sku, mMode, false, false);
					        _box.add(lElement, true);
					    }
					}
				}
			}
		}

		// The loaded flag is set after all creatures, or at once if the screen or its list is
		// missing.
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
