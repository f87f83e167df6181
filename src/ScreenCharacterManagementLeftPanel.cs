/*
 * Left-side detail panel of character management for one creature: a favourites button, basic info
 * and a horizontal spell list. configure wires the button, instantiates the basic info under its
 * anchor, and hides everything. setCreatureSku looks up the creature's data and, when found, fills
 * the info, rebuilds the spell list and shows the controls. The favourite toggle goes through game
 * flow; once it reports done, the button icon and label are refreshed and the owner's callback
 * receives the new favourite state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScreenCharacterManagementLeftPanel : MonoBehaviour
{
    private GameObject mGOFavsButton = null;
    private GameObject mGOCreatureInfo = null;
    private GameObject mGOButtonGodAltar = null;

    private GameObject mGOCreatureInfoAnchor = null;

    /// <summary>
    /// Set by configure; receives IsFavorite after each favourite change finishes, and may be null.
    /// </summary>
    private Action<bool> mCallbackToAddFavs = null;

	private CreatureData mData = null;

	private GameObject mGOSpellsTooltipAnchor = null;
	private string mCreatureSku = null;

	private UIScrollList mScrollList = null;

    private void __addToFavs()
    {
        // Uses the sku from the last setCreatureSku call, even when no data was found for it.
        ManagerGameFlow.getThis().addActionCreatureFavorite(mCreatureSku, __addToFavsDone);
    }

    private void __addToFavsDone()
    {
        __configureFavsButton();

        if (mCallbackToAddFavs != null)
        {
            // Reads IsFavorite from the data object fetched in setCreatureSku once game flow
            // reports the action finished.
            mCallbackToAddFavs(mData.IsFavorite);
        }
	}

    private void __configureFavsButton()
    {
        if (mData != null && mGOFavsButton != null)
        {
            if (mData.IsFavorite)
            {
                // The icon comes from Resources: "min-bar" for a favourite, "cross-add" otherwise.
                // translate then sets the matching label.
                mGOFavsButton.transform.Find("Icon").GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Buttons/Icons/min-bar");
            }
            else
            {
                mGOFavsButton.transform.Find("Icon").GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Buttons/Icons/cross-add");
            }
        }
        translate();
    }

    private void __visible(GameObject _go, bool _visible)
    {
        if (_go != null)
        {
            // Assumes the object has a CanvasGroup. Hiding sets alpha 0 and turns off interaction,
            // but the object stays active.
            var __cg = _go.GetComponent<CanvasGroup>();
            __cg.alpha = (_visible) ? 1f : 0f;
            __cg.interactable = _visible;
        }
    }

    /// <summary>
    /// The three controls are shown or hidden together; any that are null are skipped.
    /// </summary>
    private void __visible(bool _visible)
    {
        __visible(mGOFavsButton, _visible);
        __visible(mGOCreatureInfoAnchor, _visible);
        __visible(mGOButtonGodAltar, _visible);
    }

    public void configure(Action<bool> _callbackToAddFavs)
    {
        mCallbackToAddFavs = _callbackToAddFavs;

        Transform[] components = gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < components.Length; i++)
        {
            // setting the left buttons ************
            if (components[i].name == "ButtonAddFavs")
            {
                mGOFavsButton = components[i].gameObject;
                // Removing before adding keeps a repeated configure from registering __addToFavs
                // twice, which would run the favourite action twice per click.
                components[i].gameObject.GetComponent<Button>().onClick.RemoveListener(__addToFavs);
                components[i].gameObject.GetComponent<Button>().onClick.AddListener(__addToFavs);
            }

            // setting the creature info ************
            else if (components[i].name == "CreatureBasicInfoAnchor")
            {
                mGOCreatureInfoAnchor = components[i].gameObject;
                mGOCreatureInfo = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Panels/CreatureBasicInfo"));
                mGOCreatureInfo.transform.SetParent(components[i], false);
            }

            else if (components[i].name == "SpellsTooltipAnchor")
            {
				mGOSpellsTooltipAnchor = components[i].gameObject;
            }
        }


        // Everything stays hidden until a creature with data is set.
        __visible(false);
    }

    public void setCreatureSku(string _creatureSku)
    {
		mCreatureSku = _creatureSku;

        // A null or empty sku, or one with no data, only updates mCreatureSku; the earlier data,
        // info and spell list stay as they were.
        if (mGOCreatureInfo != null && _creatureSku != null && _creatureSku != "")
        {
			mData = CreatureManager.Instance.get(_creatureSku);
			if (mData != null)
			{
				__configureFavsButton();
				mGOCreatureInfo.GetComponent<CreatureBasicInfo>().setUp(_creatureSku, true);
				__visible(true);

				if (mScrollList != null)
				{
					mScrollList.clean();
				}

				// The spell list is rebuilt for each creature, with tooltips placed at the
				// "SpellsTooltipAnchor" child; the 0.9f scale and flags are passed as they stand.
				mScrollList = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, gameObject, false, true, false, "", "Spell",
														new UIScrollListFilterClass[]
														{
							UIScrollListFilterClass.idCreatureSpells(false, mData, 0.9f, true, mGOSpellsTooltipAnchor)
														}
														);
			}
        }
    }

    /// <summary>
    /// Sets the button label from the current favourite state; does nothing until data and the
    /// button exist.
    /// </summary>
    public void translate()
    {
        if (mData != null && mGOFavsButton != null)
        {
            if (mData.IsFavorite)
            {
                mGOFavsButton.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_REMOVE_FROM_FAVORITES");
            }
            else
            {
                mGOFavsButton.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_ADD_TO_FAVORITES");
            }
        }
    }
}
