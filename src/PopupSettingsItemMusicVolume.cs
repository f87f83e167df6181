/*
 * Binds a child named Slider to the persisted music volume. The slider starts at the stored value,
 * and each later move saves the new value.
 */
using UnityEngine;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsItemMusicVolume : IPopupSettingsItem {
	private bool mIsSet = false;

	/*
     * CONSTRUCTORS
     */
	public PopupSettingsItemMusicVolume() { }

	/*
     * PUBLIC METHODS
     */
	private void __listener(float _value) {
		// mIsSet stays false until setup ends. Neither the onValueChanged raised by setting the
		// initial value nor the direct call in __configSlider stores anything.
		if(mIsSet) {
			PersistenceManager.Instance.MusicVolume = _value;
		}
	}

	private void __configSlider(GameObject _go) {
		_go.GetComponent<UnityEngine.UI.Slider>().onValueChanged.AddListener(__listener);
		_go.GetComponent<UnityEngine.UI.Slider>().value = PersistenceManager.Instance.MusicVolume;
		__listener(PersistenceManager.Instance.MusicVolume);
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
