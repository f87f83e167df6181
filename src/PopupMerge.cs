using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// Two accounts hold progress: the player keeps this device's ("LocalAccount") or the server's
/// ("CloudAccount"); with E_MERGE_1_ACCOUNT only the server's is shown. Each choice is confirmed
/// by a system message, whose "no" opens this popup again. Each account panel shows its
/// "lastSession" in its "LastSession" text.
/// </summary>
public class PopupMerge : IPopup
{
	public enum eTab
	{
		E_MERGE_1_ACCOUNT,
		E_MERGE_2_ACCOUNTS
	}

	//-----------------------------------------------------
	// Members
	//-----------------------------------------------------
	private GameObject	mGOLocalAccount = null;
	private GameObject	mGOCloudAccount = null;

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
	/// <summary>
	/// The server's account: this popup closes, the confirmation opens it again on "no".
	/// </summary>
	private void __cloud() {
		close();
		PopupDialogSystemMessage.OpenDialogSystemMessage(PopupDialogSystemMessage.eType.E_MERGE_CONFIRM);
	}

	/// <summary>
	/// This device's account: the confirmation closes this popup on "yes".
	/// </summary>
	private void __local() {
		PopupDialogSystemMessage.OpenDialogSystemMessage(PopupDialogSystemMessage.eType.E_MERGE_LOCAL_CONFIRM);
	}

	private static void __enabled(GameObject _go, bool _enabled) {
		if (_go != null) {
			CanvasGroup lCG = _go.GetComponent<CanvasGroup>();
			if (lCG == null) {
				lCG = _go.AddComponent<CanvasGroup>();
			}
			lCG.alpha = _enabled ? 1f : 0f;
			lCG.interactable = lCG.blocksRaycasts = _enabled;
		}
	}

	private static void __setAccount(GameObject _panel, JSONNode _account) {
		if (_panel != null) {
			Transform[] transforms = _panel.GetComponentsInChildren<Transform>();
			foreach (Transform t in transforms) {
				if (t.name == "LastSession" && t.GetComponent<Text>() != null) {
					t.GetComponent<Text>().text = (_account != null && _account["lastSession"] != null) ? (string)_account["lastSession"] : string.Empty;
				}
			}
		}
	}

	public override void forceClose() {
		close();
	}

	//-----------------------------------------------------
	public override void configure(string _params = "") {
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in transforms) {
			if (t.name == "LocalAccount") {
				mGOLocalAccount = t.gameObject;
			} else if (t.name == "CloudAccount") {
				mGOCloudAccount = t.gameObject;
			} else if (t.name == "ButtonLocal") {
				t.GetComponent<Button>().onClick.RemoveListener(__local);
				t.GetComponent<Button>().onClick.AddListener(__local);
			} else if (t.name == "ButtonCloud") {
				t.GetComponent<Button>().onClick.RemoveListener(__cloud);
				t.GetComponent<Button>().onClick.AddListener(__cloud);
			}
		}
	}

	public void setTab(eTab _tab) {
		__enabled(mGOLocalAccount, _tab == eTab.E_MERGE_2_ACCOUNTS);
		__enabled(mGOCloudAccount, true);
	}

	public void setAccounts(JSONNode _local, JSONNode _cloud) {
		__setAccount(mGOLocalAccount, _local);
		__setAccount(mGOCloudAccount, _cloud);
	}

	public override void update() {
	}

	public override void translate() {
	}
}
