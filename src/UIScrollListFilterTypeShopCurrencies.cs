/*
 * Fills a ScrollBox with four currency prefabs in a fixed order: SC, HC, Tickets and Energy. It
 * runs as a coroutine that loads each one with Resources.LoadAsync and yields a frame at a time
 * until the load finishes. Every loaded prefab is instantiated and added without further setup,
 * and the element overrides return fixed defaults.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIScrollListFilterTypeShopCurrencies : IUIScrollListFilterType
{	
	/// <summary>
	/// No state of its own; fill reads no tab and only stores _selected in mSelected.
	/// </summary>
	public UIScrollListFilterTypeShopCurrencies() {}
	
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		mSelected = _selected;
		// mLoaded is false until all four loads finish, and true afterwards even when _box is null
		// and nothing was added.
		mLoaded = false;
		
		if(_box != null)
		{
			ResourceRequest __request;

			// Each load waits on the previous one, so the box order follows this code order. A
			// prefab missing from Resources is skipped and the rest still load, so a missing HC
			// prefab gives SC, Tickets, Energy.
			__request = Resources.LoadAsync("UI/Prefabs/Currencies/ScrollList/SC");
			
			while(!__request.isDone) 
				yield return 0;
			
			if(__request.asset != null)
			{
				GameObject __element = Instantiate(__request.asset) as GameObject;
				_box.add(__element);
			}
			
			
			__request = Resources.LoadAsync("UI/Prefabs/Currencies/ScrollList/HC");
			
			while(!__request.isDone) 
				yield return 0;
			
			if(__request.asset != null)
			{
				GameObject __element = Instantiate(__request.asset) as GameObject;
				_box.add(__element);
			}
			
			__request = Resources.LoadAsync("UI/Prefabs/Currencies/ScrollList/Tickets");
			
			while(!__request.isDone) 
				yield return 0;

			if(__request.asset != null)
			{
				GameObject __element = Instantiate(__request.asset) as GameObject;
				_box.add(__element);
			}

			__request = Resources.LoadAsync("UI/Prefabs/Currencies/ScrollList/Energy");
			
			while(!__request.isDone) 
				yield return 0;

			if(__request.asset != null)
			{
				GameObject __element = Instantiate(__request.asset) as GameObject;
				_box.add(__element);
			}
		}
		
		mLoaded = true;
		
		yield return null;
	}
	
	/// <summary>
	/// These overrides ignore their arguments: setters do nothing and getters return false or
	/// E_NORMAL.
	/// </summary>
	public override void recreateElement (GameObject _go, ScrollBox _box){}
	public override void setElementEnabled(string _sku, ScrollBox _box, bool _enabled){}
	public override bool getElementEnabled(string _sku, ScrollBox _box){ return false; }
	public override void setElementEnabled (GameObject _go, ScrollBox _box, bool _enabled){}
	public override bool getElementEnabled (GameObject _go, ScrollBox _box){ return false; }
	public override void setElementState(string _sku, ScrollBox _box, EScrollListElementState _state){}
	public override EScrollListElementState getElementState(string _sku, ScrollBox _box){ return EScrollListElementState.E_NORMAL; }
	public override void setElementState (GameObject _go, ScrollBox _box, EScrollListElementState _state){}
	public override EScrollListElementState getElementState (GameObject _go, ScrollBox _box){ return EScrollListElementState.E_NORMAL; }
	public override bool existsElement(string _sku, ScrollBox _box){ return false; }
	
	/// <summary>
	/// Nothing to update per frame.
	/// </summary>
	public override void update()
	{
	}
}
