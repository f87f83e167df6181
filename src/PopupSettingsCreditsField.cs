/*
 * Shows one credits line on this object's own Text component. configure stores the text and a
 * flag. translate then either looks the text up as a translation key or shows it unchanged.
 */
using UnityEngine;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsCreditsField : IScrollBoxItem {

	//Strings
	private string mText;
	private bool mNeedsLocalization;

	/*
     * CONSTRUCTORS
     */
	public PopupSettingsCreditsField() { }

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
