/*
 * Represents one row in the language list. configure stores the row's language, finds the Title
 * and CheckBox children, and connects the checkbox click to __selected, which passes the language
 * to the callback the owning popup set. The title text is translated into the row's own language
 * rather than the current one.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupLanguageSelectionItem : IScrollBoxItem
{
	//-----------------------------------------------
	// Members
	//-----------------------------------------------
	GameObject mGOTitle = null;
	/// <summary>
	/// Set in configure and passed unchanged to the callback on every click.
	/// </summary>
	TranslationsManager.eLanguage mLanguage;
	System.Action<TranslationsManager.eLanguage> mCallback = null;

	//-----------------------------------------------
	// Listeners
	//-----------------------------------------------
	private void __selected()
	{
		// Clicks that happen before setLanguageChangeCallback has run are ignored.
		if(mCallback != null)
			mCallback(mLanguage);
	}

	//-----------------------------------------------
	// Methods
	//-----------------------------------------------
	public void configure(TranslationsManager.eLanguage _language)
	{
		mLanguage = _language;
		Transform[] kids = this.gameObject.GetComponentsInChildren<Transform>();

		foreach(Transform child in kids)
		{
			if(child.name == "Title")
			{
				mGOTitle = child.gameObject;
			}
			else if(child.name == "CheckBox")
			{			
				// Removing before adding keeps a single listener when configure is called again.
				child.GetComponent<Button>().onClick.RemoveListener(__selected);
				child.GetComponent<Button>().onClick.AddListener(__selected);
			}
		}

		// Applies the title text right away, using the language just stored.
		translate();
	}

	//-------------------------------------------------------------------------------------------------------
	public override void clone(GameObject _go)
	{
	}

	//-----------------------------------------------
	public void setLanguageChangeCallback(System.Action<TranslationsManager.eLanguage> _callback)
	{ 
		mCallback = _callback;
	}

	//-------------------------------------------------------------------------------------------------------
	public override void translate()
	{
		// Title
		if(mGOTitle != null)
		{
			// Translates into mLanguage, the row's own language, not the active one.
			TranslationsManager.TranslateGOText(mGOTitle, mLanguage);
		}
	}
}
