/*
 * Fills a scroll box entry that describes a battle buff. configure stores the title and body
 * translation keys and finds the Icon, Title and Body children. It loads the icon texture by name
 * from Resources, then calls translate to write the translated title and body.
 */
using UnityEngine;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsBattleInfoBuff : IScrollBoxItem {

	//Strings
	private string mTitle;
	private string mBody;

	//GO
	private GameObject mGOTitle;
	private GameObject mGOBody;

	/*
     * CONSTRUCTORS
     */
	public PopupSettingsBattleInfoBuff() { }

	/*
     * PUBLIC METHODS
     */
	public void configure(string _title, string _body, string _icon) {
		mTitle = _title;
		mBody = _body;
		
		// GetComponentsInChildren also returns this object's own Transform. translate depends on
		// the Title and Body children being found by this scan.
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform childTransform in children) {
			GameObject child = childTransform.gameObject;
			if(child.name == "Icon") {
				UnityEngine.UI.RawImage sprite = child.GetComponent<UnityEngine.UI.RawImage>();
				if(sprite != null) {
					sprite.texture = Resources.Load<Texture>("UI/Prefabs/InGame/Icons Items/" + _icon);
				}
			} else if(child.name == "Title") {
				mGOTitle = child;
			} else if(child.name == "Body") {
				mGOBody = child;
			}
		}
		
		translate();
	}
    
	public override void clone(GameObject _go) { }
	
	public override void translate() {
		mGOTitle.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get(mTitle);
		mGOBody.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get(mBody);
	}
}
