/*
 * Builds a filterable list out of two ScrollBox objects created under one parent: a tab strip
 * holding one filter tab per UIScrollListFilterClass, and a content box that the active filter
 * fills. Each tab is configured with __setMainTab as its callback. Choosing a tab replaces
 * mGOFilterClone with a fresh copy of that tab, which becomes the active filter, fills the box
 * from mSelected and fires the tab-changed callback. If no tab strip exists and exactly one filter
 * is given, a unique-filter prefab fills the box instead. Element queries go to the unique filter
 * when present, else to the clone, and clean() destroys every object this class created.
 */
using UnityEngine;



public class UIScrollList{

	//Variables
	private ScrollBox 				mGOTabBox;
	private GameObject 				mGOUniqueFilter;
	private ScrollBox 				mGOBox;
	/// <summary>
	/// Copy of the chosen tab, placed over the strip; destroyed and re-instantiated on every tab
	/// change, and only set in tab mode.
	/// </summary>
	private GameObject 				mGOFilterClone;
	/// <summary>
	/// Set from _params[0] in __create and from the clone's FilterType in __setMainTab; stays null
	/// if __create builds neither mode.
	/// </summary>
	private UIScrollListFilterClass mCurrentFilter;
	private System.Action 			mCallbackTabChanged;
	/// <summary>
	/// Index handed to fill() on the active filter; starts at 0 and only changes through
	/// __setSelected.
	/// </summary>
	private int						mSelected;

	/*-------*/
    private UIScrollList( ){}
    
	/// <summary>
	/// The four constructors differ only in defaults: filter and box names "Filter" and "Box", no
	/// scroll bar, and tabs on the bottom side unless given.
	/// </summary>
	public UIScrollList(ScrollBox.eScrollType _scrollType, GameObject _parent, bool _multiple, bool _center, bool _canPick, params UIScrollListFilterClass[] _params)
    {
		__create(_scrollType, _parent, _multiple, _center, _canPick, "Filter", "Box", false, UIScrollListFilter.eSide.E_BOTTOM, _params);
    }
    
	public UIScrollList(ScrollBox.eScrollType _scrollType, GameObject _parent, bool _multiple, bool _center, bool _canPick, string _filterName, string _boxName, params UIScrollListFilterClass[] _params)
    {
		__create(_scrollType, _parent, _multiple, _center, _canPick, _filterName, _boxName, false, UIScrollListFilter.eSide.E_BOTTOM, _params);
    }
    
	public UIScrollList(ScrollBox.eScrollType _scrollType, GameObject _parent, bool _multiple, bool _center, bool _canPick, string _filterName, string _boxName, bool _scrollBar, params UIScrollListFilterClass[] _params)
    {
		__create(_scrollType, _parent, _multiple, _center, _canPick, _filterName, _boxName, _scrollBar, UIScrollListFilter.eSide.E_BOTTOM, _params);
	}
	
	public UIScrollList(ScrollBox.eScrollType _scrollType, GameObject _parent, bool _multiple, bool _center, bool _canPick, UIScrollListFilter.eSide _side, params UIScrollListFilterClass[] _params)
	{
		__create(_scrollType, _parent, _multiple, _center, _canPick, "Filter", "Box", false, _side, _params);
	}

	/*-------*/
	public int Selected { get { return mSelected; } }
	public UIScrollListFilterClass Filter { get { return mCurrentFilter; } }
	/// <summary>
	/// Element at index 0 of the content box, or null without a box.
	/// </summary>
	public GameObject First { get { if (mGOBox != null) { return mGOBox.getAt(0); }; return null; } }
	public GameObject PickedElement { get { if (mGOBox != null) { return mGOBox.PickedElement; }; return null; } }
	public GameObject OriginalElement { get { if (mGOBox != null) { return mGOBox.OriginalElement; }; return null; } }
	public int Count { get { if (mGOBox != null) { return mGOBox.Count; }; return 0; } }
	public ScrollBox Box { get { return mGOBox; } }
	/// <summary>
	/// Asks the unique filter first, then the clone; with neither it reports true, so a list with
	/// no active filter counts as loaded.
	/// </summary>
	public bool Loaded { get { if (mGOUniqueFilter != null && mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>() != null) { return mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().Filter.Loaded; }; if (mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>()) { return mGOFilterClone.GetComponent<UIScrollListFilter>().Filter.Loaded; }; return true; } }

	public ScrollBox.ePolicyWhenReleasedElement PolicyWhenReleaseElement
	{
		set
		{
			if (mGOBox != null)
			{
				mGOBox.PolicyWhenReleaseElement = value;
			}
		}
	}

	/// <summary>
	/// Hides through a CanvasGroup instead of deactivating objects: alpha 0 plus interactable and
	/// blocksRaycasts off hides both boxes and stops their input, and the group is added the first
	/// time it is needed.
	/// </summary>
	public bool Visible
	{
		set
		{
			if (mGOBox != null)
			{
				CanvasGroup cg = mGOBox.gameObject.GetComponent<CanvasGroup>();
				if (cg == null)
				{
					cg = mGOBox.gameObject.AddComponent<CanvasGroup>();
				}
				cg.alpha = (value) ? 1.0f : 0.0f;
				cg.interactable = cg.blocksRaycasts = value;
			}

			if (mGOTabBox != null)
			{
				CanvasGroup cg = mGOTabBox.gameObject.GetComponent<CanvasGroup>();
				if (cg == null)
				{
					cg = mGOTabBox.gameObject.AddComponent<CanvasGroup>();
				}
				cg.alpha = (value) ? 1.0f : 0.0f;
				cg.interactable = cg.blocksRaycasts = value;
			}
		}
	}

	public bool CalculateAlpha
	{
		set
		{
			if(mGOBox != null)
			{
				mGOBox.CalculateAlpha = value;
			}
		}
	}

	/*-------*/
	public void onFinishedReleasingElement()
	{
		// Registered in __create as the box's finish-release callback; for creature filters it
		// re-enables the card on the original element, except when the release policy is
		// E_DESTROY. The gatcha and rune branches do nothing.
		if (isCreatures())
		{
			if (mGOBox != null && mGOBox.PolicyWhenReleaseElement != ScrollBox.ePolicyWhenReleasedElement.E_DESTROY)
			{
				mGOBox.OriginalElement.GetComponent<ListCreatureCircularCard>().Enabled = true;
			}
		}
		else if (isGatcha())
		{

		}
		else if( isRunes())
		{

		}
	}

	public bool isCreatures()
	{
		// All three is* checks read mCurrentFilter, so they throw a NullReferenceException when
		// __create set no filter.
		return (mCurrentFilter.isAllCreatures() || mCurrentFilter.isObtainedAllCreatures() || mCurrentFilter.isObtainedCreature());
	}

	public bool isGatcha()
	{
		return (mCurrentFilter.isGatchaChests() || mCurrentFilter.isGatchaStones());
	}

	public bool isRunes()
	{
		return mCurrentFilter.isRune();
	}

	/*-------*/
	private void __setMainTab(GameObject _tab)
	{
		// Acts only for a tab that carries a UIScrollListFilter and whose filter differs from the
		// current one, so clicking the active tab again does nothing.
		if (mGOTabBox != null && _tab != null && _tab.GetComponent<UIScrollListFilter>() != null)
		{ 
			if (_tab.GetComponent<UIScrollListFilter>().FilterType != mCurrentFilter)
			{ 
				// DestroyImmediate makes Unity's overloaded null check report the field as null at
				// once, so the next check always creates a new clone.
				if (mGOFilterClone != null)
				{
					MonoBehaviour.DestroyImmediate(mGOFilterClone);
				}

				if (mGOFilterClone == null)
				{
					mGOFilterClone = (GameObject)MonoBehaviour.Instantiate(_tab);
					// Instantiate copies the tab's GameObject, and clone(_tab) is called on the
					// copy's filter component with the source tab.
					mGOFilterClone.GetComponent<UIScrollListFilter>().clone(_tab);
				}

				if (mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>() != null)
				{ 
					// Passing false keeps local values on reparenting; the world position is then
					// copied from the tab so the clone sits exactly over it, and being the last
					// sibling draws it above the strip.
					mGOFilterClone.transform.SetParent(mGOTabBox.transform.parent, false);
					mGOFilterClone.transform.position = _tab.transform.position;
					mGOFilterClone.transform.SetAsLastSibling();

					// Every tab in the strip is marked inactive and only the clone is marked
					// active, so one active filter is shown at a time.
					for (int i = 0; i < mGOTabBox.Count; ++i)
					{
						GameObject go = mGOTabBox.getAt(i);

						if (go != null && go.GetComponent<UIScrollListFilter>() != null)
						{
							go.GetComponent<UIScrollListFilter>().Active = false;
						}
					}

					mGOFilterClone.GetComponent<UIScrollListFilter>().Active = true;
					mCurrentFilter = mGOFilterClone.GetComponent<UIScrollListFilter>().FilterType;
					// The box is refilled through the new filter at the current selection index
					// before listeners hear of the change.
					mGOFilterClone.GetComponent<UIScrollListFilter>().fill(mSelected);
					if (mCallbackTabChanged != null)
					{
						mCallbackTabChanged();
					}
				}
			}
		}
	}

	private void __create(ScrollBox.eScrollType _scrollType, GameObject _parent, bool _multiple, bool _center, bool _canPick, string _filterName, string _boxName, bool _scrollBar, UIScrollListFilter.eSide _side, params UIScrollListFilterClass[] _params)
	{
		// The tab strip is always single-select, centered, without scroll bar and not pickable;
		// only the content box uses the caller's options.
		GameObject GOtab = ScrollBox.create(false, true, false, _parent, _parent, _filterName, _scrollType, false, 0);
		GameObject GObox = ScrollBox.create(_multiple, _center, _scrollBar, _parent, _parent, _boxName, _scrollType, _canPick, 0);

		if (GObox != null)
		{
			if (GOtab != null)
			{
				mGOTabBox = GOtab.GetComponent<ScrollBox>();
			}

			mGOBox = GObox.GetComponent<ScrollBox>();

			if (mGOBox != null)
			{
				if (mGOTabBox != null)
				{
					bool first = true;

					// One tab per filter, built from the bottom or top prefab by _side; only the
					// first tab gets first == true.
					foreach (UIScrollListFilterClass param in _params)
					{
						GameObject tmp = null;
						if (_side == UIScrollListFilter.eSide.E_BOTTOM)
						{
							tmp = (GameObject)MonoBehaviour.Instantiate(Resources.Load("UI/Prefabs/Lists/UIScrollListFilter"));
						}
						else
						{
							tmp = (GameObject)MonoBehaviour.Instantiate(Resources.Load("UI/Prefabs/Lists/UIScrollListTopFilter"));
						}

						// Giving each tab __setMainTab as its callback is how tab clicks reach
						// this class.
						tmp.GetComponent<UIScrollListFilter>().configure(param, first, true, mGOBox, __setMainTab, _side);
						mGOTabBox.add(tmp, true);

						if (first)
						{
							first = false;
						}
					}

					// Needs at least one filter, since tab 0 and _params[0] are read here.
					mGOTabBox.getAt(0).GetComponent<UIScrollListFilter>().clicked();
					// Assigned after clicked() returns, so the stored filter is _params[0]
					// whatever clicked() did.
					mCurrentFilter = _params[0];
					mGOBox.setCallbackFinishRelease(onFinishedReleasingElement);
				}
				else if (_params.Length == 1)
				{
					mGOUniqueFilter = (GameObject)MonoBehaviour.Instantiate(Resources.Load("UI/Prefabs/Lists/UIScrollListUniqueFilter"));
					mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().configure(_params[0]);
					mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().fill(mGOBox, 0);
					// Attached to the caller's parent with local values kept (worldPositionStays
					// false).
					mGOUniqueFilter.transform.SetParent(_parent.transform, false);

					mCurrentFilter = _params[0];
					mGOBox.setCallbackFinishRelease(onFinishedReleasingElement);
				}
			}
		}
	}

	/// <summary>
	/// Clears each box before destroying its GameObject. The clone and unique filter are separate
	/// objects and need their own destroy. The fields keep their references, but Unity's null
	/// checks treat destroyed objects as null, so the later guards still hold.
	/// </summary>
	public void clean()
	{
		if (mGOBox != null)
		{
			mGOBox.clear();
			MonoBehaviour.DestroyImmediate(mGOBox.gameObject);
		}

		if (mGOTabBox != null)
		{
			mGOTabBox.clear();
			MonoBehaviour.DestroyImmediate(mGOTabBox.gameObject);
		}

		if (mGOUniqueFilter != null)
		{
			MonoBehaviour.DestroyImmediate(mGOUniqueFilter);
		}

		if (mGOFilterClone != null)
		{
			MonoBehaviour.DestroyImmediate(mGOFilterClone);
		}
	}

	/*-------*/
	public void setCallbackPickElements(System.Action<GameObject, GameObject> _callback)
	{
		// The element callbacks pass straight to the content box and are dropped silently when
		// there is no box.
		if (mGOBox != null)
		{
			mGOBox.setCallbackPickElements(_callback);
		}
	}

	public void setCallbackReleaseElements(System.Action _callback)
	{
		if (mGOBox != null)
		{
			mGOBox.setCallbackReleaseElements(_callback);
		}
	}
	
	public void setCallbackTapElement(System.Action<GameObject> _callback)
	{
		if (mGOBox != null)
		{
			mGOBox.setCallbackTapElement(_callback);
		}
	}

	public void setCallbackTapDisabledElement(System.Action<GameObject> _callback)
	{
		if (mGOBox != null)
		{
			mGOBox.setCallbackTapDisabledElement(_callback);
		}
	}
	
	public void setCallbackClickElement(System.Action<GameObject> _callback)
	{
		if (mGOBox != null)
		{
			mGOBox.setCallbackClickElement(_callback);
		}
	}

	public void setCallbackTabChanged(System.Action _callback)
	{
		// Stored here, not on a box; __setMainTab invokes it after each tab change.
		mCallbackTabChanged = _callback;
	}
	
	/*-------*/
	public GameObject getAt(int _idx)
	{
		if (mGOBox != null)
		{
			return mGOBox.getAt(_idx);
		}

		return null;
	}
	
	public void translate()
	{
		// Retranslates the box, then each tab in the strip; the clone is not translated here.
		if (mGOBox != null) { mGOBox.translate(); }

		if (mGOTabBox != null)
		{
			for (int i = 0; i < mGOTabBox.Count; ++i)
			{
				GameObject go = mGOTabBox.getAt(i);

				if (go != null && go.GetComponent<UIScrollListFilter>() != null)
				{
					go.GetComponent<UIScrollListFilter>().translate();
				}
			}
		}
	}
	
	/*-------*/
	public void setSelected(GameObject _selected)
	{
		// Looks the element up by reference among the box's elements; if it is not found nothing
		// changes.
		if (mGOBox != null)
		{
			for (int i = 0; i < mGOBox.Count; ++i)
			{
				if (_selected == mGOBox.getAt(i))
				{
					__setSelected(i);
					return;
				}
			}
		}
	}

	private void __setSelected(int _selected)
	{
		// Acts only in tab mode (a clone exists) for an index inside the box that differs from the
		// current one; with Count 5, index 5 or -1 is ignored, and so is the current index, so no
		// refill happens.
		if (mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>() != null && mGOBox != null && _selected >= 0 && _selected < mGOBox.Count && _selected != Selected)
		{
			mSelected = _selected;
			mGOFilterClone.GetComponent<UIScrollListFilter>().fill(mSelected);
		}
	}

	private GameObject __findNextTab(int _current)
	{
		if(mGOTabBox != null)
		{
			// Scans circularly from the tab after _current and returns the first clickable one, or
			// null once the scan wraps back to _current. With 3 tabs and _current 1 it checks 2,
			// then 0, then meets 1 and returns null; with 1 tab it returns null at once.
			int loops = (_current + 1) % mGOTabBox.Count;

			for(int i = 0; i < mGOTabBox.Count; ++i)
			{
				if(loops == _current)
				{
					return null;
				}

				GameObject go = mGOTabBox.getAt(loops);

				if(go != null && go.GetComponent<UIScrollListFilter>() != null && go.GetComponent<UIScrollListFilter>().Clickable)
				{
					return go;
				}

				loops = (loops + 1) % mGOTabBox.Count;
			}
		}

		return null;
	}

	/// <summary>
	/// _filterID is a tab index in the strip. Nothing happens unless the tab's Clickable flag
	/// actually changes.
	/// </summary>
	public void setFilterEnabled(int _filterID, bool _enabled)
	{
		if(mGOTabBox != null)
		{
			for(int i = 0; i < mGOTabBox.Count; ++i)
			{
				GameObject go = mGOTabBox.getAt(i);

				if(i == _filterID && go != null && go.GetComponent<UIScrollListFilter>() != null && go.GetComponent<UIScrollListFilter>().Clickable != _enabled)
				{
					go.GetComponent<UIScrollListFilter>().Clickable = _enabled;

					// Disabling a tab moves to the next clickable tab after it; __setMainTab
					// ignores that tab if its filter is already the current one.
					if(!_enabled && i == _filterID)
					{
						GameObject newTab = __findNextTab(i);

						if(newTab != null)
						{
							__setMainTab(newTab);
						}
					}

					return;
				}
			}
		}
	}
	
	public GameObject getFilterTab(UIScrollListFilterClass _filter)
	{
		if(mGOTabBox != null)
		{
			for(int i = 0; i < mGOTabBox.Count; ++i)
			{
				GameObject go = mGOTabBox.getAt(i);
				
				// First tab whose filter Compare()s equal to _filter, or null when no tab matches
				// or there is no strip.
				if(go != null && go.GetComponent<UIScrollListFilter>() != null && go.GetComponent<UIScrollListFilter>().FilterType.Compare(_filter))
				{
					return go;
				}
			}
		}

		return null;
	}

	public void refillCurrent()
	{
		// stopFilling() runs before fill() so the refill starts over from mSelected. The clone is
		// used first, then the unique filter.
		if (mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>() != null)
		{
			mGOFilterClone.GetComponent<UIScrollListFilter>().stopFilling();
			mGOFilterClone.GetComponent<UIScrollListFilter>().fill(mSelected);
		}
		else if (mGOUniqueFilter != null && mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>() != null)
		{
			mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().stopFilling();
			mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().fill(mGOBox, mSelected);
		}
	}
	
	/*-------*/
	public bool isBox(GameObject _go)
	{
		// True only for the content box's own GameObject, not for the tab strip or elements inside
		// the box.
		return (mGOBox != null && mGOBox.gameObject == _go);
	}

	/// <summary>
	/// The element methods below route the same way: to the unique filter when there is one, else
	/// to the clone, and both need the content box.
	/// </summary>
	public void setElementEnabled(string _sku, bool _enabled)
	{
		if (mGOUniqueFilter != null && mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>() != null)
		{
			if (mGOBox != null)
			{
				mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().setElementEnabled(_sku, mGOBox, _enabled);
			}
		}
		else
		{
			if (mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>() != null && mGOBox != null)
			{
				mGOFilterClone.GetComponent<UIScrollListFilter>().setElementEnabled(_sku, mGOBox, _enabled);
			}
		}
	}

	public bool getElementEnabled(string _sku)
	{
		if (mGOUniqueFilter != null && mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>() != null)
		{ 
			return mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().getElementEnabled(_sku, mGOBox);
		}
		else
		{
			if (mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>() != null && mGOBox != null)
			{
				return mGOFilterClone.GetComponent<UIScrollListFilter>().getElementEnabled(_sku, mGOBox);
			}
		}

		// No active filter: elements report disabled.
		return false;
	}

	public void setElementEnabled(GameObject _go, bool _enabled)
	{
		if (mGOUniqueFilter != null && mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>() != null)
		{
			if (mGOBox != null)
			{
				mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().setElementEnabled(_go, mGOBox, _enabled);
			}
		}
		else
		{
			if (mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>() != null && mGOBox != null)
			{
				mGOFilterClone.GetComponent<UIScrollListFilter>().setElementEnabled(_go, mGOBox, _enabled);
			}
		}
	}

	public bool getElementEnabled(GameObject _go)
	{
		if (mGOUniqueFilter != null && mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>() != null)
		{
			return mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().getElementEnabled(_go, mGOBox);
		}
		else
		{
			if (mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>() != null && mGOBox != null)
			{
				return mGOFilterClone.GetComponent<UIScrollListFilter>().getElementEnabled(_go, mGOBox);
			}
		}

		return false;
	}

	public void setEnabled(bool _enabled)
	{
		// Applies the flag to each element now in the box, one call per element, through the same
		// routing.
		for (int i = 0; i < Count; ++i)
		{
			GameObject go = getAt(i);
			
			if (go != null)
			{
				setElementEnabled(go, _enabled);
			}
		}
	}

	public void setElementState(string _sku, EScrollListElementState _state)
	{
		if (mGOUniqueFilter != null && mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>() != null)
		{ 
			if (mGOBox != null)
			{
				mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().setElementState(_sku, mGOBox, _state);
			}
		}
		else
		{
			if (mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>() != null && mGOBox != null)
			{
				mGOFilterClone.GetComponent<UIScrollListFilter>().setElementState(_sku, mGOBox, _state);
			}
		}
	}
	
	public EScrollListElementState getElementState(string _sku)
	{
		if (mGOUniqueFilter != null && mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>() != null)
		{
			return mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().getElementState(_sku, mGOBox);
		}
		else
		{
			if (mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>() != null && mGOBox != null)
			{
				return mGOFilterClone.GetComponent<UIScrollListFilter>().getElementState(_sku, mGOBox);
			}
		}
		
		// No active filter: every element reads as E_NORMAL.
		return EScrollListElementState.E_NORMAL;
	}
	
	public GameObject getElement( string _sku )
	{
		if( mGOUniqueFilter != null && mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>() != null )
		{
			return mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().getElement(_sku, mGOBox);
		}
		else
		{
			if( mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>() != null && mGOBox != null )
			{
				return mGOFilterClone.GetComponent<UIScrollListFilter>().getElement(_sku, mGOBox);
			}
		}
		
		// Null when there is no active filter.
		return null;
	}

	public void setElementState(GameObject _go, EScrollListElementState _state)
	{
		if (mGOUniqueFilter != null && mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>() != null)
		{ 
			if (mGOBox != null)
			{
				mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().setElementState(_go, mGOBox, _state);
			}
		}
		else
		{
			if (mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>() != null && mGOBox != null)
			{
				mGOFilterClone.GetComponent<UIScrollListFilter>().setElementState(_go, mGOBox, _state);
			}
		}
	}
	
	public EScrollListElementState getElementState(GameObject _go)
	{
		if (mGOUniqueFilter != null && mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>() != null)
		{
			return mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().getElementState(_go, mGOBox);
		}
		else
		{
			if (mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>() != null && mGOBox != null)
			{
				return mGOFilterClone.GetComponent<UIScrollListFilter>().getElementState(_go, mGOBox);
			}
		}
		
		return EScrollListElementState.E_NORMAL;
	}

	public void setState(EScrollListElementState _state)
	{
		// Pushes one state to every element now in the box.
		for (int i = 0; i < Count; ++i)
		{
			GameObject go = getAt(i);
			
			if (go != null)
			{
				setElementState(go, _state);
			}
		}
	}

	public bool existsElement( string _sku )
	{
		if( mGOUniqueFilter != null && mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>() != null )
		{
			return mGOUniqueFilter.GetComponent<UIScrollListUniqueFilter>().existsElement(_sku, mGOBox);
		}
		else
		{
			if( mGOFilterClone != null && mGOFilterClone.GetComponent<UIScrollListFilter>() != null && mGOBox != null )
			{
				return mGOFilterClone.GetComponent<UIScrollListFilter>().existsElement(_sku, mGOBox);
			}
		}

		// No active filter: reports the element as absent.
		return false;
	}

	public void scrollTo(float _position)
	{
		if (mGOBox != null)
		{
			// The value goes to the box's ScrollPosition setter unchanged; its range is whatever
			// ScrollBox accepts.
			mGOBox.ScrollPosition = _position;
		}
	}
}
