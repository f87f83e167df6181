/*
 * Drives the notifications toggle row. configure reads the persisted setting, finds the CheckBox
 * button and the Status text, and wires the button. Each click flips the persisted flag, passes it
 * to the notifications manager, copies it into mStatus and redraws the sprite and label.
 */
using UnityEngine;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsItemNotifications : IPopupSettingsItem {
	private GameObject mGOCheckBox;
	private GameObject mGOStatus;
	public bool mStatus = false;

	/*
     * CONSTRUCTORS
     */
	public PopupSettingsItemNotifications() { }

	/*
     * PRIVATE METHODS
     */
	private void __changeNotifications() {
		PersistenceManager.Instance.Notifications = !PersistenceManager.Instance.Notifications;
		// Passes the value read back after the flip, so the manager and the saved setting end up
		// equal.
		NotificationsManager.SharedInstance.SetNotificationsEnabled(PersistenceManager.Instance.Notifications);
		mStatus = PersistenceManager.Instance.Notifications;
		__config();
	}

	private void __config() {
		if(mGOCheckBox != null) {
			// The sprite reads the persisted flag directly while the label reads mStatus. They
			// agree because both configure and the click handler copy the flag into mStatus before
			// calling here.
			if(PersistenceManager.Instance.Notifications) {
				mGOCheckBox.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Rounded/creme-up");
			} else {
				mGOCheckBox.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Rounded/gray-up");
			}
		}
		translate();
	}

	/*
     * PUBLIC METHODS
     */
	public override void configure() {
		mStatus = PersistenceManager.Instance.Notifications;
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform childTransform in children) {
			GameObject child = childTransform.gameObject;
			if(child.name == "CheckBox") {
				mGOCheckBox = child;
				// Remove-then-add keeps one click handler across repeated configure calls.
				mGOCheckBox.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__changeNotifications);
				mGOCheckBox.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__changeNotifications);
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
			if(mStatus) {
				mGOStatus.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get("TID_ENABLED");
			} else {
				mGOStatus.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get("TID_DISABLED");
			}
		}
	}
}
