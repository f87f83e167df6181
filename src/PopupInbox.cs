/*
 * Builds the inbox popup: a news tab and a gift-box tab that share one window, switched through a
 * button group. configure looks up the child objects by name, configures both tab components,
 * selects the gift-box tab and registers the gift-box button for the new-inbox-item notification.
 * Tabs are swapped by changing their CanvasGroup settings, so both stay active in the scene. Both
 * forceClose and the back action return the game to the city-building state and close the popup.
 * reload passes through to the gift-box tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;

public class PopupInbox : IPopup
{
	//-----------------------------------------------
	// Atributos 
	//-----------------------------------------------
	ButtonGroup mButtonGroup = null;
	/// <summary>
	/// Tab roots are found by name in configure and stay null until then.
	/// </summary>
	GameObject mGOTabNews = null;
	GameObject mGOTabGiftBox = null;
	GameObject mGOGiftsButton = null;
	/// <summary>
	/// Starts at -1 so that no real tab index matches it and the first __setTab call is not
	/// skipped.
	/// </summary>
	int mLastTab = -1;

	//-----------------------------------------------
	// Properties
	//-----------------------------------------------
	public override string NavBar { get { return string.Empty; } }
	public override INavBar.eItem[] NavBarComponents { get { return null; } }
	/// <summary>
	/// Back goes through the same path as forceClose.
	/// </summary>
	public override System.Action BackCallback { get { return __no; } }
	public override bool IsFullyLoaded { get { return true; }}
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }

	//-----------------------------------------------
	// No button callback
	//-----------------------------------------------
	private void __no()
	{
		// The game state changes before close() runs.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, null);
		close();
	}

	// Codigo para activa y desactivar tab
	public void __enableTab(GameObject _tab, bool _enabled)
	{
		// A tab without a CanvasGroup is left exactly as it is.
		if(_tab != null && _tab.GetComponent<CanvasGroup>() != null)
		{
			// Alpha 0, plus turning off interaction and raycast blocking, hides the tab and stops
			// it taking touches while the GameObject stays active.
			_tab.GetComponent<CanvasGroup>().alpha = _enabled ? 1.0f : 0.0f;
			_tab.GetComponent<CanvasGroup>().interactable = _enabled;
			_tab.GetComponent<CanvasGroup>().blocksRaycasts = _enabled;
		}	
	}
	// Cuando se pulsa un tab
	void __setTab(int _tab, bool _forceUpdate = false)
	{
		if(mLastTab == _tab)
			return;
		
		// Nothing is toggled until configure has found both tabs. Index 0 shows news and index 1
		// shows the gift box; any other index hides both.
		if(mGOTabNews != null && mGOTabGiftBox != null)
		{
			__enableTab(mGOTabNews, _tab == 0);
			__enableTab(mGOTabGiftBox, _tab == 1);
		}
	}

	//------------------------------------------------------------------------
	public override void forceClose()
	{
		__no();
	}


    //------------------------------------------------------------------------
    public void reload()
    {
        // Does nothing unless configure has already stored a gift-box tab that carries a
        // PopupInboxGifts component.
        if (mGOTabGiftBox != null && mGOTabGiftBox.GetComponent<PopupInboxGifts>() != null)
            mGOTabGiftBox.GetComponent<PopupInboxGifts>().reload();
    }

	//------------------------------------------------------------------------
	public override void configure(string _params = "")
	{
		// The search includes this object itself and matches exact names. If two children share a
		// name, the last one wins. A child named ButtonGroup must exist, because mButtonGroup is
		// used right after the loop. The default tab selected there is index 1, the gift box.
		Transform[] kids = this.GetComponentsInChildren<Transform>();
		foreach(Transform t in kids)
		{
			if(t.name == "ButtonGroup")
				mButtonGroup = new ButtonGroup(__setTab, t.gameObject);
			else if(t.name == "TabNews")
			{
				mGOTabNews = t.gameObject;
				// Assumes TabNews carries a PopupInboxNews component; TabGiftBox likewise needs
				// PopupInboxGifts.
				mGOTabNews.GetComponent<PopupInboxNews>().configure();
			}
			else if(t.name == "TabGiftBox")
			{
				mGOTabGiftBox = t.gameObject;
				mGOTabGiftBox.GetComponent<PopupInboxGifts>().configure();
			}
			else if(t.name == "ButtonTabGiftBox")
			{
				mGOGiftsButton = t.gameObject;
			}
		}

		// Seleccionamos tab por defecto
		mButtonGroup.forceClick(1);

		// mGOGiftsButton is still null here if there is no child named ButtonTabGiftBox.
		GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_HAVE_NEW_INBOX_ITEM, mGOGiftsButton);
	}

	//------------------------------------------------------------------------
	public override void update()
	{
	}

	//------------------------------------------------------------------------
	public override void translate()
	{
	}
}
