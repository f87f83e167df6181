/*
 * Fills a ScrollBox with one row per mission that MissionsManager.get returns for mSku, choosing
 * the row prefab by the mission's Completed status. fill does all its work in its first step and
 * sets mLoaded to true before yielding, also when _box or the list is null. __instantiate loads
 * the prefabs by name from the ScreenMissions item folder.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Every mission of the group of one mission sku (MissionsManager.get), each with the item of its
/// status: can be granted, in progress or completed (the ScreenMissions items).
/// </summary>
public class UIScrollListFilterTypeMissions : IUIScrollListFilterType
{
	// PROPERTIES -----------------------------------------------------------
	private string mSku;

	private UIScrollListFilterTypeMissions() { }
	/// <summary>
	/// mSku picks the mission group that fill asks MissionsManager for.
	/// </summary>
	public UIScrollListFilterTypeMissions(string _sku) { mSku = _sku; }

	// REGION IUIScrollListFilterType IMPLEMENTATION ------------------------
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		mSelected = _selected;
		mLoaded = false;

		List<IMission> lMissions = MissionsManager.Instance.get(mSku);
		if (_box != null && lMissions != null)
		{
			foreach (IMission lMission in lMissions)
			{
				GameObject lGO = null;
				// E_CAN_BE_GRANTED uses the ScreenMissionsItemCompleted prefab, E_IN_PROGRESS the
				// InProgress one and E_COMPLETED the Collected one; any other status adds no row.
				switch (lMission.Completed)
				{
					case IMission.eStatus.E_CAN_BE_GRANTED:
						lGO = __instantiate("ScreenMissionsItemCompleted");
						if (lGO != null) lGO.GetComponent<ScreenMissionsItemCompleted>().configure(lMission);
						break;
					case IMission.eStatus.E_IN_PROGRESS:
						lGO = __instantiate("ScreenMissionsItemInProgress");
						if (lGO != null) lGO.GetComponent<ScreenMissionsItemInProgress>().configure(lMission);
						break;
					case IMission.eStatus.E_COMPLETED:
						lGO = __instantiate("ScreenMissionsItemCollected");
						if (lGO != null) lGO.GetComponent<ScreenMissionsItemCollected>().configure(lMission);
						break;
				}
				// A prefab missing from Resources gives null, and that mission gets no row.
				if (lGO != null)
				{
					_box.add(lGO);
				}
			}
		}

		mLoaded = true;

		yield return null;
	}

	/// <summary>
	/// Loads the named prefab on every call, so each mission does its own Resources.Load; returns
	/// null, without instantiating, when the prefab is not found.
	/// </summary>
	private static GameObject __instantiate(string _item)
	{
		GameObject lPrefab = Resources.Load<GameObject>("UI/Screens/ScreenMissions Items/" + _item);
		return lPrefab != null ? GameObject.Instantiate<GameObject>(lPrefab) : null;
	}

	/// <summary>
	/// Rows keep no per-element state here; these overrides do nothing or return defaults.
	/// </summary>
	public override void recreateElement(GameObject _go, ScrollBox _box)
	{
	}

	public override void setElementEnabled(string _sku, ScrollBox _box, bool _enabled)
	{
	}

	public override bool getElementEnabled(string _sku, ScrollBox _box)
	{
		return false;
	}

	public override void setElementEnabled(GameObject _go, ScrollBox _box, bool _enabled)
	{
	}

	public override bool getElementEnabled(GameObject _go, ScrollBox _box)
	{
		return false;
	}

	public override bool existsElement(string _sku, ScrollBox _box)
	{
		return false;
	}

	public override void setElementState(string _sku, ScrollBox _box, EScrollListElementState _state)
	{
	}

	public override EScrollListElementState getElementState(string _sku, ScrollBox _box)
	{
		return EScrollListElementState.E_NORMAL;
	}

	public override void setElementState(GameObject _go, ScrollBox _box, EScrollListElementState _state)
	{
	}

	public override EScrollListElementState getElementState(GameObject _go, ScrollBox _box)
	{
		return EScrollListElementState.E_NORMAL;
	}

	public override void update()
	{
	}
}
