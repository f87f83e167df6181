/*
 * Drives the screen effects toggle row. configure reads the global flag, finds the CheckBox button
 * and the Status text, and wires the button. Each click flips the flag, has the quality manager
 * apply screen effects, and refreshes the checkbox sprite and the enabled or disabled label.
 */
using UnityEngine;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsItemQualityVisualFX : IPopupSettingsItem {
	private GameObject mGOCheckBox;
	private GameObject mGOStatus;
	public bool mStatus = false;

	/*
     * CONSTRUCTORS
     */
	public PopupSettingsItemQualityVisualFX() { }

	/*
     * PRIVATE METHODS
     */
	private void __screenFX() {
		// The global flag is what the checkbox sprite reads. mStatus only mirrors it for the
		// label, so it is copied after the flip.
		GlobalConfiguration.SCREEN_FXS_ENABLED = !GlobalConfiguration.SCREEN_FXS_ENABLED;
		QualitySettingsManager.SharedInstance.ConfigureScreenFXs();
		mStatus = GlobalConfiguration.SCREEN_FXS_ENABLED;
		__config();
	}
	
	private void __config() {
		if(mGOCheckBox != null) {
			if(!GlobalConfiguration.SCREEN_FXS_ENABLED) {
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
		mStatus = GlobalConfiguration.SCREEN_FXS_ENABLED;

		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform childTransform in children) {
			GameObject child = childTransform.gameObject;
			if(child.name == "CheckBox") {
				mGOCheckBox = child;
				// Removing before adding leaves one handler when configure runs again, so a click
				// toggles once rather than twice.
				mGOCheckBox.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__screenFX);
				mGOCheckBox.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__screenFX);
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
