/*
 * One sort tab in the trade offers list. configure stores the sort type, the selection callback
 * and the starting state, finds the "Button" and "Text" children, wires the button to filter and
 * sets the label through translate. A click calls the callback with this tab's type and shows the
 * active sprite. reset and active only swap the button sprite between the inactive and active
 * images.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScreenTradeSystemOffersFilter : IScrollBoxItem
{
	//-----------------------------------------------
	// Attributes
	//-----------------------------------------------
	private eType mType;
	private System.Action<eType> mApplyFilterCallback;

	private GameObject mGOButton;
	private GameObject mGOText;
	/// <summary>
	/// Only read by clone, to pass the starting state on to the copy.
	/// </summary>
	private bool mActive;

	//-----------------------------------------------
	// Methods
	//-----------------------------------------------
	public eType Type { get { return mType; } }

	/// <summary>
	/// Set the filter as the active one.
	/// </summary>
	private void filter()
	{
		// Without a callback, a click changes nothing, not even the sprite.
		if(mApplyFilterCallback != null)
		{
			mApplyFilterCallback(mType);

			mGOButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/tab-active-up");
		}
	}

	/// <summary>
	/// Set item params.
	/// </summary>
	/// <param name="_type">Filter type.</param>
	/// <param name="_applyFilterCallback">Callback invoked when the filter is selected.</param>
	/// <param name="_enabled">Whether the filter starts as active.</param>
	public void configure(eType _type, System.Action<eType> _applyFilterCallback, bool _enabled)
	{
		mType = _type;
		mApplyFilterCallback = _applyFilterCallback;
		mActive = _enabled;

		Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
		for(int i = 0; i < childs.Length; i++)
		{
			if(childs[i].name == "Button")
			{
				childs[i].GetComponent<Button>().onClick.AddListener (filter);

				mGOButton = childs[i].gameObject;
			}
			else if(childs[i].name == "Text")
			{
				mGOText = childs[i].gameObject;
			}
		}

		// A false value does not load the inactive sprite, so the button keeps whatever sprite the
		// prefab has.
		if(_enabled)
		{
			mGOButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/tab-active-up");
		}

		translate ();
	}

	public override void clone(GameObject _go)
	{
		// Copies the other item's type, callback and starting state, so both items call back into
		// the same handler.
		configure(_go.GetComponent<ScreenTradeSystemOffersFilter>().mType, 
		          _go.GetComponent<ScreenTradeSystemOffersFilter>().mApplyFilterCallback,
		          _go.GetComponent<ScreenTradeSystemOffersFilter>().mActive);
	}

	/// <summary>
	/// Set filter as inactive.
	/// </summary>
	public void reset()
	{
		if(mGOButton != null)
		{
			mGOButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/tab-inactive-up");
		}
	}

	/// <summary>
	/// Set filter as active.
	/// </summary>
	public void active()
	{
		if(mGOButton != null)
		{
			mGOButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/tab-active-up");
		}
	}

	/// <summary>
	/// Translate the item.
	/// </summary>
	public override void translate()
	{
		if(mGOText != null)
		{
			// Each type maps to one translation key, so calling translate again after a language
			// change rewrites the label.
			switch(mType)
			{
				case eType.E_RANK:
				{
					mGOText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_SORT_BY_RANK");
				}break;

				case eType.E_RECOMENDED:
				{
					mGOText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_SORT_BY_RECOMENDED");
				}break;

				case eType.E_TIME_REMAINING:
				{
					mGOText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_SORT_BY_REMAINING_TIME");
				}break;
			}
		}
	}

	//-----------------------------------------------
	// Delegates & Events
	//-----------------------------------------------
	public enum eType
	{
		E_TIME_REMAINING,
		E_RANK,
		E_RECOMENDED
	}
}
