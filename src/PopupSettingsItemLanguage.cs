/*
 * Wires a button child named ButtonLanguage so that a click switches the game flow to the language
 * selection state. The row has no text of its own to translate.
 */
using UnityEngine;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsItemLanguage : IPopupSettingsItem {

	/*
     * CONSTRUCTORS
     */
	public PopupSettingsItemLanguage() { }

	/*
     * PRIVATE METHODS
     */
	private void __selectLanguage() {
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING_SETTINGS_LANGUAGE);
	}

	/*
     * PUBLIC METHODS
     */
	public override void configure() {
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform childTransform in children) {
			GameObject child = childTransform.gameObject;
			if(child.name == "ButtonLanguage") {
				// Removing first keeps a single handler if configure is called again, so one click
				// changes state only once.
				child.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__selectLanguage);
				child.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__selectLanguage);
			}
		}
	}
    
	public override void clone(GameObject _go) { }
	
	public override void translate() { }
}
