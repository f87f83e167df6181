/*
 * Scroll list filter that adds no items. fill only records the selection and toggles mLoaded, and
 * every other override is an inert stub returning false or E_NORMAL.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIScrollListFilterTypeAvatarRewardItems : IUIScrollListFilterType 
{
	// PROPERTIES -----------------------------------------------------------
	private UIScrollListFilterTypeAvatarRewardItems() { }
	/// <summary>
	/// _inverse is ignored; the private parameterless constructor forces callers through this one.
	/// </summary>
	public UIScrollListFilterTypeAvatarRewardItems(bool _inverse) { }
	
	// REGION IUIScrollListFilterType IMPLEMENTATION ------------------------
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		// mLoaded is set to false and back to true in the same step, before the only yield, so the
		// filter reports loaded as soon as the coroutine is first advanced, with the box left
		// unchanged.
		mSelected = _selected;
		mLoaded = false;
		
		if (_box != null)
		{			
		}

		mLoaded = true;
		
		yield return null;
	}

	public override void recreateElement(GameObject _go, ScrollBox _box)
	{
	}
	
	public override void setElementEnabled (string _sku, ScrollBox _box, bool _enabled) 
	{
	}

	public override bool getElementEnabled (string _sku, ScrollBox _box)
	{
		return false;
	}
		
	public override void setElementEnabled (GameObject _go, ScrollBox _box, bool _enabled) 
	{
	}

	public override bool getElementEnabled (GameObject _go, ScrollBox _box)
	{
		return false;
	}

	public override bool existsElement (string _sku, ScrollBox _box)
	{
		return false;
	}

	public override void setElementState (string _sku, ScrollBox _box, EScrollListElementState _state) 
	{
	}

	public override EScrollListElementState getElementState (string _sku, ScrollBox _box) 
	{
		return EScrollListElementState.E_NORMAL;
	}

	public override void setElementState (GameObject _go, ScrollBox _box, EScrollListElementState _state) 
	{
	}

	public override EScrollListElementState getElementState (GameObject _go, ScrollBox _box) 
	{
		return EScrollListElementState.E_NORMAL;
	}

	public override void update()
	{
	}
}
