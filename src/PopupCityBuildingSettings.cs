/*
 * Settings popup with options, connect and about tabs. configure finds the tabs and tab buttons by
 * name, configures each tab, hooks the buttons to __options, __connect and __about, then opens the
 * options tab and sets the title. Each tab handler highlights its own button and shows its own tab
 * while hiding the other two through CanvasGroup. Back and forceClose both go through __ok, which
 * asks the game flow to return to city building; the popup closes only in the callback once that
 * change is done.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupCityBuildingSettings : IPopup
{
    // Private.....................................................................
    private GameObject mGOTabBox;

    private GameObject mGOTabAbout;

    private GameObject mGOTabConnect;
    private GameObject mGOButtonOptions;
    private GameObject mGOButtonConnect;
    private GameObject mGOButtonAbout;

    // Public......................................................................

    //! \brief NavBar returns the navigation bar.

    public override string NavBar
    {
        get { return string.Empty; }
    }

    //! \brief NavBarComponents returns the navigation bar components.

    public override INavBar.eItem[] NavBarComponents
    {
        get { return null; }
    }

    //! \brief BackCallback returns the back callback.

    public override System.Action BackCallback
    {
        get { return __ok; }
    }

    /*! \brief IsFullyLoaded returns true if all components have been configured, false otherwise. */

    public override bool IsFullyLoaded
    {
        // Only the options and about tabs are checked, so the connect tab does not affect loading.
        // Both tab objects must exist, so this is false before configure.
        get { return mGOTabBox != null && mGOTabBox.GetComponent<PopupSettingsTabOptions>().IsFullyLoaded && mGOTabAbout != null && mGOTabAbout.GetComponent<PopupSettingsTabAbout>().IsFullyLoaded; }
    }

    //! \brief BackSecondaryAction returns the second action when pressing the back button.

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get { return ManagerBack.eBackSecondaryAction.E_NONE; }
    }

    /* ! \brief Force close. */

    public override void forceClose()
    {
        __ok();
    }

    /*! \brief Callback for closing popup. */

    private void __ok()
    {
        ManagerGameFlow __manager = ManagerGameFlow.getThis();

        // Closing is deferred to __okDone, which runs once the game flow has switched to city
        // building.
        __manager.changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, __okDone);

        UIUtils.uiTrigger("OnCloseSettings");
    }

    //! \brief Callback for closing popup once main game flow has finished.

    private void __okDone()
    {
        this.close();
    }

    //! \brief Opens options tab.

    public void __options()
    {
        // Exactly one button is enabled and one tab shown. __connect and __about follow the same
        // pattern for their own tab.
        UIUtils.enableButton(mGOButtonOptions, true);
        UIUtils.enableButton(mGOButtonConnect, false);
        UIUtils.enableButton(mGOButtonAbout, false);

        __enableTab(mGOTabBox, true);
        __enableTab(mGOTabConnect, false);
        __enableTab(mGOTabAbout, false);
    }

    //! \brief Opens connect tab.

    public void __connect()
    {
        UIUtils.enableButton(mGOButtonOptions, false);
        UIUtils.enableButton(mGOButtonConnect, true);
        UIUtils.enableButton(mGOButtonAbout, false);

        __enableTab(mGOTabBox, false);
        __enableTab(mGOTabConnect, true);
        __enableTab(mGOTabAbout, false);
    }

    //! \brief Opens about tab.

    public void __about()
    {
        UIUtils.enableButton(mGOButtonOptions, false);
        UIUtils.enableButton(mGOButtonConnect, false);
        UIUtils.enableButton(mGOButtonAbout, true);

        __enableTab(mGOTabBox, false);
        __enableTab(mGOTabConnect, false);
        __enableTab(mGOTabAbout, true);

        // The about tab is reset every time it is opened, not only the first time.
        mGOTabAbout.GetComponent<PopupSettingsTabAbout>().reset();
    }

    /*! \brief Enables or disables tab. */

    public void __enableTab(GameObject _tab, bool _enabled)
    {
        // Tabs that were not found, or that have no CanvasGroup, are left as they are.
        if (_tab != null && _tab.GetComponent<CanvasGroup>() != null)
        {
            // Switching alpha, interactable and blocksRaycasts together keeps the tab object
            // active in the hierarchy while making it invisible and unclickable. A hidden tab
            // therefore catches no touches meant for the visible one.
            _tab.GetComponent<CanvasGroup>().alpha = _enabled ? 1.0f : 0.0f;
            _tab.GetComponent<CanvasGroup>().interactable = _enabled;
            _tab.GetComponent<CanvasGroup>().blocksRaycasts = _enabled;
        }
    }

    //! \brief Configures popup.

    public override void configure(string _params = "")
    {
        Transform[] ts = this.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform t in ts)
        {
            if (t.name == "TabOptions")
            {
                mGOTabBox = t.gameObject;
                t.GetComponent<PopupSettingsTabOptions>().configure(false);
            }
            else if (t.name == "TabConnect")
            {
                mGOTabConnect = t.gameObject;
                t.GetComponent<PopupSettingsTabConnect>().configure();
            }
            else if (t.name == "TabAbout")
            {
                mGOTabAbout = t.gameObject;
                t.GetComponent<PopupSettingsTabAbout>().configure();
            }
            else if (t.name == "ButtonTabOptions")
            {
                mGOButtonOptions = t.gameObject;
                // Removing the listener before adding it means a repeated configure leaves one
                // __options handler, not two; the other two buttons do the same.
                t.GetComponent<Button>().onClick.RemoveListener(__options);
                t.GetComponent<Button>().onClick.AddListener(__options);
            }
            else if (t.name == "ButtonTabConnect")
            {
                mGOButtonConnect = t.gameObject;
                t.GetComponent<Button>().onClick.RemoveListener(__connect);
                t.GetComponent<Button>().onClick.AddListener(__connect);
            }
            else if (t.name == "ButtonTabAbout")
            {
                mGOButtonAbout = t.gameObject;
                t.GetComponent<Button>().onClick.RemoveListener(__about);
                t.GetComponent<Button>().onClick.AddListener(__about);
            }
        }

        // The options tab is the one shown on open, after all tabs and buttons have been found.
        __options();

        __setTitleTID("TID_SETTINGS");
    }

    //! \brief Updates the object;

    public override void update()
    {
    }

    public void reconfigureOptions(GameObject _changer)
    {
        // Does nothing until configure has found the options tab.
        if (mGOTabBox != null)
        {
            mGOTabBox.GetComponent<PopupSettingsTabOptions>().reconfigure(_changer);
        }
    }

    //! \brief Translates popup.

    public override void translate()
    {
        // The connect tab is not translated here; only the options and about tabs are refreshed.
        if(mGOTabBox != null)
        {
            mGOTabBox.GetComponent<PopupSettingsTabOptions>().translate();
        }

        if(mGOTabAbout != null)
        {
            mGOTabAbout.GetComponent<PopupSettingsTabAbout>().translate();
        }
    }
}
