/*
 * Runs a single list filter without any tab visuals: configure builds the filter from its
 * description, fill clears a given ScrollBox and starts the filter's fill coroutine on this
 * component, and Update gives the filter per-frame time. The remaining methods forward element
 * queries to the filter and return false, E_NORMAL or null when it has not been built.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScrollListUniqueFilter : MonoBehaviour
{	
	IUIScrollListFilterType mFilter;
	UIScrollListFilterClass mFilterType;
	
	Coroutine mCoroutine;
	
	public UIScrollListFilterClass FilterType
	{
		get{ return mFilterType; }
	}
	
	public IUIScrollListFilterType Filter
	{
		get{ return mFilter; }
	}

	private void OnDestroy()
	{
		if(mCoroutine != null)
			StopCoroutine(mCoroutine);
	}

	/// <summary>
	/// Must run before fill, which calls into mFilter without checking it; the ScrollBox is passed
	/// on each call rather than stored.
	/// </summary>
	public void configure(UIScrollListFilterClass _filter)
	{
		mFilterType = _filter;
			
		mFilter = UIScrollListFilterClass.getUpFilter(mFilterType);
	}

	public void stopFilling()
	{
		if(mCoroutine != null)
			StopCoroutine(mCoroutine);
	}

	/// <summary>
	/// A null box does nothing; otherwise the new handle replaces any earlier one, so stopFilling
	/// and OnDestroy stop only the latest coroutine.
	/// </summary>
	public void fill(ScrollBox _box, int _selected)
	{
		if(_box != null)
		{
			_box.clear();
			
			mCoroutine = StartCoroutine(mFilter.fill(_box, _selected));
		}
	}
		
	/// <summary>
	/// Same forwarding as the tab version, but the caller supplies the box since none is kept here.
	/// </summary>
	public void setElementEnabled(string _sku, ScrollBox _box, bool _enabled)
	{
		if(mFilter != null)
		{
			mFilter.setElementEnabled(_sku, _box, _enabled);			
		}
	}
	
	public bool getElementEnabled(string _sku, ScrollBox _box)
	{
		if(mFilter != null)
		{
			return mFilter.getElementEnabled(_sku, _box);
		}
		
		return false;
	}
	
	public void setElementEnabled(GameObject _go, ScrollBox _box, bool _enabled)
	{
		if(mFilter != null)
		{
			mFilter.setElementEnabled(_go, _box, _enabled);			
		}		
	}
	
	public bool getElementEnabled(GameObject _go, ScrollBox _box)
	{
		if(mFilter != null)
		{
			return mFilter.getElementEnabled(_go, _box);
		}
		
		return false;
	}	
	
	public void setElementState(string _sku, ScrollBox _box, EScrollListElementState _state)
	{
		if(mFilter != null)
		{
			mFilter.setElementState(_sku, _box, _state);			
		}		
	}
	
	public EScrollListElementState getElementState(string _sku, ScrollBox _box)
	{
		if(mFilter != null)
		{
			return mFilter.getElementState(_sku, _box);
		}
		
		return EScrollListElementState.E_NORMAL;
	}
	
	public void setElementState(GameObject _go, ScrollBox _box, EScrollListElementState _state)
	{
		if(mFilter != null)
		{
			mFilter.setElementState(_go, _box, _state);			
		}		
	}
	
	public EScrollListElementState getElementState(GameObject _go, ScrollBox _box)
	{
		if(mFilter != null)
		{
			return mFilter.getElementState(_go, _box);
		}
		
		return EScrollListElementState.E_NORMAL;
	}	

	public bool existsElement(string _sku, ScrollBox _box)
	{
		if(mFilter != null)
		{
			return mFilter.existsElement(_sku, _box);
		}
		
		return false;
	}

	public GameObject getElement(string _sku, ScrollBox _box)
	{
		if(mFilter != null)
		{
			return mFilter.getElement(_sku, _box);
		}
		
		return null;
	}

	// Update is called once per frame
	private void Update () 
	{
		if(mFilter != null)
			mFilter.update();
	}
}
