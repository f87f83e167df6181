/*
 * Tells the player which currency they lack and by how much. configure receives a cost string,
 * finds the first currency type whose cost exceeds the balance, and stores the shortfall and type.
 * It then tracks the popup's display and fills the Amount and Icon elements. The same string is
 * passed to TranslationsManager in translate as the body ID. Only Continue is wired, to __no,
 * which tracks and runs the no-callback when one is set, then closes.
 */
using UnityEngine;
using System;
using SimpleJSON;
using UnityEngine.UI;

public class PopupDialogNotEnoughResources : IPopup {
	Action mYesCallback = null;
	Action mNoCallback = null;
	
	GameObject mGOBody = null;
	GameObject mGOAmount = null;
	GameObject mGOIcon = null;
	string mBodyTID;
	int mAmount = 0;
	Currency.eType mCurrencyType = Currency.eType.E_NONE;
	//-------------------------------------------------------
	public override string NavBar								{ get { return string.Empty; } }
	public override INavBar.eItem[] NavBarComponents			{ get { return null; } }
	public override Action BackCallback 						{ get { return __no; } }
	public override bool IsFullyLoaded 							{ get { return true; } }
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }

	//-------------------------------------------------------
	private void __no()
	{
		if(mNoCallback != null)
		{
			// Tracking happens only when a no-callback exists; without one the popup just closes.
			__track(TrackingStatesManager.eNECAction.No_button);
			mNoCallback();
		}
		close();
	}

	private void __track(TrackingStatesManager.eNECAction _action, string _screen = "")
	{
		// Only gems and energies
		if(mCurrencyType == Currency.eType.E_PVP_ENERGY || mCurrencyType == Currency.eType.E_HARD || mCurrencyType == Currency.eType.E_SOFT)
		{
			TrackingStatesManager.eCurrency trackingCurrencyType = TrackingStatesManager.eCurrency.HC;
			if(mCurrencyType == Currency.eType.E_PVP_ENERGY)
			{
				trackingCurrencyType = TrackingStatesManager.eCurrency.PvE_NRG;
			}
			else if(mCurrencyType == Currency.eType.E_SOFT)
			{
				trackingCurrencyType = TrackingStatesManager.eCurrency.SC;
			}

			if(_screen.Length == 0)
			{
				// With no screen given, the name comes from UIManager.getTopElementName for this
				// popup's object name.
				TrackingStatesManager.TrackNECAction(_action, trackingCurrencyType, mAmount, UIManager.Instance.getTopElementName(this.gameObject.name));
			}
			else
			{
				TrackingStatesManager.TrackNECAction(_action, trackingCurrencyType, mAmount, _screen);
			}
		}
	}

	public override void configure(string _params = "")
	{
		mBodyTID = _params;
		if(_params.Length > 0)
		{
			// Check which energy is lacking
			for(int i = 0; i < 11; ++i)
			{
				if(ShopManager.getAmountFromStr(_params, (Currency.eType)i) > PlayerProfile.Instance.getCurrency((Currency.eType)i))
				{
					// The difference is cast to int, so any fraction is dropped.
					mAmount = (int)(ShopManager.getAmountFromStr(_params, (Currency.eType)i) - PlayerProfile.Instance.getCurrency((Currency.eType)i));
					mCurrencyType = (Currency.eType)i;
					break;
				}
			}

			__track(TrackingStatesManager.eNECAction.Pop_Up);

			Transform[] children = this.gameObject.GetComponentsInChildren<Transform>();
			foreach(Transform child in children)
			{
				if(child.name == "ButtonContinue")
				{
					child.GetComponent<Button>().onClick.RemoveListener(__no);
					child.GetComponent<Button>().onClick.AddListener(__no);
				}
				else if(child.name == "Body")
				{
					mGOBody = child.gameObject;
				}
				else if(child.name == "Amount")
				{
					mGOAmount = child.gameObject;	
					mGOAmount.GetComponent<Text>().text = mAmount.ToString();
				}
				else if(child.name == "Icon")
				{
					mGOIcon = child.gameObject;
					// Loads the texture for the lacking currency. With E_NONE, the texture comes
					// from Currency.getTexture(E_NONE).
					UIUtils.loadRawImageKeepingHeightAR(mGOIcon, Currency.getTexture(mCurrencyType));
				}
			}
		}
	}
	//-------------------------------------------------------
	public override void update(){ }
	/// <summary>
	/// Empty, so a forced close skips both tracking and the no-callback.
	/// </summary>
	public override void forceClose(){ }
	//-------------------------------------------------------
	public void setCallbacks(Action _yes, Action _no)
	{
		mYesCallback = _yes;
		mNoCallback = _no;
	}
	//-------------------------------------------------------
	public override void translate()
	{
		// Body text changes only after configure has cached Body and a non-empty string was given.
		if(mGOBody != null && mBodyTID != "" && mBodyTID != null)
		{
			mGOBody.GetComponent<Text>().text = TranslationsManager.Instance.get(mBodyTID);
		}
	}
}
