using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The missions of one group, opened from a mission of the missions screen with its sku. Closing
/// goes back to the missions state.
/// </summary>
public class PopupMissionDetail : IPopup
{
	//-----------------------------------------------------
	// Members
	//-----------------------------------------------------
	private string			mSku = string.Empty;
	private UIScrollList	mScrollList = null;

	//-----------------------------------------------------
	// Properties
	//-----------------------------------------------------
	public override string NavBar {
		get { return string.Empty; }
	}
	public override INavBar.eItem[] NavBarComponents {
		get { return null; }
	}
	public override Action BackCallback {
		get { return __close; }
	}
	public override bool IsFullyLoaded {
		get { return mScrollList != null ? mScrollList.Loaded : true; }
	}
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction {
		get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}

	//-----------------------------------------------------
	private void __close() {
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_MISSIONS, __closeDone);
	}
	private void __closeDone() {
		close();
	}

	public override void forceClose() {
		__close();
	}

	//-----------------------------------------------------
	/// <summary>
	/// _params is the sku of a mission of the group to show.
	/// </summary>
	public override void configure(string _params = "") {
		mSku = _params;
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in transforms) {
			if (t.name == "ButtonClose") {
				t.GetComponent<Button>().onClick.RemoveListener(__close);
				t.GetComponent<Button>().onClick.AddListener(__close);
			}
		}
		reload();
	}

	/// <summary>
	/// Builds the list again (the daily missions were reset).
	/// </summary>
	public void reload() {
		if (mScrollList != null) {
			mScrollList.clean();
		}
		mScrollList = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL, gameObject, false, false, false, string.Empty,
			"Box", true, new UIScrollListFilterClass[1]{UIScrollListFilterClass.idMissions(mSku)});
		translate();
	}

	public override void update() {
	}

	public override void translate() {
		if (mScrollList != null) {
			mScrollList.translate();
		}
	}
}
