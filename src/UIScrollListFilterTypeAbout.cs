/*
 * Builds the credits list in a ScrollBox from GameCreditsManager cells, one instantiated row per
 * cell, with the prefab chosen by cell type and the cells taken in order or reversed. fill does
 * all of its work in a single step before its one yield; it sets mLoaded false at the start and
 * true at the end, even when _box is null. The other overrides keep no state, so the list holds
 * only what fill added.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The credits: one row per GameCreditsManager cell, a title, subtitle or text prefab
/// ("UI/Popups/PopupSettingsCredits*"); a space is an empty text row, so the list holds exactly
/// CountCells rows (PopupSettingsTabAbout waits for that count).
/// </summary>
public class UIScrollListFilterTypeAbout : IUIScrollListFilterType
{
	// PROPERTIES -----------------------------------------------------------
	private bool mInverse;

	private UIScrollListFilterTypeAbout() { }
	/// <summary>
	/// The only public way to build the filter; _inverse fixes the row order for every fill.
	/// </summary>
	public UIScrollListFilterTypeAbout(bool _inverse) { mInverse = _inverse; }

	// REGION IUIScrollListFilterType IMPLEMENTATION ------------------------
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		mSelected = _selected;
		mLoaded = false;

		if (_box != null)
		{
			// The three prefabs are loaded once, before the loop, and shared by every row.
			GameObject lTitle = Resources.Load<GameObject>("UI/Popups/PopupSettingsCreditsTitle");
			GameObject lSubtitle = Resources.Load<GameObject>("UI/Popups/PopupSettingsCreditsSubtitle");
			GameObject lField = Resources.Load<GameObject>("UI/Popups/PopupSettingsCreditsField");

			int lCount = GameCreditsManager.Instance.CountCells;
			for (int i = 0; i < lCount; ++i)
			{
				// With _inverse, index i maps to lCount - 1 - i: for 4 cells, i = 0 reads cell 3
				// and i = 3 reads cell 0.
				GameCreditsManager.TCell lCell = GameCreditsManager.Instance.getCellAt(mInverse ? lCount - 1 - i : i);
				GameObject lGO = null;
				switch (lCell.Type)
				{
					case GameCreditsManager.TCell.eCellType.E_TITLE:
						if (lTitle != null)
						{
							lGO = GameObject.Instantiate<GameObject>(lTitle);
							lGO.GetComponent<PopupSettingsCreditsTitle>().configure(lCell.Text, lCell.NeedsLocalization);
						}
						break;
					case GameCreditsManager.TCell.eCellType.E_SUBTITLE:
						if (lSubtitle != null)
						{
							lGO = GameObject.Instantiate<GameObject>(lSubtitle);
							lGO.GetComponent<PopupSettingsCreditsSubtitle>().configure(lCell.Text, lCell.NeedsLocalization);
						}
						break;
					case GameCreditsManager.TCell.eCellType.E_TEXT:
					case GameCreditsManager.TCell.eCellType.E_SPACE:
						if (lField != null)
						{
							lGO = GameObject.Instantiate<GameObject>(lField);
							// A space row gets an empty string and false for localization, since
							// its type test fails; a text row passes its own text and flag.
							lGO.GetComponent<PopupSettingsCreditsField>().configure(lCell.Type == GameCreditsManager.TCell.eCellType.E_SPACE ? string.Empty : lCell.Text, lCell.Type != GameCreditsManager.TCell.eCellType.E_SPACE && lCell.NeedsLocalization);
						}
						break;
				}
				// A missing prefab, or a cell type outside these four, leaves lGO null, and
				// nothing is added for that cell.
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
