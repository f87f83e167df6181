/*
 * Lists the in-game buff and debuff icons as rows of one prefab, each configured with the icon's
 * title text id, description text id and icon. fill builds the whole list in one step before
 * yielding; when _box or the prefab is missing it adds nothing but still ends with mLoaded true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// What the battle icons mean: one PopupSettingsBattleInfoBuff row per buff, then per debuff, of
/// InGameIconsManager.
/// </summary>
public class UIScrollListFilterTypeBattleInfo : IUIScrollListFilterType
{
	// PROPERTIES -----------------------------------------------------------
	private bool mInverse;

	private UIScrollListFilterTypeBattleInfo() { }
	public UIScrollListFilterTypeBattleInfo(bool _inverse) { mInverse = _inverse; }

	// REGION IUIScrollListFilterType IMPLEMENTATION ------------------------
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		mSelected = _selected;
		mLoaded = false;

		GameObject lPrefab = Resources.Load<GameObject>("UI/Popups/PopupSettingsBattleInfoBuff");
		if (_box != null && lPrefab != null)
		{
			List<InGameIconsManager.TIconInfo> lIcons = new List<InGameIconsManager.TIconInfo>();
			// A null buff or debuff list is skipped; the entries are copied into a new list, so
			// the Reverse below changes only this local list's order.
			if (InGameIconsManager.Instance.getBuffs() != null) lIcons.AddRange(InGameIconsManager.Instance.getBuffs());
			if (InGameIconsManager.Instance.getDebuffs() != null) lIcons.AddRange(InGameIconsManager.Instance.getDebuffs());
			// Reversing the joined list puts the debuffs first: buffs A and B with debuff C give
			// C, B, A.
			if (mInverse) lIcons.Reverse();

			foreach (InGameIconsManager.TIconInfo lIcon in lIcons)
			{
				// One instance per icon, all from the prefab loaded above.
				GameObject lGO = GameObject.Instantiate<GameObject>(lPrefab);
				lGO.GetComponent<PopupSettingsBattleInfoBuff>().configure(lIcon.TIDTitle, lIcon.TIDDesc, lIcon.Icon);
				_box.add(lGO);
			}
		}

		mLoaded = true;

		yield return null;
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
