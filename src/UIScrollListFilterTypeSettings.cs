using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Rows of the options tab of the settings: one PopupSettingsItem* prefab ("UI/Popups/&lt;row&gt;")
/// per setting, in battle only the volumes. The reset row gets the owner's reset callback.
/// </summary>
public class UIScrollListFilterTypeSettings : IUIScrollListFilterType
{
	// PROPERTIES -----------------------------------------------------------
	private static readonly string[] ITEMS = {
		"PopupSettingsItemLanguage",
		"PopupSettingsItemMusicVolume",
		"PopupSettingsItemFXVolume",
		"PopupSettingsItemNotifications",
		"PopupSettingsItemPower",
		"PopupSettingsItemShadowType",
		"PopupSettingsItemAntialiasing",
		"PopupSettingsItemQualityVisualFX",
		"PopupSettingsItemQualitySettings",
		"PopupSettingsItemUserID"
	};
	private static readonly string[] ITEMS_IN_BATTLE = {
		"PopupSettingsItemMusicVolume",
		"PopupSettingsItemFXVolume"
	};

	private bool mInverse;
	private bool mInBattle;
	private Action mOnResetSettingsCallback;

	private UIScrollListFilterTypeSettings() { }
	public UIScrollListFilterTypeSettings(bool _inverse, bool _inBattle, Action _onResetSettingsCallback)
	{
		mInverse = _inverse;
		mInBattle = _inBattle;
		mOnResetSettingsCallback = _onResetSettingsCallback;
	}

	// REGION IUIScrollListFilterType IMPLEMENTATION ------------------------
	/// <summary>
	/// Rows are loaded synchronously, so they are all in the box when the list is built.
	/// </summary>
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		mSelected = _selected;
		mLoaded = false;

		if (_box != null)
		{
			List<string> lItems = new List<string>(mInBattle ? ITEMS_IN_BATTLE : ITEMS);
			if (mInverse) lItems.Reverse();

			foreach (string lItem in lItems)
			{
				GameObject lPrefab = Resources.Load<GameObject>("UI/Popups/" + lItem);
				if (lPrefab != null)
				{
					GameObject lGO = GameObject.Instantiate<GameObject>(lPrefab);
					IPopupSettingsItem lRow = lGO.GetComponent<IPopupSettingsItem>();
					if (lRow is PopupSettingsItemQualitySettings)
					{
						((PopupSettingsItemQualitySettings)lRow).configure(mOnResetSettingsCallback);
					}
					else if (lRow != null)
					{
						lRow.configure();
					}
					_box.add(lGO);
				}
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
