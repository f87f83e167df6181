/*
 * Shows a credits title on a child object named Text. configure stores the text and the
 * localization flag, finds that child, then calls translate. translate writes either the
 * translation of the key or the text as given.
 */
using UnityEngine;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsCreditsTitle : IScrollBoxItem {

	//Strings
	private string mText;
	private bool mNeedsLocalization;

	//GO
	private GameObject mGOText;

	/*
     * CONSTRUCTORS
     */
	public PopupSettingsCreditsTitle() { }

	/*
     * PUBLIC METHODS
     */
	public void configure(string _text, bool _needsLocalization) {
		mText = _text;
		mNeedsLocalization = _needsLocalization;
		
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform childTransform in children) {
			GameObject child = childTransform.gameObject;
			if(child.name == "Text") {
				mGOText = child;
			}
		}
		
		translate();
	}
    
	public override void clone(GameObject _go) { }
	
	public override void translate() {
		// Does nothing when configure found no child named Text or has not yet run.
		if(mGOText != null) {
			if(mNeedsLocalization) {
				mGOText.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get(mText);
			} else {
				mGOText.GetComponent<UnityEngine.UI.Text>().text = mText;
			}
		}
	}
}
