/*
 * Builds a creature list filter that keeps the base SKU source and base showSKU test, and only
 * sets their flags. One constructor therefore reaches every option of the base fill, including
 * padding with empty slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIScrollListFilterTypeCreatureAll : UIScrollListFilterTypeCreature {

	//------------------------------------------------------------------------//
	// CREATION																  //
	//------------------------------------------------------------------------//
	private UIScrollListFilterTypeCreatureAll() {
	}

	public UIScrollListFilterTypeCreatureAll(
		bool _blockOnMission, bool _inverse, bool _onlyObtained, CreatureStats.eMode _mode,
		bool _fillWithEmptySlots, bool _blockDefenders, bool _blockFavourites,
		bool _showSocial, bool _showLocked,
		List<string> _excludedSkus) : base() {
		mManagerQuests = ManagerQuests.getThis();
		mBlockOnMission = _blockOnMission;
		mInverse = _inverse;
		mOnlyObtained = _onlyObtained;
		mMode = _mode;
		mFillWithEmptySlots = _fillWithEmptySlots;
		mBlockDefenders = _blockDefenders;
		mBlockFavourites = _blockFavourites;
		mShowSocial = _showSocial;
		mShowLocked = _showLocked;
		// With a null exclusion list, base showSKU returns true for every SKU and skips its
		// defender and favourite checks as well.
		mExcluded = _excludedSkus;
	}
}
