/*
 * Offers to go to the shop when the player lacks enough currency. configure parses the parameter
 * to find the first currency the player is short of and how much is missing, shows that amount and
 * icon, and records a tracking event for the popup. The Continue and Cancel buttons run optional
 * actions from setCallbacks, log further tracking events, and close the popup. The same parameter
 * is also used as the body's translation key.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupDialogConfirmGoToShop : IPopup
{
	/// <summary>
	/// Optional actions supplied by setCallbacks; tracking for Yes or No only happens when the
	/// matching action is set.
	/// </summary>
	private Action mYesCallback = null;
	private Action mNoCallback = null;
	
	private GameObject mGOBody = null;
	private GameObject mGOAmount = null;
    private GameObject mGOIcon = null;
	
	private string mBodyTID = string.Empty;

    /// <summary>
    /// Shortfall in the currency chosen by configure; it stays 0, with the type E_NONE, when the
    /// player can afford every currency in the parameter.
    /// </summary>
    private int mAmount = 0;
    private Currency.eType mCurrencyType = Currency.eType.E_NONE;
	
	//------------------------------------------------------------------------//
	public override string NavBar
	{
		get { return string.Empty; }
	}
	
	//------------------------------------------------------------------------//
	public override INavBar.eItem[] NavBarComponents
	{
		get { return null; }
	}
	
	//------------------------------------------------------------------------//
	public override System.Action BackCallback
	{
		get { return __no; }
	}
	
	//------------------------------------------------------------------------//
	public override bool IsFullyLoaded
	{
		get { return true; }
	}

	//------------------------------------------------------------------------//
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}
	
	//------------------------------------------------------------------------//
	// CALLBACKS  															  //
	//------------------------------------------------------------------------//
	private void __yes()
	{
		if(mYesCallback != null)
		{
			mYesCallback();

            // Logged after the action runs, and always with "ScreenShop" as the screen name.
            __track(TrackingStatesManager.eNECAction.Yes_button, "ScreenShop");
        }

		close();
	}
	
	//------------------------------------------------------------------------//
	private void __no()
	{
		if(mNoCallback != null)
		{
			// Unlike Yes, the event is logged before the caller's action runs, with an empty
			// screen so __track works out the current screen.
			__track(TrackingStatesManager.eNECAction.No_button, string.Empty);
			mNoCallback();
		}
		
		close();
	}

    //------------------------------------------------------------------------//
    private void __track(TrackingStatesManager.eNECAction _action, string _screen = "")
    {
        // Only PvP energy, hard currency and soft currency are tracked; any other type logs
        // nothing.
        if (mCurrencyType == Currency.eType.E_PVP_ENERGY || mCurrencyType == Currency.eType.E_HARD || mCurrencyType == Currency.eType.E_SOFT)
        {
            // Hard currency keeps the default tag; PvP energy maps to the PvE_NRG tag and soft
            // currency to SC.
            TrackingStatesManager.eCurrency curr = TrackingStatesManager.eCurrency.HC;

            if (mCurrencyType == Currency.eType.E_PVP_ENERGY)
            {
                curr = TrackingStatesManager.eCurrency.PvE_NRG;
            }
            else if (mCurrencyType == Currency.eType.E_SOFT)
            {
                curr = TrackingStatesManager.eCurrency.SC;
            }

            // An empty screen name means the name comes from UIManager's top element for this
            // popup's game object.
            if (_screen.Length == 0)
                TrackingStatesManager.TrackNECAction(_action, curr, mAmount, UIManager.Instance.getTopElementName((this as UnityEngine.Component).gameObject.name));
            else
                TrackingStatesManager.TrackNECAction(_action, curr, mAmount, _screen);

        }
    }

    //------------------------------------------------------------------------//
    // MANDATORY METHODS														//
    //------------------------------------------------------------------------//
    public override void configure( string _params="" )
	{
		mBodyTID = _params;

        if (_params.Length > 0)
        {
            // Tries currency types 0 through 10 in order and stops at the first one whose required
            // amount is more than the player holds.
            for (int i = 0; i < 11; ++i)
            {
                if (ShopManager.getAmountFromStr(_params, (Currency.eType)i) > PlayerProfile.Instance.getCurrency((Currency.eType)i))
                {
                    // The shown amount is what is missing. For example, a required 50 against 20
                    // held gives 30, truncated to int.
                    mAmount = (int)(ShopManager.getAmountFromStr(_params, (Currency.eType)i) - PlayerProfile.Instance.getCurrency((Currency.eType) i));
                    mCurrencyType = (Currency.eType)i;
                    break;
                }
            }

            // The Pop_Up event uses whatever type and amount were just found, so nothing is logged
            // when no shortfall was found.
            __track(TrackingStatesManager.eNECAction.Pop_Up, string.Empty);

            // With an empty parameter none of this runs, and the buttons are never wired.
            Transform[] aTransform = gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform child in aTransform)
            {
                if (child.name == "ButtonContinue")
                {
                    child.GetComponent<Button>().onClick.RemoveListener(__yes);
                    child.GetComponent<Button>().onClick.AddListener(__yes);
                }
                else if (child.name == "ButtonCancel")
                {
                    child.GetComponent<Button>().onClick.RemoveListener(__no);
                    child.GetComponent<Button>().onClick.AddListener(__no);
                }
                else if (child.name == "Body")
                {
                    mGOBody = child.gameObject;
                }
                else if (child.name == "Amount")
                {
                    mGOAmount = child.gameObject;
                    // Shows the missing amount, not the full price.
                    mGOAmount.GetComponent<Text>().text = mAmount.ToString();
                }
                else if (child.name == "Icon")
                {
                    mGOIcon = child.gameObject;
                    // The icon comes from the chosen currency type; with no shortfall that type is
                    // E_NONE.
                    UIUtils.loadRawImageKeepingHeightAR(mGOIcon, Currency.getTexture(mCurrencyType));
                }
            }
        }
    }
	
	//------------------------------------------------------------------------//
	public override void update(){}
	//------------------------------------------------------------------------//
	public override void forceClose(){}
	
	//------------------------------------------------------------------------//
	public void setCallbacks( Action _yes, Action _no )
	{	
		mYesCallback = _yes;
		mNoCallback = _no;
	}
	
	//------------------------------------------------------------------------//
	public override void translate()
	{
		// Does nothing until configure has found the Body child and stored a non-empty key.
		if( mGOBody != null && mBodyTID != string.Empty && mBodyTID != null )
        {
			mGOBody.GetComponent<Text>().text = TranslationsManager.Instance.get( mBodyTID );
        }
	}
}
