using UnityEngine;
using System.Collections;

/// <summary>
/// One PopupLanguageSelectionItem row per language; the language chosen in the persistence is the
/// active row.
/// </summary>
public class UIScrollListFilterTypeLanguages : IUIScrollListFilterType
{
	// PROPERTIES -----------------------------------------------------------
	private bool mInverse;

	private UIScrollListFilterTypeLanguages() { }
	public UIScrollListFilterTypeLanguages(bool _inverse) { mInverse = _inverse; }

	// REGION IUIScrollListFilterType IMPLEMENTATION ------------------------
	/// <summary>
	/// Rows are loaded synchronously: PopupLanguageSelection sets their callback right after the
	/// list is built.
	/// </summary>
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		mSelected = _selected;
		mLoaded = false;

		GameObject lPrefab = Resources.Load<GameObject>("UI/Popups/PopupLanguageSelection Items/PopupLanguageSelectionItem");
		if (_box != null && lPrefab != null)
		{
			int lCount = (int)TranslationsManager.eLanguage.E_COUNT;
			for (int i = 0; i < lCount; ++i)
			{
				TranslationsManager.eLanguage lLanguage = (TranslationsManager.eLanguage)(mInverse ? lCount - 1 - i : i);
				GameObject lGO = GameObject.Instantiate<GameObject>(lPrefab);
				PopupLanguageSelectionItem lItem = lGO.GetComponent<PopupLanguageSelectionItem>();
				lItem.configure(lLanguage);
				if (((TranslationsManager.eISO)lLanguage).ToString() == PersistenceManager.Instance.ISOLanguage)
				{
					lItem.State = EScrollListElementState.E_ACTIVE;
				}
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
