/*
 * Shows and changes the Game Center sign-in state in a settings row. A click while signed in marks
 * the row disconnected at once and logs out. A click while signed out sets mConnectingState and
 * starts a login, and further clicks are ignored until Update sees authentication end. Update
 * re-reads the real state on a timer, so the row corrects itself once the attempt finishes.
 */
using UnityEngine;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsItemConnected : IScrollBoxItem {
	private GameObject mGOCheckBox;
	private GameObject mGOStatus;
	public bool mConnectingState = false;
	private static readonly float RECHECK_CONNECT_TIME = 500;
	public bool mIsConnected = true;	//We need to start as true!!
	private DeltaTimer m_kRecheckConnectedTimer = new DeltaTimer();

	/*
     * CONSTRUCTORS
     */
	public PopupSettingsItemConnected() { }

	/*
     * PRIVATE METHODS
     */
	public bool isConnected {
		get {
			return mIsConnected;
		}
	}

	private void __connected() {
		// Clicks are ignored while a login is pending, so a second login cannot start before
		// Update clears the flag.
		if(!mConnectingState) {
			if(mIsConnected) {
				mIsConnected = false;
				__config();
				GameSessionManager.SharedInstance.LogOutFromGameCenter();
			} else {
				// The row is not redrawn here. It keeps the disconnected look until Update reads
				// the authenticated state.
				mConnectingState = true;
				GameSessionManager.SharedInstance.ResetGameCenterCancelState();
				GameSessionManager.SharedInstance.LogInToGameCenter(false);
			}
		}
	}

	private void __config() {
		if(mGOCheckBox != null) {
			if(!isConnected) {
				mGOCheckBox.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Rounded/gray-up");
			} else {
				mGOCheckBox.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Rounded/creme-up");
			}
		}
		translate();
	}

	/*
     * PUBLIC METHODS
     */
	public void configure() {
		// Reads the live state instead of keeping the earlier value, so the row matches the
		// current sign-in whenever configure runs.
		mIsConnected = GameCenterManager.SharedInstance.CheckIfAuthenticated();

		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform childTransform in children) {
			GameObject child = childTransform.gameObject;
			if(child.name == "CheckBox") {
				mGOCheckBox = child;
				mGOCheckBox.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__connected);
				mGOCheckBox.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__connected);
				mGOCheckBox = child;
			} else if(child.name == "Status") {
				mGOStatus = child;
			}
		}

		__config();
	}
    
	public override void clone(GameObject _go) { }
	
	public override void translate() {
		if(mGOStatus != null) {
			if(!isConnected) {
				mGOStatus.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get("TID_DISABLED");
			} else {
				mGOStatus.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get("TID_ENABLED");
			}
			
			if(mGOStatus.GetComponent<TextModifier>() != null) {
				mGOStatus.GetComponent<TextModifier>().update();
			}
		}
	}

	///PRIVATE METHODS
	void Update() {
    	// The recheck is skipped while Game Center is still authenticating. The timer restarts
    	// either way, so the check repeats every RECHECK_CONNECT_TIME until the attempt ends.
    	if(m_kRecheckConnectedTimer.IsFinished() == true) {
			if(!GameCenterManager.SharedInstance.GetAuthenticatingState()) {
				mIsConnected = GameCenterManager.SharedInstance.CheckIfAuthenticated();
				__config();
				mConnectingState = false;
			}
    		m_kRecheckConnectedTimer.Start(RECHECK_CONNECT_TIME);
    	}
	}
}
