/*
 * Fills a ScrollBox for the rune screen in one of two modes chosen by mRuneShapeSku. With no shape
 * sku it lists one filter row per rune type index; with a shape sku it lists the obtained runes
 * that match that type and shape. fill builds all rows before its single yield and sets mLoaded to
 * true even when _box is null. getElement then finds a rune row again by its sku.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Without a shape: one ScreenCharacterRunesListRuneFilterItem per rune type. With a shape: the
/// owned, not engraved runes of rune type _type and that shape, one ListRuneItem each, in the
/// reverse order with _inverse.
/// </summary>
public class UIScrollListFilterTypeRuneObtainedType : IUIScrollListFilterType
{
	// PROPERTIES -----------------------------------------------------------
	private int mType;
	private string mRuneShapeSku;
	private bool mInverse;

	private UIScrollListFilterTypeRuneObtainedType() { }
	public UIScrollListFilterTypeRuneObtainedType(int _type, string _runeShapeSku, bool _inverse)
	{
		mType = _type;
		mRuneShapeSku = _runeShapeSku;
		mInverse = _inverse;
	}

	// REGION IUIScrollListFilterType IMPLEMENTATION ------------------------
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		mSelected = _selected;
		mLoaded = false;

		// A null or empty shape sku selects the type rows; mType and mInverse are then not used.
		if (_box != null && string.IsNullOrEmpty(mRuneShapeSku))
		{
			GameObject lPrefab = Resources.Load<GameObject>("UI/Screens/ScreenCharacterRunes Items/ScreenCharacterRunesListRuneFilterItem");
			// The prefab check sits in the loop condition, so a missing prefab ends the loop
			// before any row is added.
			for (int i = 0; lPrefab != null && i < RuneManager.Instance.CountTypes; ++i)
			{
				GameObject lGO = GameObject.Instantiate<GameObject>(lPrefab);
				lGO.GetComponent<ScreenCharacterRunesListRuneFilterItem>().configure(i);
				_box.add(lGO);
			}
		}
		else if (_box != null)
		{
			GameObject lPrefab = Resources.Load<GameObject>("UI/Prefabs/Lists/ListRuneItem");
			// mType is an index into the rune types; the Sku of that type is compared with each
			// rune's TypeSku below.
			RuneManager.TRuneType lType = RuneManager.Instance.getTypeAt(mType);
			List<string> lSkus = RuneManager.Instance.ObtainedRunesSkus;
			if (lPrefab != null && lType != null && lSkus != null)
			{
				// Reverse runs in place on the list that ObtainedRunesSkus returned.
				if (mInverse) lSkus.Reverse();
				foreach (string lSku in lSkus)
				{
					RuneManager.TRune lRune = RuneManager.Instance.getRune(lSku);
					// A rune gets a row only when all four hold: the rune exists, its type sku and
					// shape sku match, and CreatureManager does not report it engraved.
					if (lRune != null && lRune.TypeSku == lType.Sku && lRune.ShapeSku == mRuneShapeSku && !CreatureManager.Instance.isRuneEngraved(lSku))
					{
						GameObject lGO = GameObject.Instantiate<GameObject>(lPrefab);
						lGO.GetComponent<ListRuneItem>().configure(lSku);
						_box.add(lGO);
					}
				}
			}
		}

		mLoaded = true;

		yield return null;
	}

	/// <summary>
	/// The ListRuneItem of rune _sku in the box, or null.
	/// </summary>
	public override GameObject getElement(string _sku, ScrollBox _box)
	{
		// A linear scan. Rows without a ListRuneItem, such as the type filter rows, are passed
		// over, and the first row with a matching RuneSku wins; a null _box returns null.
		for (int i = 0; _box != null && i < _box.Count; ++i)
		{
			GameObject lGO = _box.getAt(i);
			if (lGO != null && lGO.GetComponent<ListRuneItem>() != null && lGO.GetComponent<ListRuneItem>().RuneSku == _sku)
			{
				return lGO;
			}
		}
		return null;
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
