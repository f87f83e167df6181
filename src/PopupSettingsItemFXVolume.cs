/*
 * Binds a child named Slider to the persisted sound effects volume. The slider starts at the
 * stored value, and each later move writes the new value back.
 */
using UnityEngine;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsItemFXVolume : IPopupSettingsItem {
	private bool mIsSet = false;

	/*
     * CONSTRUCTORS
     */
	public PopupSettingsItemFXVolume() { }

	/*
     * PUBLIC METHODS
     */
	private void __listener(float _value) {
		// mIsSet is false during __configSlider. Setting the slider's initial value raises
		// onValueChanged, but neither that nor the direct call writes anything back.
		if(mIsSet) {
			PersistenceManager.Instance.FXVolume = _value;
		}
	}

	private void __configSlider(GameObject _go) {
		_go.GetComponent<UnityEngine.UI.Slider>().onValueChanged.AddListener(__listener);
		_go.GetComponent<UnityEngine.UI.Slider>().value = PersistenceManager.Instance.FXVolume;
		__listener(PersistenceManager.Instance.FXVolume);
		mIsSet = true;
	}

	public override void configure() {
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform childTransform in children) {
			GameObject child = childTransform.gameObject;
			if(child.name == "Slider") {
				__configSlider(child);
			}
		}
	}
    
	public override void clone(GameObject _go) { }
	
	public override void translate() { }
}
