/*
 * Shows an effect icon with an optional count of turns. Start finds the Icon and Text children,
 * configure loads a texture from Resources and sets the text, and Enabled shows or hides both.
 */
using UnityEngine;
using UnityEngine.UI;

public class Icons : MonoBehaviour {

	public bool Enabled { set { 
			if (mGOIcon != null) {
				// Showing and hiding only changes the alpha. The objects stay active.
				mGOIcon.GetComponent <CanvasGroup> ().alpha = value ? 1 : 0;
			}
			if (mGOText != null) {
				mGOText.GetComponent <CanvasGroup> ().alpha = value ? 1 : 0;
			}
		}  
	}

	private void Start() {
		Transform[] assets = gameObject.transform.GetComponentsInChildren <Transform> ();

		foreach (Transform asset in assets) {
			if (asset.name == "Icon") {
				mGOIcon = asset.gameObject;
			}
			if (asset.name == "Text") {
				mGOText = asset.gameObject;
			}
		}
	}

	/// <summary>
	/// _texture is a path under a Resources folder. The turn count is shown as plain digits.
	/// </summary>
	public void configure(string _texture, int _turns) {
		if (mGOIcon != null) {
			mGOIcon.GetComponent<RawImage>().texture = (Texture)Resources.Load(_texture);
			mGOText.GetComponent<Text>().text = _turns.ToString ();
		}
	}

	/// <summary>
	/// The text is cleared so that a count from an earlier configure does not remain.
	/// </summary>
	public void configure(string _texture) {
		if (mGOIcon != null) {
			mGOIcon.GetComponent<RawImage>().texture = (Texture)Resources.Load(_texture);
			mGOText.GetComponent<Text>().text = string.Empty;
		}
	}

	private GameObject mGOIcon;
	private GameObject mGOText;
}
