/*
 * Drives the antialiasing toggle row. configure reads the global flag, finds the CheckBox button
 * and the Status text, and wires the button. Each click flips the flag, has the quality manager
 * apply it, and refreshes the checkbox sprite and the enabled or disabled label.
 */
using UnityEngine;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsItemAntialiasing : IPopupSettingsItem {
	private GameObject mGOCheckBox;
	private GameObject mGOStatus;
	public bool mStatus = false;

	/*
     * CONSTRUCTORS
     */
	public PopupSettingsItemAntialiasing() { }

	/*
     * PRIVATE METHODS
     */
	private void __antialiasing() {
		// The global flag is what the checkbox sprite reads. mStatus only mirrors that flag for
		// the label, so it is copied after the flip.
		GlobalConfiguration.ANTIALIAS_ENABLED = !GlobalConfiguration.ANTIALIAS_ENABLED;
		QualitySettingsManager.SharedInstance.ConfigureAntiAlias();
		mStatus = GlobalConfiguration.ANTIALIAS_ENABLED;
		__config();
	}
	
	private void __config() {
		if(mGOCheckBox != null) {
			if(!GlobalConfiguration.ANTIALIAS_ENABLED) {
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
	public override void configure() {
		mStatus = GlobalConfiguration.ANTIALIAS_ENABLED;

		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform childTransform in children) {
			GameObject child = childTransform.gameObject;
			if(child.name == "CheckBox") {
				mGOCheckBox = child;
				// Removing before adding leaves a single handler when configure runs again on the
				// same object, so one click still toggles once rather than twice.
				mGOCheckBox.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__antialiasing);
				mGOCheckBox.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__antialiasing);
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
			if(!mStatus) {
				mGOStatus.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get("TID_DISABLED");
			} else {
				mGOStatus.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get("TID_ENABLED");
			}
		}
	}
}
