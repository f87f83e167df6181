using UnityEngine;

public class UIScrollListFilterTypeCreatureClass : UIScrollListFilterTypeCreature {

	private string mClass = null;
	
	//------------------------------------------------------------------------//
	// CREATION																  //
	//------------------------------------------------------------------------//
	private UIScrollListFilterTypeCreatureClass() {
	}

	public UIScrollListFilterTypeCreatureClass(
		string _class, bool _blockOnMission, bool _inverse, bool _onlyObtained, CreatureStats.eMode _mode
	) : base() {
		mClass = _class;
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
		// A null creature or a different class hides the SKU; the class string has to match
		// exactly.
		return base.showSKU(sku) && cd != null && cd.Class == mClass;
	}
}
