/*
 * Builds a PVP defense team by putting creatures into holder slots. Holders are direct children
 * whose names start with "Creature". Each one has the entry at the same index in mHolderIDs, where
 * an empty string marks a free slot. Tapping a card in the creature scroll list fills the first
 * free slot and marks the card active. Touching a filled holder in Update frees it again. The
 * saved defense ids are queued in configure and placed one per frame once the list holds them.
 * Update reads mHolders, so configure has to run before the first frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenPVPMainSetDefense : MonoBehaviour
{
	private UIScrollList mScrollList = null;
	/// <summary>
	/// Parallel lists: index i of mHolders and mHolderIDs describes the same slot.
	/// </summary>
	private List<GameObject> mHolders = null;
	private List<string> mHolderIDs = null;
	private GameObject mGOButtonTestDefense = null;
	private GameObject mGOButtonSetDefense = null;
	private GameObject mGOGlowHighlightedHolder = null;
    private bool mDirty = true;

	private Action mOnPlayCallback = null;

	/// <summary>
	/// Saved defense ids still waiting for a free slot and for their element to appear in the
	/// scroll list.
	/// </summary>
	private List<string> mToAdd = null;

	/// <summary>
	/// Fills only the first empty slot. When every slot is taken, the tap is ignored.
	/// </summary>
	void __tap(GameObject _go)
	{
		if (_go != null && _go.GetComponent<ListCreatureCircularCard>() != null)
        {
			for (int i = 0; i < mHolderIDs.Count; i++)
            {
				if (mHolderIDs[i] == string.Empty)
				{
					__enableHolder(i, true, _go.GetComponent<ListCreatureCircularCard>().Sku);
					mScrollList.setElementState(_go.GetComponent<ListCreatureCircularCard>().Sku, EScrollListElementState.E_ACTIVE);

					break;
				}
            }
        }
	}

	/// <summary>
	/// The list element is reset before __enableHolder runs, because that call overwrites
	/// mHolderIDs[_idx] with the empty string.
	/// </summary>
	void __untap(int _idx)
	{
		mScrollList.setElementState(mHolderIDs[_idx], EScrollListElementState.E_NORMAL);
		__enableHolder(_idx, false, string.Empty);
	}

	void __onTest()
	{
		if (mOnPlayCallback != null)
		{
			mOnPlayCallback();
		}
	}

	void __onSetDefense()
	{
		// Nothing is sent while every holder is empty.
		if (IDs.Length > 0)
		{
			// For the ids "12" and "7" this parses "{defenders:[12,7]}" and hands the array to
			// PVPManager.
			SimpleJSON.JSONNode defenderCreatures = SimpleJSON.JSONNode.Parse("{defenders:[" + IDs + "]}");
			PVPManager.Instance.setDefenseData(defenderCreatures["defenders"]);
			ManagerGameFlow.getThis().addActionPVPDefenders();
		}
	}

	/// <summary>
	/// Joins the non-empty ids in holder order with commas. For example, ["12", "", "7"] gives
	/// "12,7", and all-empty holders give an empty string.
	/// </summary>
	public string IDs
	{
		get
		{
			string result = string.Empty;

			foreach (string id in mHolderIDs)
			{
				if (id != string.Empty)
				{
	                if (result.Length > 0)
					{
						result += ",";
					}

					result += id;
				}
			}

			return result;
		}
	}

	/// <summary>
	/// Objects without a CanvasGroup are skipped silently.
	/// </summary>
	void __enabled(GameObject _go, bool _enabled)
	{
		if (_go != null)
		{
			CanvasGroup group = _go.GetComponent<CanvasGroup>();
			if (group != null)
			{
				group.alpha = (_enabled) ? 1.0f : 0.0f;
				group.interactable = group.blocksRaycasts = _enabled;
			}
		}
	}

	/// <summary>
	/// The id is stored even when disabling. The method searches every descendant named Anchor or
	/// CreatureBasicInfo. The portrait and info are refreshed only when enabling with a known
	/// creature. When disabling, the old portrait just becomes invisible.
	/// </summary>
	void __enableHolder(int _idx, bool _enabled, string _id)
	{
		if (mHolders[_idx] != null && mHolderIDs[_idx] != null)
		{
			mHolderIDs[_idx] = _id;

			Transform[] transforms = mHolders[_idx].GetComponentsInChildren<Transform>();
			foreach (Transform t in transforms)
			{
				if (t.name == "Anchor")
				{
					__enabled(t.gameObject, _enabled);
					if (_enabled && _id != string.Empty)
					{
						CreatureData creature = CreatureManager.Instance.get(_id);
						if (creature != null)
						{
							t.GetComponent<RawImage>().texture = creature.PortraitTexture;
						}
					}
				}
				else if (t.name == "CreatureBasicInfo")
				{
					__enabled(t.gameObject, _enabled);
					if (_enabled && _id != string.Empty)
					{
						CreatureData creature = CreatureManager.Instance.get(_id);
						if (creature != null)
						{
							t.GetComponent<ScreenPVPMainCreatureBasicInfo>().setCreatureData(creature);
						}
					}
				}
			}
		}
	}

	void __updateInteractable()
	{
		foreach (string id in mHolderIDs)
		{
			if (id != string.Empty)
			{
				mGOButtonTestDefense.GetComponent<Button>().interactable = true;
				mGOGlowHighlightedHolder.GetComponent<CanvasGroup>().alpha = 1.0f;
			}
		}

		mGOButtonTestDefense.GetComponent<Button>().interactable = true;
		mGOGlowHighlightedHolder.GetComponent<CanvasGroup>().alpha = 0.0f;
	}

	public void configure(Action _onPlayCallback)
	{
		mOnPlayCallback = _onPlayCallback;

		mScrollList = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, gameObject, false, false, false, new UIScrollListFilterClass[] { UIScrollListFilterClass.idObtainedAll(false, false, CreatureStats.eMode.E_NONE, false, false, false, true, true) });

		mHolders = new List<GameObject>();
		mHolderIDs = new List<string>();

		mScrollList.setCallbackTapElement(__tap);

		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in transforms)
		{
			// Only direct children count as holders. Slot order follows the hierarchy order
			// returned by GetComponentsInChildren.
			if (t.name.StartsWith("Creature") && t.transform.parent.gameObject == gameObject)
			{
				mHolders.Add(t.gameObject);
				mHolderIDs.Add(string.Empty);
			}
			else if (t.name == "ButtonTestDefense")
			{
				mGOButtonTestDefense = t.gameObject;
				mGOButtonTestDefense.GetComponent<Button>().onClick.AddListener(__onTest);
			}
			else if (t.name == "GlowHighlightedHolder")
			{
				mGOGlowHighlightedHolder = t.gameObject;
			}
			else if (t.name == "ButtonSetDefense")
			{
				mGOButtonSetDefense = t.gameObject;
				mGOButtonSetDefense.GetComponent<Button>().onClick.AddListener(__onSetDefense);
			}
		}
		__updateInteractable();

		// Every slot starts empty and hidden.
		for (int i = 0; i < mHolders.Count; i++)
		{
			__enableHolder(i, false, string.Empty);
		}

		mToAdd = new List<string>();
		// The ids are queued rather than placed at once, because Update places each one only after
		// the scroll list reports that its element exists.
		foreach (string id in PVPManager.Instance.DefenseCreatures)
		{
			mToAdd.Add(id);
		}
	}

	public void translate()
	{
		foreach (GameObject holder in mHolders)
		{
			Transform[] transforms = holder.GetComponentsInChildren<Transform>();
			foreach (Transform t in transforms)
			{
				if (t.name == "CreatureBasicInfo")
				{
					t.GetComponent<ScreenPVPMainCreatureBasicInfo>().translate();
				}
			}
		}
	}

	void Update()
	{
		// A press inside a filled holder frees that holder. Only the first matching holder is
		// handled.
		if (UIUtils.hasPressed())
		{
			GameObject go = UIUtils.getTouchedUIGO();
			for (int i = 0; i < mHolders.Count; i++)
			{
				if (UIUtils.is1stChildOf2nd(go, mHolders[i]) && mHolderIDs[i] != string.Empty)
				{
					__untap(i);
					break;
				}
			}
		}

		// At most one queued id is placed per frame. If the head id never appears in the list, or
		// no slot is free, it stays queued and blocks the ids behind it.
		if (mScrollList != null && mHolderIDs != null && mToAdd != null && mToAdd.Count > 0 && mScrollList.existsElement(mToAdd[0]))
		{
			for (int i = 0; i < mHolderIDs.Count; i++)
			{
				if (mHolderIDs[i] == string.Empty)
				{
					__enableHolder(i, true, mToAdd[0]);
					mScrollList.setElementState(mToAdd[0], EScrollListElementState.E_ACTIVE);

					mToAdd.RemoveAt(0);

					break;
				}
			}
		}
	}
}
