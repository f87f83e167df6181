/*
 * Builds a settings popup that lists the selectable languages in a vertical scroll list and
 * connects each row's selection callback. When a row reports a language different from the current
 * one, its ISO name is saved to persistence and the whole list is rebuilt. The Done button, the
 * back action and forceClose all return to the city-building settings state and close the popup.
 * IsFullyLoaded reflects the scroll list's loading state, and translate passes through to that
 * list.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

// Popup de seleccion de idioma
public class PopupLanguageSelection : IPopup
{
	//-----------------------------------------------
	// Attributes
	//-----------------------------------------------
	UIScrollList mScrollList = null;

	//-----------------------------------------------
	// Properties
	//-----------------------------------------------
	public override string NavBar { get { return string.Empty; } }
	public override INavBar.eItem[] NavBarComponents { get { return null; } }
	public override System.Action BackCallback { get { return __ok; } }
	/// <summary>
	/// Reports loaded while no list exists yet.
	/// </summary>
	public override bool IsFullyLoaded 			  { get { return mScrollList != null ? mScrollList.Loaded : true; } }
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }

    //------------------------------------------------------------------------
	public override void forceClose()
	{
		__ok();
	}

	//-----------------------------------------------
	// Ok button
	//-----------------------------------------------
	private void __ok()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING_SETTINGS);
		close();
	}


	//-------------------------------------------------------------------------------------------------------
	private void __languageChangedCallback(TranslationsManager.eLanguage _language)
	{
		// Ignores the E_COUNT sentinel and re-selection of the current language, so neither of
		// them rebuilds the list. The language is turned into its ISO name by integer value: the
		// eLanguage with value 2 stores the name of the eISO member whose value is 2.
		if((int)_language != (int)TranslationsManager.eLanguage.E_COUNT && _language != TranslationsManager.Instance.Language)
		{
			PersistenceManager.Instance.ISOLanguage = ((TranslationsManager.eISO)_language).ToString();

            // The rebuild recreates every row and connects the callbacks again.
            __buildScrollList();
		}		
	}

	//-------------------------------------------------------------------------------------------------------
	private void __buildScrollList()
	{
		// The previous list is cleaned before it is replaced, so its rows do not stay alongside
		// the new ones.
		if(mScrollList != null)
		{
			mScrollList.clean();
		}

		// The list contents come from the language-settings filter.
		mScrollList = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL,
		                               this.gameObject, true, false, false, string.Empty, "Box",
		                               new UIScrollListFilterClass[] { UIScrollListFilterClass.idSettingsLanguage(false) }
		);

		// Rows without a PopupLanguageSelectionItem are skipped and get no callback.
		for(int i = 0; i < mScrollList.Count; ++i)
		{
			GameObject go = mScrollList.getAt(i);
		    
			if(go != null)
			{
				PopupLanguageSelectionItem item = go.GetComponent<PopupLanguageSelectionItem>();
				if(item != null)
				{
					item.setLanguageChangeCallback(__languageChangedCallback);
				}
			}
		}
	}

	//-------------------------------------------------------------------------------------------------------
	public override void configure(string _params = "")
	{
		__buildScrollList();
		Transform[] kids = this.gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in kids)
		{
			if(t.name == "ButtonDone")
			{					
				// Removing the listener before adding it keeps __ok registered once, even when
				// configure runs more than once.
				t.GetComponent<Button>().onClick.RemoveListener(__ok);
				t.GetComponent<Button>().onClick.AddListener(__ok);
			}
		}

		// Inicializacion
		__setTitleTID("TID_LANGUAGE_SETUP");
	}

	//------------------------------------------------------------------------
	public override void update()
	{
	}

	//------------------------------------------------------------------------
	public override void translate()
	{
		// Traducimos botonera
		if(mScrollList != null)
		{
			// Only the list is translated here; the title is set in configure.
			mScrollList.translate();
		}		
	}
}
