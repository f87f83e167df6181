/*
 * Shows a credits subtitle on this object's own Text component. The stored flag decides whether
 * translate treats the text as a translation key or writes it exactly as given.
 */
using UnityEngine;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsCreditsSubtitle : IScrollBoxItem {

	//Strings
	private string mText;
	private bool mNeedsLocalization;

	/*
     * CONSTRUCTORS
     */
	public PopupSettingsCreditsSubtitle() { }

	/*
     * PUBLIC METHODS
     */
	public void configure(string _text, bool _needsLocalization) {
		mText = _text;
		mNeedsLocalization = _needsLocalization;
		
		translate();
	}
    
	public override void clone(GameObject _go) { }
	
	public override void translate() {
		if(mNeedsLocalization) {
			gameObject.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get(mText);
		} else {
			gameObject.GetComponent<UnityEngine.UI.Text>().text = mText;
		}
	}
}
