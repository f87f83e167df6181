/*
 * Shows one of two tab objects and hides the other by fading its CanvasGroup, not by deactivating
 * it. The tabs are found by name when configure runs. configure then wires the OK button to close
 * and forces the current tab. A setTab call made before configure only records the tab, because
 * the tab objects are still null, and configure shows it later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the connection to the server was lost (tab "TabFailed", the one shown on opening) or is
/// back (tab "TabSuccess"). Its "ButtonOk" closes it.
/// </summary>
public class PopupServerFeedback : IPopup
{
	public enum eTab
	{
		E_FAILED,
		E_SUCCESS
	}

	//-----------------------------------------------------
	// Members
	//-----------------------------------------------------
	private GameObject	mGOTabFailed = null;
	private GameObject	mGOTabSuccess = null;
	private eTab		mTab = eTab.E_FAILED;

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
		get { return null; }
	}
	public override bool IsFullyLoaded {
		get { return true; }
	}
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction {
		get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}

	//-----------------------------------------------------
	private void __enabled(GameObject _tab, bool _enabled) {
		if (_tab != null) {
			CanvasGroup lCG = _tab.GetComponent<CanvasGroup>();
			if (lCG == null) {
				// A tab without a CanvasGroup gets one, so every found tab is hidden the same way.
				lCG = _tab.AddComponent<CanvasGroup>();
			}
			lCG.alpha = _enabled ? 1f : 0f;
			// A hidden tab stays active, but at zero alpha it takes no clicks or raycasts.
			lCG.interactable = lCG.blocksRaycasts = _enabled;
		}
	}

	public override void forceClose() {
		close();
	}

	//-----------------------------------------------------
	public override void configure(string _params = "") {
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in transforms) {
			if (t.name == "TabFailed") {
				mGOTabFailed = t.gameObject;
			} else if (t.name == "TabSuccess") {
				mGOTabSuccess = t.gameObject;
			} else if (t.name == "ButtonOk") {
				// Removing the listener first keeps a second configure from adding close twice.
				t.GetComponent<Button>().onClick.RemoveListener(close);
				t.GetComponent<Button>().onClick.AddListener(close);
			}
		}
		// This is forced because on the first configure mTab already equals the tab asked for, and
		// without the force neither tab would be set.
		setTab(mTab, true);
	}

	/// <summary>
	/// Shows tab _tab; the tab already shown is set again only with _force.
	/// </summary>
	public void setTab(eTab _tab, bool _force) {
		if (_tab != mTab || _force) {
			mTab = _tab;
			__enabled(mGOTabFailed, mTab == eTab.E_FAILED);
			__enabled(mGOTabSuccess, mTab == eTab.E_SUCCESS);
		}
	}

	public override void update() {
	}

	public override void translate() {
	}
}
