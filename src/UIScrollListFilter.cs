/*
 * A tab in a filtered scroll list: configure stores the filter description, the target ScrollBox,
 * the click callback and the tab's side, then, only when a box is given, finds its Icon, Button
 * and Text children, paints them and builds the list filter through getUpFilter. fill clears the
 * box and runs the filter's fill coroutine into it, keeping the handle so stopFilling or
 * destruction can stop it. The element query methods forward to that filter and return false,
 * E_NORMAL or null when none exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class UIScrollListFilter : IScrollBoxItem 
{
	public enum eSide
	{
		E_BOTTOM = 0,
		E_TOP = 1
	}
	
	GameObject mGOIcon;
	GameObject mGOButton;
	GameObject mGOText;
	
	ScrollBox mGOBox;
	bool mActive = false;
	bool mCanBeClickable = true;
	eSide mSide = eSide.E_BOTTOM;
	
	UIScrollListFilterClass mFilterType;
	IUIScrollListFilterType mFilter;
	Action<GameObject> mCallbackWhenClicked;

	/// <summary>
	/// Handle from the latest fill call; stopFilling and OnDestroy stop only this one.
	/// </summary>
	Coroutine mCoroutine;

	/// <summary>
	/// Setting Active or Clickable reruns the whole configure with the stored values, so the tab is
	/// repainted and its filter rebuilt; there is no Active getter.
	/// </summary>
	public bool Active
	{
		set 
		{
			configure(mFilterType, value, mCanBeClickable, mGOBox, mCallbackWhenClicked, mSide);
		}
	}

	public bool Clickable
	{
		set 
		{
			configure(mFilterType, mActive, value, mGOBox, mCallbackWhenClicked, mSide);
		}
		get 
		{
			return mCanBeClickable;
		}
	}
	
	public UIScrollListFilterClass FilterType
	{
		get{ return mFilterType; }
	}

	public IUIScrollListFilterType Filter
	{
		get{ return mFilter; }
	}


	/// <summary>
	/// Bound to the tab button; passes this tab's GameObject so one callback can serve a row of
	/// tabs.
	/// </summary>
	public void clicked()
	{
		if(mCallbackWhenClicked != null)
		{
			mCallbackWhenClicked(this.gameObject);
		}
	}


	#region MonoBehaviour
	/// <summary>
	/// Lets the filter do per-frame work while this tab exists; nothing runs before configure has
	/// created a filter.
	/// </summary>
	private void Update()
	{
		if(mFilter != null)
			mFilter.update();
	}

	private void OnDestroy()
	{
		if(mCoroutine != null)
			StopCoroutine(mCoroutine);
	}
	#endregion


	#region configure
	/// <summary>
	/// Picks the active tab sprite for the bottom or top style, e.g. E_TOP loads tabtop-active-up.
	/// </summary>
	void __loadBackgroundActive()
	{
		switch (mSide) 
		{
			case eSide.E_BOTTOM:
				mGOButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/tab-active-up");
				break;
				
			case eSide.E_TOP:
				mGOButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/tabtop-active-up");
				break;
		}
	}

	void __loadBackgroundInactive()
	{
		switch (mSide) 
		{
			case eSide.E_BOTTOM:
				mGOButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/tab-inactive-up");
				break;
				
			case eSide.E_TOP:
				mGOButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/tabtop-inactive-up");
				break;
		}		
	}

	/// <summary>
	/// A clickable tab shows the active or inactive sprite in white and accepts clicks; a
	/// non-clickable one shows the active sprite in the disabled tint and ignores clicks.
	/// </summary>
	void __fillButton()
	{
		if (mGOButton == null)
			return;
		
		mGOButton.GetComponent<Button>().onClick.RemoveListener(clicked);
		mGOButton.GetComponent<Button>().onClick.AddListener(clicked);
		
		if(mCanBeClickable)
		{
			if(mActive)
				__loadBackgroundActive();
			else
				__loadBackgroundInactive();
			
			mGOButton.GetComponent<Image>().color = Color.white;
			
			mGOButton.GetComponent<Button>().interactable = true;
		}
		else
		{
			__loadBackgroundActive();
			
			mGOButton.GetComponent<Image>().color = UIUtils.BUTTON_BACKGROUND_DISABLED;
			
			mGOButton.GetComponent<Button>().interactable = false;
		}
	}
	
	/// <summary>
	/// Builds a Resources path from the filter kind plus an -active suffix when the tab is active;
	/// an active favourites tab, for example, loads Icons/star-active. Kinds that use a text label,
	/// and a magic house or rune that cannot be found, hide the icon through its CanvasGroup and
	/// return before anything is loaded.
	/// </summary>
	void __fillIcon()
	{
		if (mGOIcon == null)
			return;
		
		string _suffix = string.Empty;
		if(mActive)
			_suffix = "-active";
		
		string _resources = string.Empty;
		
		if(mFilterType.isObtainedAllCreatures())
		{
			mGOIcon.GetComponent<CanvasGroup>().alpha = 0f;
			
			return;
		}
		else if(mFilterType.isAllCreatures())
		{
			mGOIcon.GetComponent<CanvasGroup>().alpha = 0f;
			
			return;
		}
		else if(mFilterType.isRank())
		{
			mGOIcon.GetComponent<CanvasGroup>().alpha = 0f;
			
			return;
		}
		else if(mFilterType.isFavs())
		{
			_resources = "UI/Assets/Buttons/Icons/star";
		}
		else if(mFilterType.isElement())
		{
			if(mFilterType.getElement() == 0)
			{
				_resources = "UI/Assets/Buttons/Icons/fire";
			}
			else if(mFilterType.getElement() == 1)
			{
				_resources = "UI/Assets/Buttons/Icons/water";
			}
			else if(mFilterType.getElement() == 2)
			{
				_resources = "UI/Assets/Buttons/Icons/earth";
			}
			else if(mFilterType.getElement() == 3)
			{
				_resources = "UI/Assets/Buttons/Icons/air";
			}
		}
		else if(mFilterType.isClass())
		{
			if(mFilterType.getClass() == 0)
			{
				_resources = "UI/Assets/Buttons/Icons/heart";
			}
			else if(mFilterType.getClass() == 1)
			{
				_resources = "UI/Assets/Buttons/Icons/heart";
			}
			else if(mFilterType.getClass() == 2)
			{
				_resources = "UI/Assets/Buttons/Icons/heart";
			}
			else if(mFilterType.getClass() == 3)
			{
				_resources = "UI/Assets/Buttons/Icons/heart";
			}
		}
		else if(mFilterType.isMagicHouse())
		{
			MagicHouseManager.TMagicHouse _house = MagicHouseManager.Instance.getMagicHouseAt(mFilterType.getMagicHouse());
			
			if(_house != null)
			{
				_resources = "UI/Assets/Buttons/Icons/" + _house.Icon;
			}
			else
			{
				mGOIcon.GetComponent<CanvasGroup>().alpha = 0f;	
				return;
			}
		}
		else if(mFilterType.isRune())
		{
			RuneManager.TRuneType _type = RuneManager.Instance.getTypeAt(mFilterType.getRune());
			
			if(_type == null)
			{
				mGOIcon.GetComponent<CanvasGroup>().alpha = 0f;				
				return;
			}
			
			_resources = "UI/Assets/Buttons/Icons/" + _type.IconName;
		}
		
		
		UIUtils.loadRawImageKeepingHeightAR(mGOIcon, _resources + _suffix);
		
		if(mCanBeClickable)
		{
			mGOIcon.GetComponent<RawImage>().color = Color.white;
		}
		else
		{
			mGOIcon.GetComponent<RawImage>().color = UIUtils.BUTTON_ICON_DISABLED;
		}
	}
	
	void __fillText()
	{
		if (mGOText == null)
			return;
		
		// Icon-based kinds hide the label so only the icon shows; the all and rank kinds keep the
		// label that translate writes.
		if(mFilterType.isFavs() || mFilterType.isElement() || mFilterType.isClass() || mFilterType.isMagicHouse() || mFilterType.isRune())
		{
			mGOText.GetComponent<CanvasGroup>().alpha = 0f;
		}
			
		if(mCanBeClickable)
		{
			mGOText.GetComponent<Text>().color = Color.white;
		}
		else
		{
			mGOText.GetComponent<Text>().color = UIUtils.BUTTON_TEXT_DISABLED;
		}
	}

	public void configure(UIScrollListFilterClass _filter, bool _active, bool _clickable, ScrollBox _box, Action<GameObject> _callbackWhenClicked, eSide _side)
	{
		mFilterType = _filter;
		mActive = _active;
		mGOBox = _box;
		mCanBeClickable = _clickable;
		mCallbackWhenClicked = _callbackWhenClicked;
		mSide = _side;
		
		// Without a box nothing is looked up, painted or rebuilt, so mFilter keeps its previous
		// value, and fill does nothing until a box is supplied.
		if(mGOBox != null)
		{
			var _array = this.GetComponentsInChildren<Transform>();
			
			foreach(Transform _t in _array)
			{
				if(_t.name == "Icon")
				{
					mGOIcon = _t.gameObject;
				}
				else if (_t.name == "Button")
				{
					mGOButton = _t.gameObject;
				}
				else if(_t.name == "Text")
				{
					mGOText = _t.gameObject;
				}
			}
			
			__fillButton();
			__fillIcon();
			__fillText();
			
			// Painting runs before the filter is created, since the fill methods read only
			// mFilterType.
			mFilter = UIScrollListFilterClass.getUpFilter(mFilterType);
			
			translate();
		}
	}
	#endregion

	#region overrides
	/// <summary>
	/// Only the all and rank kinds get text; rank 3, for example, becomes the TID_RANK string, a
	/// space and 3.
	/// </summary>
	public override void translate()
	{
		if(mGOText != null)
		{
			if(mFilterType.isAllCreatures())
			{
				mGOText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_ALL");
			}
			else if(mFilterType.isRank())
			{
				mGOText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_RANK") + " " + mFilterType.getRank().ToString();
			}
		}
	}
	#endregion

	public void stopFilling()
	{
		if(mCoroutine != null)
			StopCoroutine(mCoroutine);
	}

	/// <summary>
	/// The box is cleared before the filter's coroutine starts filling it; _selected is passed to
	/// the filter unchanged.
	/// </summary>
	public void fill(int _selected)
	{
		if(mGOBox != null && mFilter != null)
		{
			mGOBox.clear();

			mCoroutine = StartCoroutine(mFilter.fill(mGOBox, _selected));
		}
	}

	/// <summary>
	/// Copies another tab's configuration by reading its private fields, which C# allows within the
	/// same class, then repaints through configure.
	/// </summary>
	public override void clone (GameObject _go)
	{
		configure(_go.GetComponent<UIScrollListFilter>().mFilterType,
		          _go.GetComponent<UIScrollListFilter>().mActive,
		          _go.GetComponent<UIScrollListFilter>().mCanBeClickable,
		          _go.GetComponent<UIScrollListFilter>().mGOBox,
		          _go.GetComponent<UIScrollListFilter>().mCallbackWhenClicked,
		          _go.GetComponent<UIScrollListFilter>().mSide);
	}

	/// <summary>
	/// Element queries by SKU or by GameObject forward to the current filter; with no filter the
	/// setters do nothing.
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

}
