/*
 * Lists the creatures of one rank; only showSKU is narrowed, so the base class still loads, sizes
 * and blocks cards, and getSKUs stays the base's sorted obtained or basic list.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIScrollListFilterTypeCreatureRank : UIScrollListFilterTypeCreature {

	private int mRank;

	//------------------------------------------------------------------------//
	// CREATION																  //
	//------------------------------------------------------------------------//
	private UIScrollListFilterTypeCreatureRank() {
	}

	public UIScrollListFilterTypeCreatureRank(
		int _rank, bool _blockOnMission, bool _inverse, bool _onlyObtained, CreatureStats.eMode _mode, 
		bool _blockDefenders, bool _blockFavourites, bool _showSocial, bool _showLocked,
		List<string> _excludedSkus) : base() {

		mManagerQuests = ManagerQuests.getThis();
		mBlockOnMission = _blockOnMission;
		mRank = _rank;
		mInverse = _inverse;
		mOnlyObtained = _onlyObtained;
		mMode = _mode;
		mBlockDefenders = _blockDefenders;
		mBlockFavourites = _blockFavourites;
		mShowSocial = _showSocial;
		mShowLocked = _showLocked;
		// The caller's list is stored by reference, so later changes to it change which SKUs
		// showSKU hides.
		mExcluded = _excludedSkus;
	}

	/// <summary>
	/// Determines whether the specified sku should be shown.
	/// </summary>
	/// <returns><c>true</c> if this instance should show the specified sku; otherwise, <c>false</c>.</returns>
	/// <param name="sku">Sku.</param>
	public override bool showSKU(string sku) {
		CreatureData cd = CreatureManager.Instance.get(sku);
		bool showCreature = !mBlockDefenders || !PVPManager.Instance.DefenseCreatures.Contains(sku);
		bool showFavourite = !mBlockFavourites || cd == null || !cd.IsFavorite;
		// The defender and favourite checks repeat because the base skips them when mExcluded is
		// null; a null creature or any other rank hides the SKU.
		return base.showSKU(sku) && cd != null && cd.Rank == mRank && showCreature && showFavourite;
	}
}
