/*
 * Manages the add-slot button on a list slot. configure finds the ButtonAddSlots child and applies
 * the enabled state to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListCreatureCircularSlot : MonoBehaviour {

	private GameObject mGOAddButton;

	public bool ButtonEnabled { 
        set {
			if (mGOAddButton != null && mGOAddButton.GetComponent<Button>() != null) {
				mGOAddButton.GetComponent<Button>().interactable = value;
				// Disabling both blocks clicks and hides the button, so the two always stay in
				// step.
				mGOAddButton.GetComponent<CanvasGroup>().alpha = value ? 1 : 0;
			}
        }
    }

	#region methods

	public void configure( bool _plusButtonEnabled = false ) {
		
		Transform[] assets = gameObject.GetComponentsInChildren <Transform> ();

		foreach (Transform asset in assets) {

			if (asset.name == "ButtonAddSlots") {
				// If more than one child has this name, the last one found is used.
				mGOAddButton = asset.gameObject;
			}
		}

		ButtonEnabled = _plusButtonEnabled;
	}

	#endregion
}
