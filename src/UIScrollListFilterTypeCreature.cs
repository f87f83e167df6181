using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for creature list filters: subclasses narrow the set through showSKU or getSKUs, while this
/// class loads the card and slot prefabs, sizes the box and blocks busy creatures.
/// </summary>
public abstract class UIScrollListFilterTypeCreature : IUIScrollListFilterType {

	protected bool mBlockOnMission = false;
	protected CreatureStats.eMode mMode = CreatureStats.eMode.E_NONE;
	protected ManagerQuests mManagerQuests = null;
	protected List<GameObject> mOnMission = null;

	protected bool mInverse = false;
	protected bool mOnlyObtained = false;
	protected bool mFillWithEmptySlots = false;
	protected bool mBlockDefenders = false;
	protected bool mBlockFavourites = false;

	protected bool mShowSocial = false;
	protected bool mShowLocked = false;

	protected List<string> mExcluded = null;

	/// <summary>
	/// Coroutine; mLoaded stays false until every card and empty slot has been added, and is set
	/// true even when _box is null.
	/// </summary>
	public override IEnumerator fill(ScrollBox _box, int _selected) {

		mSelected = _selected;
		mLoaded = false;

		if(_box != null) {

			// Get resources.
			ResourceRequest resourceRequestCard = Resources.LoadAsync("UI/Prefabs/Lists/ListCreatureCircularCard");

			// Wait for all resources to be loaded.
			while(!resourceRequestCard.isDone) {
				yield return 0;
			}

			// Get resources.
			ResourceRequest resourceRequestSlot = Resources.LoadAsync("UI/Prefabs/Lists/ListCreatureCircularSlot");

			// Wait for all resources to be loaded.
			while(!resourceRequestSlot.isDone) {
				yield return 0;
			}

			// Sizing runs before any card is added so the box has its full extent from the first
			// frame; it needs both loaded assets, so it must follow both waits.
			calculateSize(_box, resourceRequestCard.asset, resourceRequestSlot.asset);

			// Ordena list.
			List<string> skus = getSKUs;
			if(skus != null) {

				// Make inverse if necessary.
				if(mInverse) {
					// Reverse works in place on the list the getter returns, so with mInverse set
					// that list's order in CreatureManager is also reversed.
					skus.Reverse();
				}

				for(int i = 0; i < skus.Count; i++) {

					// Obtiene estadisticas de criatura.
					string sku = skus[i];
					CreatureData cd = CreatureManager.Instance.get(sku);
					if(cd != null && showSKU(sku)) {

						// Add some loading time.
						yield return 0;

						// Configura tarjeta.
						if(resourceRequestCard.asset != null) {

							// Create instance.
							GameObject instance = (GameObject)Instantiate(resourceRequestCard.asset);

							// Locked takes priority: a defender never shows the social marker,
							// even when it is a favourite.
							bool showLocked = mShowLocked && PVPManager.Instance.DefenseCreatures.Contains(sku);
							bool showSocial = !showLocked && mShowSocial && cd.IsFavorite;

							instance.GetComponent<ListCreatureCircularCard>().setUp(sku, mMode, showSocial, showLocked);

							// Red marks a list that blocks defenders or favourites; the colour
							// applies to every card, not only blocked ones.
							instance.GetComponent<ListCreatureCircularCard>().GlowColor = mBlockDefenders || mBlockFavourites ? Color.red : Color.cyan;

							_box.add(instance);

							// Block obtained creatures that are busy.
							if(mOnlyObtained) {
								// The branches are exclusive: a creature on a mission is only
								// tracked in mOnMission for later re-enabling, and stays
								// interactable, unlike defenders and favourites.
								if(mBlockOnMission && mManagerQuests != null && mManagerQuests.isOnMission(sku)) {

									// Inicializa lista.
									if(mOnMission == null) {
										mOnMission = new List<GameObject>();
									}

									mOnMission.Add(instance);
									instance.GetComponent<ListCreatureCircularCard>().State = EScrollListElementState.E_DISABLED;
								} else if(mBlockDefenders && PVPManager.Instance.DefenseCreatures.Contains(sku)) {
									instance.GetComponent<ListCreatureCircularCard>().State = EScrollListElementState.E_DISABLED;
									instance.GetComponent<ListCreatureCircularCard>().Interactable = false;
								} else if(mBlockFavourites && cd.IsFavorite) {
									instance.GetComponent<ListCreatureCircularCard>().State = EScrollListElementState.E_DISABLED;
									instance.GetComponent<ListCreatureCircularCard>().Interactable = false;
								}
							} else {
								
								// Establece en modo desactivado.
								if(!CreatureManager.Instance.isBaseObtained(sku)) {
									instance.GetComponent<IScrollBoxItem>().State = EScrollListElementState.E_DISABLED;
								}
							}
						}
					}
				}

				// Empty slots pad up to the upgraded slot amount; the count uses all SKUs, not the
				// filtered ones, so filtering never adds padding. With 20 slots and 14 SKUs, 6
				// slots are added; with 20 or more SKUs, none.
				if(mFillWithEmptySlots && PlayerProfile.Instance.SlotUpgrade != null) {

					// Rellena los huecos vacios.
					for(int i = skus.Count; i < PlayerProfile.Instance.SlotUpgrade.Amount; i++) {

						// Permitimos que se ejecute la siguiente iteración.
						yield return 0;

						// Configura slot vacio.
						if(resourceRequestSlot.asset != null) {

							// Create instance.
							GameObject instance = (GameObject)Instantiate(resourceRequestSlot.asset);

							instance.GetComponent<ListCreatureCircularSlot>().configure(false);

							_box.add(instance);
						}
					}
				}
			}
		}

		mLoaded = true;
		yield return null;
	}

	public override void recreateElement(GameObject _go, ScrollBox _box) {

	}

	/// <summary>
	/// Determines whether the specified sku should be shown.
	/// </summary>
	/// <returns><c>true</c> if this instance should show the specified sku; otherwise, <c>false</c>.</returns>
	/// <param name="sku">Sku.</param>
	public virtual bool showSKU(string sku) {
		// Without an exclusion list every SKU passes here, and the defender and favourite checks
		// below are skipped too.
		if(mExcluded == null)
			return true;

		CreatureData cd = CreatureManager.Instance.get(sku);
		bool showCreature = !mBlockDefenders || !PVPManager.Instance.DefenseCreatures.Contains(sku);
		bool showFavourite = !mBlockFavourites || cd == null || !cd.IsFavorite;

		return !mExcluded.Contains(sku) && showCreature && showFavourite; 
	}

	/// <summary>
	/// Returns the SKUs.
	/// </summary>
	/// <value>The get SK us.</value>
	public virtual List<string> getSKUs {
		get {
			// Get skus.
			return mOnlyObtained ? CreatureManager.Instance.SorteredObtainedSkus : CreatureManager.Instance.SorteredBasicSkus;
		}
	}

	/// <summary>
	/// Calculates the size.
	/// </summary>
	/// <param name="_box">Box.</param>
	/// <param name="_elementCard">Element card.</param>
	/// <param name="_elementSlot">Element slot.</param>
	public void calculateSize(ScrollBox _box, Object _elementCard, Object _elementSlot) {

		// Variables temporales donde contabilizaremos la cantidad de criaturas.
		int amountCards = 0;
		int amountSlots = 0;

		// Compute the amount of cards and slots.
		GameObject tmpCard = (GameObject)Instantiate(_elementCard);
		GameObject tmpSlot = (GameObject)Instantiate(_elementSlot);

		// Repeat enough times to fill the container.
		List<string> skus = getSKUs;
		foreach(string sku in skus) {
			if(showSKU(sku)) {
				++amountCards;
			}
		}

		// Get difference with what we need and what we have.
		if(mFillWithEmptySlots && PlayerProfile.Instance.SlotUpgrade != null) {
			// Mirrors the padding in fill: 20 slots and 14 SKUs give 6 slots, never a negative
			// count.
			amountSlots += Mathf.Max(PlayerProfile.Instance.SlotUpgrade.Amount - skus.Count, 0);
		}

		RectTransform tmpCardTransform = tmpCard.GetComponent<RectTransform>();
		RectTransform tmpSlotTransform = tmpSlot.GetComponent<RectTransform>();

		// Calculamos el espacio que necesitaremos para la lista.
		ScrollBox sb = _box.GetComponent<ScrollBox>();
		if(!sb.Multi) {
			if(sb.ScrollType == ScrollBox.eScrollType.E_HORIZONTAL) {

				// Computes the area we need to include all elements.
				Vector2 theArea = new Vector2((amountCards * tmpCardTransform.sizeDelta.x), 0.0f);
				theArea += new Vector2((amountSlots * tmpSlotTransform.sizeDelta.x), 0.0f);
				// Start is half the area less half a card, e.g. 5 cards of 100 and no slots give
				// area 500 and start 200.
				Vector2 theStart = new Vector2((theArea.x / 2.0f) - (tmpCardTransform.sizeDelta.x * 0.5f), 0.0f);
				_box.setPrecalculatedSize(theArea, theStart);

			} else {

				// Computes the area we need to include all elements.
				Vector2 theArea = new Vector2(0.0f, (amountCards * tmpCardTransform.sizeDelta.y));
				theArea += new Vector2(0.0f, (amountSlots * tmpSlotTransform.sizeDelta.y));
				Vector2 theStart = new Vector2(0.0f, theArea.y / 2.0f);
				_box.setPrecalculatedSize(theArea, theStart);
			}
		} else {

			// Recompute area.
			if(sb.ScrollType == ScrollBox.eScrollType.E_HORIZONTAL) {

				// Calculate amount rows item that will fit in unscaled area.
				Vector2 originalArea = sb.OriginalArea;
				// Multi-row layouts count only cards, not empty slots; a height of 350 and cards
				// 100 high give 3 rows, and 10 cards then need ceil(10/3) = 4 columns.
				int rows = Mathf.FloorToInt(originalArea.y / tmpCardTransform.sizeDelta.y);
				// If the original area is smaller than one card, rows is 0 and the division gives
				// infinity.
				int columns = Mathf.CeilToInt((float)amountCards / (float)rows);

				// Computes the area we need to include all elements.
				Vector2 theArea = new Vector2(columns * tmpCardTransform.sizeDelta.x, 0.0f);
				Vector2 theStart = new Vector2(theArea.x / 2.0f, 0.0f);
				_box.setPrecalculatedSize(theArea, theStart);

			} else {

				// Calculate amount rows item that will fit in unscaled area.
				Vector2 originalArea = sb.OriginalArea;
				int columns = Mathf.FloorToInt(originalArea.x / tmpCardTransform.sizeDelta.x);
				int rows = Mathf.CeilToInt((float)amountCards / (float)columns);

				// Computes the area we need to include all elements.
				Vector2 theArea = new Vector2(0.0f, rows * tmpCardTransform.sizeDelta.y);
				Vector2 theStart = new Vector2(0.0f, theArea.y / 2.0f);
				_box.setPrecalculatedSize(theArea, theStart);
			}
		}

		// Elimina la instancia temporal.
		Destroy(tmpCard);
		Destroy(tmpSlot);
	}

	/// <summary>
	/// Tick this instance.
	/// </summary>
	public override void update() {

		// Check to enable.
		if(mOnlyObtained && mBlockOnMission && mOnMission != null && mManagerQuests != null && mManagerQuests.ExistsAssignedMission && mManagerQuests.AssignedMissionStarted && mManagerQuests.AssignedMissionEnded) {

			// Habilita todos los bloqueados.
			bool completed = true;
			for(int i = 0; i < mOnMission.Count; i++) {
				if(mManagerQuests.wasOnMission(mOnMission[i].GetComponent<ListCreatureCircularCard>().Sku)) {
					mOnMission[i].GetComponent<ListCreatureCircularCard>().State = EScrollListElementState.E_ACTIVE;
				} else {
					completed = false;
				}
			}

			// Si todas han sido desbloqueadas limpiamos la lista.
			if(completed) {
				// The list is dropped only when every tracked card has been re-enabled; otherwise
				// it is checked again on the next update.
				mOnMission = null;
			}
		}
	}

	/// <summary>
	/// Sets the element enabled.
	/// </summary>
	/// <param name="_sku">Sku.</param>
	/// <param name="_box">Box.</param>
	/// <param name="_enabled">If set to <c>true</c> enabled.</param>
	public override void setElementEnabled(string _sku, ScrollBox _box, bool _enabled) {

		// Get element with that sku.
		if(_box != null) {
			for(int i = 0; i < _box.Count; ++i) {
				// An empty slot added by fill has no ListCreatureCircularCard, so GetComponent
				// returns null there and the slot is skipped.
				if(_box.getAt(i).GetComponent<ListCreatureCircularCard>() != null && _box.getAt(i).GetComponent<ListCreatureCircularCard>().Sku == _sku) {
					_box.getAt(i).GetComponent<ListCreatureCircularCard>().Enabled = _enabled;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Gets the element enabled.
	/// </summary>
	/// <returns><c>true</c>, if element enabled was gotten, <c>false</c> otherwise.</returns>
	/// <param name="_sku">Sku.</param>
	/// <param name="_box">Box.</param>
	public override bool getElementEnabled(string _sku, ScrollBox _box) {
		
		// Get element with that sku.
		if(_box != null) {
			for(int i = 0; i < _box.Count; ++i) {
				if(_box.getAt(i).GetComponent<ListCreatureCircularCard>() != null && _box.getAt(i).GetComponent<ListCreatureCircularCard>().Sku == _sku) {
					return _box.getAt(i).GetComponent<ListCreatureCircularCard>().Enabled;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Sets the element enabled.
	/// </summary>
	/// <param name="_go">Go.</param>
	/// <param name="_box">Box.</param>
	/// <param name="_enabled">If set to <c>true</c> enabled.</param>
	public override void setElementEnabled(GameObject _go, ScrollBox _box, bool _enabled) {

		// Get element with that sku.
		if(_box != null) {
			for(int i = 0; i < _box.Count; ++i) {
				if(_box.getAt(i) == _go) {
					_box.getAt(i).GetComponent<ListCreatureCircularCard>().Enabled = _enabled;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Gets the element enabled.
	/// </summary>
	/// <returns><c>true</c>, if element enabled was gotten, <c>false</c> otherwise.</returns>
	/// <param name="_go">Go.</param>
	/// <param name="_box">Box.</param>
	public override bool getElementEnabled(GameObject _go, ScrollBox _box) {

		// Get element with that sku.
		if(_box != null) {
			for(int i = 0; i < _box.Count; ++i) {
				if(_box.getAt(i) == _go) {
					return _box.getAt(i).GetComponent<ListCreatureCircularCard>().Enabled;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Sets the element state.
	/// </summary>
	/// <param name="_sku">Sku.</param>
	/// <param name="_box">Box.</param>
	/// <param name="_state">State.</param>
	public override void setElementState(string _sku, ScrollBox _box, EScrollListElementState _state) {

		// Get element with that sku.
		if(_box != null) {
			for(int i = 0; i < _box.Count; ++i) {
				if(_box.getAt(i).GetComponent<ListCreatureCircularCard>() != null && _box.getAt(i).GetComponent<ListCreatureCircularCard>().Sku == _sku) {
					_box.getAt(i).GetComponent<ListCreatureCircularCard>().State = _state;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Gets the element state.
	/// </summary>
	/// <returns>The element state.</returns>
	/// <param name="_sku">Sku.</param>
	/// <param name="_box">Box.</param>
	public override EScrollListElementState getElementState(string _sku, ScrollBox _box) {
		
		// Get element with that sku.
		if(_box != null) {
			for(int i = 0; i < _box.Count; ++i) {
				if(_box.getAt(i).GetComponent<ListCreatureCircularCard>() != null && _box.getAt(i).GetComponent<ListCreatureCircularCard>().Sku == _sku) {
					return _box.getAt(i).GetComponent<ListCreatureCircularCard>().State;
				}
			}
		}

		// When no card matches, NORMAL is returned, the same value a card could hold, so callers
		// cannot tell a missing card apart.
		return EScrollListElementState.E_NORMAL;
	}

	/// <summary>
	/// Sets the element state.
	/// </summary>
	/// <param name="_go">Go.</param>
	/// <param name="_box">Box.</param>
	/// <param name="_state">State.</param>
	public override void setElementState(GameObject _go, ScrollBox _box, EScrollListElementState _state) {
		
		// Get element with that sku.
		if(_box != null) {
			for(int i = 0; i < _box.Count; ++i) {
				if(_box.getAt(i) == _go) {
					_box.getAt(i).GetComponent<ListCreatureCircularCard>().State = _state;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Gets the element state.
	/// </summary>
	/// <returns>The element state.</returns>
	/// <param name="_go">Go.</param>
	/// <param name="_box">Box.</param>
	public override EScrollListElementState getElementState(GameObject _go, ScrollBox _box) {
		
		// Get element with that sku.
		if(_box != null) {
			for(int i = 0; i < _box.Count; ++i) {
				if(_box.getAt(i) == _go) {
					return _box.getAt(i).GetComponent<ListCreatureCircularCard>().State;
				}
			}
		}

		return EScrollListElementState.E_NORMAL;
	}

	/// <summary>
	/// Existses the element.
	/// </summary>
	/// <returns><c>true</c>, if element was existsed, <c>false</c> otherwise.</returns>
	/// <param name="_sku">Sku.</param>
	/// <param name="_box">Box.</param>
	public override bool existsElement(string _sku, ScrollBox _box) {
		
		// Get element with that sku.
		if(_box != null) {
			for(int i = 0; i < _box.Count; ++i) {
				if(_box.getAt(i).GetComponent<ListCreatureCircularCard>() != null && _box.getAt(i).GetComponent<ListCreatureCircularCard>().Sku == _sku) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Gets the element.
	/// </summary>
	/// <returns>The element.</returns>
	/// <param name="_sku">Sku.</param>
	/// <param name="_box">Box.</param>
	public override GameObject getElement(string _sku, ScrollBox _box) {

		// Get element with that sku.
		if(_box != null) {
			for(int i = 0; i < _box.Count; ++i) {
				if(_box.getAt(i).GetComponent<ListCreatureCircularCard>() != null && _box.getAt(i).GetComponent<ListCreatureCircularCard>().Sku == _sku) {
					return _box.getAt(i);
				}
			}
		}

		return null;
	}

}
