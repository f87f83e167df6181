/*
 * Narrows the creature list to a single element. getSKUs picks SKUs ordered by rank and SKU:
 * obtained creatures when mOnlyObtained is set, otherwise basic or all creatures depending on
 * mOnlyBasic. showSKU adds an element match on top of the base test. Unlike the base getSKUs, the
 * non-obtained case can include non-basic creatures.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIScrollListFilterTypeCreatureElement : UIScrollListFilterTypeCreature {

	private string mElement = null;
	/// <summary>
	/// Read only when mOnlyObtained is false.
	/// </summary>
	private bool mOnlyBasic;

	//------------------------------------------------------------------------//
	// CREATION																  //
	//------------------------------------------------------------------------//
	private UIScrollListFilterTypeCreatureElement() {
	}

	public UIScrollListFilterTypeCreatureElement(
		string _element, bool _blockOnMission, bool _inverse, bool _onlyObtained, CreatureStats.eMode _mode, 
		bool _blockDefenders, bool _blockFavourites, bool _showSocial, bool _showLocked,
		List<string> _excludedSkus,
		bool _onlyBasic) : base() {

		mElement = _element;
		mManagerQuests = ManagerQuests.getThis();
		mBlockOnMission = _blockOnMission;
		mInverse = _inverse;
		mOnlyObtained = _onlyObtained;
		mMode = _mode;
		mBlockDefenders = _blockDefenders;
		mBlockFavourites = _blockFavourites;
		mShowSocial = _showSocial;
		mShowLocked = _showLocked;
		mExcluded = _excludedSkus;
		mOnlyBasic = _onlyBasic;
	}

	/// <summary>
	/// Returns the SKUs.
	/// </summary>
	/// <value>The get SK us.</value>
	public override List<string> getSKUs {
		get {
			// Get skus.
			if(mOnlyObtained) {
				return CreatureManager.Instance.SorteredObtainedSkusByRankAndSku;
			} else {
				if(mOnlyBasic) {
					return CreatureManager.Instance.SorteredBasicSkusByRankAndSku;
				} else {
					return CreatureManager.Instance.SorteredSkusByRankAndSku;
				}
			}
		}
	}

	/// <summary>
	/// Determines whether the specified sku should be shown.
	/// </summary>
	/// <returns><c>true</c> if this instance should show the specified sku; otherwise, <c>false</c>.</returns>
	/// <param name="sku">Sku.</param>
	public override bool showSKU(string sku) {
		CreatureData cd = CreatureManager.Instance.get(sku);
		// These checks are repeated here because base showSKU returns early when mExcluded is
		// null. When a list is given, they run twice with the same result.
		bool showCreature = !mBlockDefenders || !PVPManager.Instance.DefenseCreatures.Contains(sku);
		bool showFavourite = !mBlockFavourites || cd == null || !cd.IsFavorite;
		// A SKU with no creature data is hidden, because cd must be non-null before the element is
		// compared.
		return base.showSKU(sku) && cd != null && cd.Element == mElement && showCreature && showFavourite;
	}
}
