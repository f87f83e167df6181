using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// Base filter for the map detail lists
public abstract class UIScrollListFilterTypeMap : IUIScrollListFilterType
{
	/// <summary>
	/// Fill the specified _box with elements using _selected as the selected filter
	/// </summary>
	/// <param name="_box">The scroll box to fill with elements</param>
	/// <param name="_selected">Selected filter</param>
	public abstract override IEnumerator fill(ScrollBox _box, int _selected);

	/// Callback that will get called on update
	public abstract override void update();

	/// Recreates _go element with its parameters
	public abstract override void recreateElement(GameObject _go, ScrollBox _box);

	/// Sets the _go element _enabled flag
	public override void setElementEnabled(string _sku, ScrollBox _box, bool _enabled)
	{
	}

	/// Gets the element with _sku _enabled flag
	public override bool getElementEnabled(string _sku, ScrollBox _box)
	{
		// Subclasses inherit these fixed defaults; only fill, update and recreateElement have to
		// be written.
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

	/// Do we already have an element with this _sku?
	public override bool existsElement(string _sku, ScrollBox _box)
	{
		// Every map list reports that no element exists, so callers cannot deduplicate elements by
		// sku.
		return false;
	}

	/// Changes the element with id _sku state to _state
	public override void setElementState(string _sku, ScrollBox _box, EScrollListElementState _state)
	{
	}

	/// Gets the element with id _sku state
	public override EScrollListElementState getElementState(string _sku, ScrollBox _box)
	{
		// Every map list element reports the normal state.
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
}
