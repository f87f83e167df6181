/*
 * Runs a popup where the player drags creature cards from a horizontal scroll list onto up to
 * three holders that show the current allies, so that allies can be replaced before play resumes.
 * configure reads the swap limits from the game scene, copies the obtained creature list, builds
 * the scroll list with pick and release callbacks, and fills one holder per ally. Picking a card
 * lights up the holders. Releasing it over a normal holder puts that creature in the holder and
 * recounts the swaps left. confirm compares the holders with the allies, applies the differences
 * through the UI screen, and then closes the popup through a game flow state change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupSwap : IPopup {
	//-----------------------------------------------------
	// Members
	//-----------------------------------------------------
	private List<GameObject> mGOHolders = null;											// Swaps for the creatures
	/// <summary>
	/// Separate copy of the obtained skus. A creature dropped into a holder is removed from it, and
	/// the creature it displaces is added back.
	/// </summary>
	private List<string> mObtainedCreatures = null;											// Array of the obtained creatures
	private GameObject mGOSwapInfo = null;													// Avaiable swaps text
	/// <summary>
	/// After each accepted drop this is recomputed as mInitialSwaps minus the allies no longer
	/// shown in any holder. A drop on a normal holder is accepted only while this is above zero.
	/// </summary>
	private int mAvailableSwaps = 0;														// Swaps count still left
	private int mMaxSwaps = 0;																// Maximum swaps
	private int mSwapsDone = 0;																// How many swaps have already been done
	/// <summary>
	/// Snapshot of the scene's available swaps taken in configure, so the count left is derived
	/// from it rather than decremented.
	/// </summary>
	private int mInitialSwaps = 0;															// Swaps at the beginning enter into the swap
	private UIScrollList mScrollList = null;

	//-----------------------------------------------------
	// Properties
	//-----------------------------------------------------
	public override string NavBar {
		get { return string.Empty; }
	}
	public override INavBar.eItem[] NavBarComponents {
		get { return null; }
	}
	public override System.Action BackCallback {
		// Back goes through the same state change as forceClose, so the popup closes only after
		// the game flow reaches the playing state.
		get { return __cancelPopup; }
	}
    public override bool IsFullyLoaded {
		get { return true; }
	}
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction {
		get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}

	//-----------------------------------------------------
	public override void forceClose() {
		__cancelPopup();
	}

	//-----------------------------------------------------
	/// <summary>
	/// Cancels the popup
	/// </summary>
	private void __cancelPopup() {
		ManagerGameFlow lMgf = ManagerGameFlow.getThis();
		// Without a game flow manager nothing happens and the popup stays open.
		if (lMgf != null) {
			lMgf.changeState(
				ManagerGameFlow.eGameState.E_PLAYING,
				__cancelPopupDone
			);
		}
	}
	private void __cancelPopupDone() {
		close();
	}

	//-----------------------------------------------------
	/// <summary>
	/// Returns whether or not the creature with a given sku is set up in any of the holders 
	/// </summary>
	/// <returns><c>true</c>, if creature with given sku was used, <c>false</c> otherwise.</returns>
	/// <param name="_sku">The sku of the creature to check.</param>
	private bool __isUsed(string _sku) {
		// Holders without the holder component are skipped; a null holder list means no sku is in
		// use.
		if (mGOHolders != null) {
			foreach (GameObject lHolder in mGOHolders) {
				if (lHolder.GetComponent<PopupSwapCreatureHolder>() != null && lHolder.GetComponent<PopupSwapCreatureHolder>().Sku == _sku) {
					return true;
				}
			}
		}
		return false;
	}

	//-----------------------------------------------------
	private int __getSwapsDone() {
		// Counts allies whose sku appears in no holder, that is, allies already replaced. Example:
		// allies A, B, C with holders now showing A, D, C gives 1. Returns 0 when the UI screen or
		// its scene is missing.
		int lRes = 0;
		if (ScreenManager.Instance.exists("UI")) {
			GameObject lGOScreen = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			if (lGOScreen != null && lGOScreen.GetComponent<ScreenUI>() != null) {
				ScreenUI lScreen = lGOScreen.GetComponent<ScreenUI>();
				if (lScreen != null && lScreen.GameScene != null) {
					List<GameObject> lList = lScreen.GameScene.Allies;
					for (int lCont = 0; lCont < lList.Count; lCont++) {
						if (!__isUsed(lList[lCont].GetComponent<Creature>().CreatureSku)) {
							lRes ++;
						}
					}
				}
			}
		}
		return lRes;
	}

	//-----------------------------------------------------
	private void confirm() {
		ManagerGameFlow lMgf = ManagerGameFlow.getThis();
		if (lMgf != null && mGOHolders != null && ScreenManager.Instance.exists("UI")) {
			GameObject lGOScreen = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			if (lGOScreen != null && lGOScreen.GetComponent<ScreenUI>() != null) {
				ScreenUI lScreen = lGOScreen.GetComponent<ScreenUI>();
				if (lScreen != null && lScreen.GameScene != null) {
					// lSkuToSet starts as every ally sku and lSkuToSwap as every sku in a filled
					// holder. Skus found in both are then cancelled out, so only the replaced
					// allies and their replacements remain.
					List<string> lSkuToSet = new List<string>();
					List<string> lSkuToSwap = new List<string>();
					foreach(GameObject lAlly in lScreen.GameScene.Allies) {
						lSkuToSet.Add(lAlly.GetComponent<Creature>().CreatureSku);
					}
					foreach(GameObject lHolder in mGOHolders) {
						if(lHolder.GetComponent<PopupSwapCreatureHolder>().HasCreature) {
							lSkuToSwap.Add(lHolder.GetComponent<PopupSwapCreatureHolder>().Sku);
						}
					}
					for(int lCont = 0; lCont < lSkuToSwap.Count; lCont++) {
						if(lSkuToSet.Contains(lSkuToSwap[lCont])) {
							// Remove drops only the first matching ally sku, so duplicate skus
							// cancel one for one.
							lSkuToSet.Remove(lSkuToSwap[lCont]);
							// The post-decrement steps the index back so the item that slid into
							// the removed slot is checked next. Example: allies A, B, C and
							// holders A, D, C leave lSkuToSet = [B] and lSkuToSwap = [D].
							lSkuToSwap.RemoveAt(lCont --);
						}
					}

					// Pairs are applied only when both lists have the same length; otherwise
					// nothing changes and the popup stays open. Pairing is by position: the i-th
					// holder sku is passed with the i-th leftover ally sku.
					if(lSkuToSwap.Count == lSkuToSet.Count) {
						for(int lCont = 0; lCont < lSkuToSwap.Count; lCont++) {
							lScreen.swapAllies(lSkuToSwap[lCont], lSkuToSet[lCont]);
						}

						lMgf.changeState(
							ManagerGameFlow.eGameState.E_PLAYING,
							__cancelPopupDone
						);
					}
				}
			}
		}
	}

	//-----------------------------------------------------
	/// <summary>
	/// Raises the picked element event.
	/// </summary>
	/// <param name="_picked">Picked element.</param>
	public void onPickedElement(GameObject _picked, GameObject _src) {
		// Called by the scroll list when a card is picked up. The holder areas fade in as drop
		// targets, the picked element's card is disabled and the source element's card glows.
		__setHoldersEnabled(true);
		_picked.GetComponent<ListCreatureCircularCard>().Enabled = false;
		_src.GetComponent<ListCreatureCircularCard>().GlowEnabled = true;
	}

	//-----------------------------------------------------
	/// <summary>
	/// Raises the released element event.
	/// </summary>
	public void onReleasedElement() {
		// Does nothing unless a card with a circular card component is currently picked.
		if(mGOHolders != null && mScrollList != null && mScrollList.PickedElement != null && mScrollList.PickedElement.GetComponent<ListCreatureCircularCard>() != null) {
			foreach(GameObject lHolder in mGOHolders) {
				if(lHolder.GetComponent<PopupSwapCreatureHolder>() != null) {
					// The areas fade out on every release, whether or not a holder is hit.
					__setHoldersEnabled(false);
					// Only the first holder under the release point handles the drop. The method
					// returns right after it, and the card goes back to the list unless a swap is
					// made.
					if(lHolder.GetComponent<PopupSwapCreatureHolder>().TouchingArea) {
						mScrollList.PolicyWhenReleaseElement = ScrollBox.ePolicyWhenReleasedElement.E_RETURN;
						switch(lHolder.GetComponent<PopupSwapCreatureHolder>().Mode) {
						// Dead holders and holders that were already swapped refuse the drop and
						// flash their info text instead.
						case PopupSwapCreatureHolder.eMode.E_DEAD:
							lHolder.GetComponent<PopupSwapCreatureHolder>().showInfo();
							break;
						
						case PopupSwapCreatureHolder.eMode.E_NORMAL: 
							if(mAvailableSwaps > 0) {
								// The card is destroyed rather than returned, because its creature
								// now sits in the holder.
								mScrollList.PolicyWhenReleaseElement = ScrollBox.ePolicyWhenReleasedElement.E_DESTROY;
								__addCreature(lHolder, mScrollList.PickedElement.GetComponent<ListCreatureCircularCard>().Sku);
								// Example: with 2 initial swaps, replacing one ally leaves 2 - 1 =
								// 1. A second drop on that same holder is refused, because the
								// holder is now unswappable.
								mAvailableSwaps = mInitialSwaps - __getSwapsDone();
								translate();
							}
							break;
						
						case PopupSwapCreatureHolder.eMode.E_UNSWAPPABLE:
							lHolder.GetComponent<PopupSwapCreatureHolder>().showInfo();
							break;
						}
						return;
					}
					// This holder is not under the release point, so the card is set to return to
					// the list.
					mScrollList.PolicyWhenReleaseElement = ScrollBox.ePolicyWhenReleasedElement.E_RETURN;
				}
			}
		}
	}

	//-----------------------------------------------------
	/// <summary>
	/// Sets the holders enabled
	/// </summary>
	private void __setHoldersEnabled(bool _enabled) {
		if (mGOHolders != null) {
			foreach (GameObject lGOHolder in mGOHolders) {
				// Disable area effect
				if (lGOHolder.GetComponent<PopupSwapCreatureHolder>() != null) {
					lGOHolder.GetComponent<PopupSwapCreatureHolder>().setAreaEnabled(_enabled);
				}
			}
		}
	}

	//-----------------------------------------------------
	/// <param name="_holder">Holder.</param>
	/// <param name="_sku">Sku.</param>
	public void __addCreature(GameObject _holder, string _sku) {
		// The displaced sku goes back into mObtainedCreatures and the new sku leaves it. The
		// holder is set up as unswappable, so it cannot take another drop. The scroll list is then
		// refilled.
		if (_holder != null && _holder.GetComponent<PopupSwapCreatureHolder>() != null) {
			// If holder withStats = true, then remove current holder creature, as it would be replaced
			if(_holder.GetComponent<PopupSwapCreatureHolder>().HasCreature) {
				mObtainedCreatures.Add(_holder.GetComponent<PopupSwapCreatureHolder>().Sku);
				_holder.GetComponent<PopupSwapCreatureHolder>().unSetUp();
			}
			// Remove creature from mObtainedCreature array
			mObtainedCreatures.Remove(_sku);
			// Replace it with the new one
			_holder.GetComponent<PopupSwapCreatureHolder>().setUp(_sku, PopupSwapCreatureHolder.eMode.E_UNSWAPPABLE);
			if(mScrollList != null) {
				mScrollList.refillCurrent();
			}
		}
	}

	//-----------------------------------------------------
	private bool __isOnHolder(string _sku) {
		if (mGOHolders != null) {
			foreach (GameObject lHolder in mGOHolders) {
				if (lHolder.GetComponent<PopupSwapCreatureHolder>() && (lHolder.GetComponent<PopupSwapCreatureHolder>().Sku == _sku)) {
					return true;
				}
			}
		}

		return false;
	}

	//-----------------------------------------------------
	public override void configure(string _params = "") {
		// Retrieve the UI that made the call to this popup
		GameObject lGOScreen = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
		// Swap limits come from the UI screen's game scene. Without a scene both counts stay 0, so
		// no drop on a normal holder is accepted.
		if (lGOScreen.GetComponent<ScreenUI>() != null) {
			ScreenUI lScreen = lGOScreen.GetComponent<ScreenUI>();
			if (lScreen.GameScene != null) {
				mAvailableSwaps = lScreen.GameScene.AvailableSwaps;
				mMaxSwaps = lScreen.GameScene.MaxSwaps;
				mInitialSwaps = mAvailableSwaps;
			}
		}

		// ObtainedSkus getter returns a List so we should add all its elements to our List
		mObtainedCreatures = new List<string> ();
		// The skus are copied into a new list, so adding to or removing from mObtainedCreatures
		// leaves skusTmp unchanged.
		List<string> skusTmp = CreatureManager.Instance.ObtainedSkus;
		if (skusTmp != null)
		{
			foreach (string sku in skusTmp)
			{
				mObtainedCreatures.Add(sku);
			}
		}

		// Setup scroll list
		mScrollList = new UIScrollList(
		              	ScrollBox.eScrollType.E_HORIZONTAL,
						gameObject,
		              	false,
		              	true,
		              	true,
		              	new UIScrollListFilterClass[]{
							UIScrollListFilterClass.idObtainedAll(true, false, CreatureStats.eMode.E_CLASS_ELEMENT_LEVEL)
		              								});
		// These callbacks drive the whole drag flow: picking enables the holder areas and
		// releasing resolves the drop.
		mScrollList.setCallbackPickElements(onPickedElement);
		mScrollList.setCallbackReleaseElements(onReleasedElement);
		
		// Init members
		mGOHolders = new List<GameObject> ();

		// Init elements
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform> ();
		// Each child named as a holder placeholder gets its own holder instance, appended in the
		// order GetComponentsInChildren visits them; that order decides which ally each holder
		// shows.
		foreach (Transform t in transforms) {
			if (t.name == "CreatureHolderRight") {														// Right holder
				GameObject lNewHolder = (GameObject)GameObject.Instantiate (__getPrefab("UI/Popups/PopupSwap Items/PopupSwapCreatureHolder", true));
				if (lNewHolder != null) {
					mGOHolders.Add (lNewHolder);
					lNewHolder.transform.SetParent (t, false);
				}
			} else if (t.name == "CreatureHolderMiddle") {												// Middle holder

				GameObject lNewHolder = (GameObject)GameObject.Instantiate (__getPrefab("UI/Popups/PopupSwap Items/PopupSwapCreatureHolder", true));
				if (lNewHolder != null) {
					mGOHolders.Add (lNewHolder);
					lNewHolder.transform.SetParent (t, false);
				}
			} else if (t.name == "CreatureHolderLeft") {												// Left holder
				GameObject lNewHolder = (GameObject)GameObject.Instantiate (__getPrefab("UI/Popups/PopupSwap Items/PopupSwapCreatureHolder", true));
				if (lNewHolder != null) {
					mGOHolders.Add (lNewHolder);
					lNewHolder.transform.SetParent (t, false);
				}
			} else if (t.name == "SwapInfo") {															// Swap available text
				mGOSwapInfo = t.gameObject;
			} else if (t.name == "ButtonOk") {															// Button confirm
				// The OK button applies the swaps through confirm.
				t.gameObject.GetComponent<Button>().onClick.AddListener(confirm);
			}
		}

		// Place dead/locked creatures as available swaps
		if (ScreenManager.Instance.exists("UI")) {
			if (lGOScreen != null && lGOScreen.GetComponent<ScreenUI>() != null) {
				ScreenUI lScreen = lGOScreen.GetComponent<ScreenUI>();
				if (lScreen != null && lScreen.GameScene != null) {
					List<GameObject> lList = lScreen.GameScene.Allies;
					// Hide skipped holders
					for(int lCont = lList.Count; lCont < mGOHolders.Count; lCont++) {
						mGOHolders[lCont].GetComponent<CanvasGroup>().alpha = 0f;
                        mGOHolders[lCont].GetComponent<CanvasGroup>().interactable = false;
                    }
					// Set up creatures
					for(int lCont = 0; lCont < lList.Count; lCont++) {
						// Holder i shows ally i: dead allies get the dead mode, all others the
						// normal mode.
						mGOHolders[lCont].GetComponent<PopupSwapCreatureHolder>().setUp(lList[lCont].GetComponent<Creature>().CreatureSku, lList[lCont].GetComponent<Creature>().IsDead ? PopupSwapCreatureHolder.eMode.E_DEAD : PopupSwapCreatureHolder.eMode.E_NORMAL);
					}
				}
			}
		}
	}

	//-----------------------------------------------------
	public override void update() {
	}

	//-----------------------------------------------------
	public override void setAction(string _text) {
	}

	//-----------------------------------------------------
	public override void setTitle(string _title) {
	}

	//-----------------------------------------------------
	public override void translate() {
		if (mGOSwapInfo != null) {
			// Shows the swaps left over the maximum, for example "1 / 3".
			mGOSwapInfo.GetComponentInChildren<Text>().text = mAvailableSwaps + " / " + mMaxSwaps;
		}
	}
}
