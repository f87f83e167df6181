/*
 * Narrows the creature list to creatures whose MagicHouseSku equals the SKU of the magic house at
 * index mMagicHouse, and otherwise uses the base getSKUs and fill.
 */
using UnityEngine;

public class UIScrollListFilterTypeCreatureMagicHouse : UIScrollListFilterTypeCreature {

	private int mMagicHouse = 0;
	
	//------------------------------------------------------------------------//
	// CREATION																  //
	//------------------------------------------------------------------------//
	private UIScrollListFilterTypeCreatureMagicHouse() {
	}

	public UIScrollListFilterTypeCreatureMagicHouse(
		int _magicHouse, bool _blockOnMission, bool _inverse, bool _onlyObtained, CreatureStats.eMode _mode
	) : base() {
		// This is an index into MagicHouseManager, not a SKU, and it is resolved to a house on
		// every showSKU call.
		mMagicHouse = _magicHouse;
		mManagerQuests = ManagerQuests.getThis();
		mBlockOnMission = _blockOnMission;
		mInverse = _inverse;
		mOnlyObtained = _onlyObtained;
		mMode = _mode;
	}

	/// <summary>
	/// Determines whether the specified sku should be shown.
	/// </summary>
	/// <returns><c>true</c> if this instance should show the specified sku; otherwise, <c>false</c>.</returns>
	/// <param name="sku">Sku.</param>
	public override bool showSKU(string sku) {
		CreatureData cd = CreatureManager.Instance.get(sku);
		MagicHouseManager.TMagicHouse mh = MagicHouseManager.Instance.getMagicHouseAt(mMagicHouse);
		// The constructor never sets mBlockDefenders or mBlockFavourites, so both stay false and
		// these two checks always pass.
		bool showCreature = !mBlockDefenders || !PVPManager.Instance.DefenseCreatures.Contains(sku);
		bool showFavourite = !mBlockFavourites || !cd.IsFavorite;
		return base.showSKU(sku) && cd != null && cd.MagicHouseSku == mh.Sku && showCreature && showFavourite;
	}
}
