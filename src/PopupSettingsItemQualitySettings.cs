/*
 * Wires a child named ButtonReset so that a click resets the performance settings through the
 * quality manager. It then runs the callback that was given to the one-argument configure.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsItemQualitySettings : IPopupSettingsItem {
	private Action mOnResetSettingsCallback = null;
	
	/*
     * CONSTRUCTORS
     */
	public PopupSettingsItemQualitySettings() { }

	/*
     * PRIVATE METHODS
     */
	private void __reset() {
		QualitySettingsManager.SharedInstance.ResetPerformanceSettings();
		if(mOnResetSettingsCallback != null) {
			mOnResetSettingsCallback();
		}
	}
	
	/*
     * PUBLIC METHODS
     */
	public void configure(Action _onResetSettingsCallback) {
		mOnResetSettingsCallback = _onResetSettingsCallback;
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform childTransform in children) {
			GameObject child = childTransform.gameObject;
			if(child.name == "ButtonReset") {
				// Removing first keeps one handler per button across repeated configure calls.
				child.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__reset);
				child.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__reset);
			}
		}
	}
	
	public override void configure() {
		// Reuses the stored callback. That callback is null until the one-argument configure has
		// run, in which case __reset skips it.
		configure(mOnResetSettingsCallback);
	}
    
	public override void clone(GameObject _go) { }
	
	public override void translate() { }
}
