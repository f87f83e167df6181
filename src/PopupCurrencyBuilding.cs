/*
 * Popup for a hard- or soft-currency building. configure reads the currency type from its string
 * parameter and finds the child objects by name. It then tints the rays, loads the icon for that
 * currency, hooks the buy button to the shop, and caches the building's RateCurrency from the
 * player profile. update refreshes the stored amount and time left each time it runs, and
 * translate writes the title and hourly rate. Closing, from back or forceClose, asks the game flow
 * to return to city building and closes the popup in the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupCurrencyBuilding : IPopup
{
    // Private.................................................
    private Currency.eType mCurrency;

    private GameObject mGOTitle;
    private GameObject mGOIcon;
    private GameObject mGOAmount;
    private GameObject mGOTimeLeft;
    private GameObject mGOCurrencyPerHour;
    private RateCurrency mRateCurrency;

    readonly Color SOFT_COLOR = new Color(0.0f, 0.63f, 0.86f);
    readonly Color HARD_COLOR = new Color(0.86f, 0.55f, 0.0f);

    // Public.................................................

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
        get { return __closePopup; }
    }

    /*! \brief IsFullyLoaded returns true if all components have been configured, false otherwise. */

    public override bool IsFullyLoaded
    {
        get { return true; }
    }

    //! \brief BackSecondaryAction returns the second action when pressing the back button.

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get { return ManagerBack.eBackSecondaryAction.E_NONE; }
    }

    /* ! \brief Force close. */

    public override void forceClose()
    {
        __closePopup();
    }
    
    /*! \brief Close popup. */

    private void __closePopup()
    {
        ManagerGameFlow __manager = ManagerGameFlow.getThis();

        // With no game flow manager, the popup is not closed at all.
        if (__manager != null)
        {
            __manager.changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, __closePopupDone);
        }
    }
    
    //! \brief Callback for closing popup when finish.

    private void __closePopupDone()
    {
        this.close();
    }

    //! \brief Buy button.

    private void __buy()
    {
        ManagerGameFlow.getThis().openShop("ButtonBuy");
    }

    //! \brief Configures popup.

    public override void configure(string _params = "")
    {
        // The parameter is the currency's name string. It is parsed before the child scan because
        // the rays colour depends on it.
        mCurrency = Currency.nameStrToEnum(_params);

        Transform[] ts = this.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform t in ts)
        {
            if (t.name == "TitlePopup")
            {
                mGOTitle = t.gameObject;
            }
            else if (t.name == "Icon")
            {
                mGOIcon = t.gameObject;
            }
            else if (t.name == "Amount")
            {
                mGOAmount = t.gameObject;
            }
            else if (t.name == "TimeLeftData")
            {
                 mGOTimeLeft = t.gameObject;
            }
            else if (t.name == "CurrencyPerHour")
            {
                mGOCurrencyPerHour = t.gameObject;
            }
            else if (t.name == "Rays")
            {
                // Only hard and soft currencies get a tint; any other type leaves the rays colour
                // as it is in the prefab.
                switch (mCurrency)
                {
                    case Currency.eType.E_HARD:
                    {
                        t.GetComponent<RawImage>().color = HARD_COLOR;
                    }
                    break;
                    case Currency.eType.E_SOFT:
                    {
                        t.GetComponent<RawImage>().color = SOFT_COLOR;
                    }
                    break;
                }
            }
            else if (t.name == "ButtonBuy")
            {
                // Removing before adding keeps a single __buy listener if configure runs more than
                // once.
                t.GetComponent<Button>().onClick.RemoveListener(__buy);
                t.GetComponent<Button>().onClick.AddListener(__buy);
            }
        }

        if (mGOIcon != null)
        {
            switch (mCurrency)
            {
                case Currency.eType.E_HARD:
                {
                    // The two cases differ only in the currency passed to Currency.getTexture.
                    mGOIcon.GetComponent<RawImage>().texture = (Texture2D)Resources.Load(Currency.getTexture(Currency.eType.E_HARD));

                    mGOIcon.GetComponent<RawImage>().SetNativeSize(); // Resize to fit actual image size.
                }
                break;
                case Currency.eType.E_SOFT:
                {
                    mGOIcon.GetComponent<RawImage>().texture = (Texture2D)Resources.Load(Currency.getTexture(Currency.eType.E_SOFT));

                    mGOIcon.GetComponent<RawImage>().SetNativeSize(); // Resize to fit actual image size.
                }
                break;
            }
        }

        // This may be null if the profile has no building for this currency yet; update retries
        // the lookup.
        mRateCurrency = __getBuilding();
    }

    /*! \brief Get building. */

    private RateCurrency __getBuilding()
    {
        // Picks the profile's hard or soft currency building and returns its RateCurrency. Returns
        // null when that building is missing or the currency is neither type.
        switch (mCurrency)
        {
            case Currency.eType.E_HARD:
            {
                return PlayerProfile.Instance.HCBuilding != null ? PlayerProfile.Instance.HCBuilding.GetComponent<RateCurrency>() : null;
            }

            case Currency.eType.E_SOFT:
            {
                return PlayerProfile.Instance.SCBuilding != null ? PlayerProfile.Instance.SCBuilding.GetComponent<RateCurrency>() : null;
            }
        }

        return null;
    }

    //! \brief Updates popup.

    public override void update()
    {
        // Retrying here lets the popup pick up a building that was not yet set in the profile at
        // configure time.
        if (mRateCurrency == null)
        {
            mRateCurrency = __getBuilding();
        }

        if (mRateCurrency != null)
        {
            if (mGOAmount != null)
            {
                // Shows the current amount over the maximum, e.g. "120 / 500".
                mGOAmount.GetComponent<Text>().text = mRateCurrency.GetComponent<RateCurrency>().CurrentAmount + " / " + mRateCurrency.GetComponent<RateCurrency>().Max;
            }
            if (mGOTimeLeft != null)
            {
                // The cast to long drops any fraction before TimeUtils.GetHMS formats the
                // remaining seconds.
                mGOTimeLeft.GetComponent<Text>().text = TimeUtils.GetHMS((long)mRateCurrency.GetComponent<RateCurrency>().SecondsLeft);
            }
        }
    }

    //! \brief Translates popup.

    public override void translate()
    {
        if (mGOTitle != null)
        {
            mGOTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(Currency.fullName(mCurrency, true), string.Empty, string.Empty, string.Empty);
        }

        // The per-hour line needs the building's RateCurrency, so if translate runs before it is
        // found, the line keeps its earlier text.
        if(mRateCurrency != null && mGOCurrencyPerHour != null)
        {
            // The hourly figure is ResourcesPerSecond times 3600, e.g. 0.25 per second gives
            // "900". The localised currency name is passed as the second argument.
            mGOCurrencyPerHour.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_CURRENCY_PER_HOUR", (mRateCurrency.GetComponent<RateCurrency>().ResourcesPerSecond * 3600.0f).ToString(), TranslationsManager.Instance.get(Currency.fullName(mCurrency, true), string.Empty, string.Empty, string.Empty), string.Empty);
        }
    }
}
