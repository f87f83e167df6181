using UnityEngine;

/// <summary>
/// Always limited to obtained creatures; only favourites pass showSKU.
/// </summary>
public class UIScrollListFilterTypeCreatureObtainedFavs : UIScrollListFilterTypeCreature {

	//------------------------------------------------------------------------//
	// CREATION																  //
	//------------------------------------------------------------------------//
	private UIScrollListFilterTypeCreatureObtainedFavs() {
	}

	public UIScrollListFilterTypeCreatureObtainedFavs(
		bool _blockOnMission, bool _inverse,  CreatureStats.eMode _mode) : base() {
		mManagerQuests = ManagerQuests.getThis();
		mBlockOnMission = _blockOnMission;
		mInverse = _inverse;
		mOnlyObtained = true;
		mMode = _mode;
	}

	/// <summary>
	/// Determines whether the specified sku should be shown.
	/// </summary>
	/// <returns><c>true</c> if this instance should show the specified sku; otherwise, <c>false</c>.</returns>
	/// <param name="sku">Sku.</param>
	public override bool showSKU(string sku) {
		// Comprobamos si la criatura ha sido marcada como favorita.
		CreatureData cd = CreatureManager.Instance.get(sku);

		return base.showSKU(sku) && cd != null && cd.IsFavorite;
	}
}
