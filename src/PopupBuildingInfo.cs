//----------------------------------------------
// Popup
//----------------------------------------------
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the text for a building type named by the configure string, and returns to E_CITY_BUILDING
/// when done.
/// </summary>
public class PopupBuildingInfo : IPopup {
	private CityBuildingManager.eBuildingType mType;
	private GameObject mGOTabActive;
	private GameObject mGOTabBlocked;

	//----------------------------------------------------
	// Base
	//----------------------------------------------------
	public override string 				NavBar {
		get {
			return string.Empty;
		}
	}
	public override INavBar.eItem[]		NavBarComponents {
		get {
			return  null;
		}
	}
	public override System.Action 		BackCallback { 
		get {
			return __back;
		}
	}
	public override bool 				IsFullyLoaded {
		get {
			return true;
		}
	}
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { 
		get {
			return ManagerBack.eBackSecondaryAction.E_NONE;
		}
	}
	/// <summary>
	/// The popup stays open until the state change calls __backDone, which closes it.
	/// </summary>
	private void 	__back() {
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, __backDone);
	}
	private void __backDone() {
		close();
	}
	public override void 	forceClose() {
		__back();
	}
	public override void 	configure(string _params = "") {
		// With an empty string, no children are found and the type is not set. Translation still
		// runs, but without the active panel it changes nothing.
		if (_params != string.Empty) {
			// Getting Children
			Transform[] allChildren = gameObject.GetComponentsInChildren<Transform>();
			foreach (Transform item in allChildren) {
				if (item.name == "InfoBuildingActive") {
					mGOTabActive = item.gameObject;
				}
				else if (item.name == "InfoBuildingBlocked") {
					mGOTabBlocked = item.gameObject;
				}
				else if (item.name == "ButtonDone") {
					// Removing first keeps repeated configure calls from adding a second listener.
					item.GetComponent<Button>().onClick.RemoveListener(__back);
					item.GetComponent<Button>().onClick.AddListener(__back);
				}
			}

			// Show coresponding Tab
			if (mGOTabActive != null && mGOTabBlocked != null) {
				// Runs only when both panels are found. It always shows the active panel and hides
				// the blocked one, with input switched to match.
				mGOTabActive.GetComponent<CanvasGroup>().alpha = 1.0f;
				mGOTabActive.GetComponent<CanvasGroup>().blocksRaycasts = mGOTabActive.GetComponent<CanvasGroup>().interactable = true;
				mGOTabBlocked.GetComponent<CanvasGroup>().alpha = 0.0f;
				mGOTabBlocked.GetComponent<CanvasGroup>().blocksRaycasts = mGOTabBlocked.GetComponent<CanvasGroup>().interactable = false;
			}

			// Set Building Type
			foreach (CityBuildingManager.eBuildingType item in System.Enum.GetValues(typeof(CityBuildingManager.eBuildingType))) {
				// The string must equal an enum name exactly. With no match, mType keeps its
				// previous value, which is the enum's default the first time.
				if (_params == item.ToString()) {
					mType = item;
					break;
				}
			}
		}

		// Translate
		translate();
	}

	public override void 	update() {
	}

	public override void 	translate() {
		if (mGOTabActive != null) {
			Transform[] allChildren = mGOTabActive.GetComponentsInChildren<Transform>();
			foreach (Transform item in allChildren) {
				if (item.name == "Title") {
					// The same building type yields the title text when passed false and the body
					// text when passed true.
					item.GetComponent<Text>().text = TranslationsManager.Instance.get(CityBuildingManager.TID(mType, false));
				}
				else if (item.name == "Text") {
					item.GetComponent<Text>().text = TranslationsManager.Instance.get(CityBuildingManager.TID(mType, true));
				}
			}
		}
	}
}
