/*
 * A general confirmation popup for spending currency, driven by callbacks from the caller.
 * configure stores the body translation ID, wires Continue and Cancel, and caches the Body and
 * Amount objects. setCallbacks supplies the actions, and setHC supplies the amount and refreshes
 * the text. setHC shows the amount only after configure has cached Amount. Either button runs its
 * callback if one was set, then closes.
 */
using UnityEngine;
using System;
using SimpleJSON;
using UnityEngine.UI;

public class PopupDialogConfirmSpendCurrency : IPopup {

	Action mYesCallback = null;
	Action mNoCallback = null;

	GameObject mGOBody = null;
	GameObject mGOAmount = null;
	string mBodyTID;
	int mHC = 0;
	//-------------------------------------------------------
	public override string NavBar								{ get { return string.Empty; } }
	public override INavBar.eItem[] NavBarComponents			{ get { return null; } }
	public override Action BackCallback 						{ get { return __no; } }
	public override bool IsFullyLoaded 							{ get { return true; } }
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }
	//-------------------------------------------------------
	private void __yes()
	{
		// With no callback set, Continue just closes the popup.
		if(mYesCallback != null)
		{
			mYesCallback();
		}
		close();
	}

	private void __no()
	{
		if(mNoCallback != null)
		{
			mNoCallback();
		}
		close();
	}

	public override void configure(string _params = "")
	{
		// Stored even when empty or null; translate then leaves the body text as it is.
		mBodyTID = _params;
		Transform[] children = this.gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform child in children)
		{
			if(child.name == "ButtonContinue")
			{
				// Removing first keeps a single __yes listener across repeated configure calls.
				child.GetComponent<Button>().onClick.RemoveListener(__yes);
				child.GetComponent<Button>().onClick.AddListener(__yes);
			}
			else if(child.name == "ButtonCancel")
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
			}
		}
	}
	//-------------------------------------------------------
	public override void update(){ }
	/// <summary>
	/// Empty, so a forced close runs neither callback.
	/// </summary>
	public override void forceClose(){ }
	//-------------------------------------------------------
	public void setCallbacks(Action _yes, Action _no)
	{
		mYesCallback = _yes;
		mNoCallback = _no;
	}

	//-------------------------------------------------------
	public void setHC(int _hc)
	{
		mHC = _hc;
		// translate runs at once so the Amount text matches the new value. If called before
		// configure, the value is kept and appears on the next translate.
		translate();
	}
	//-------------------------------------------------------
	public override void translate()
	{
		if(mGOBody != null && mBodyTID != "" && mBodyTID != null)
		{
			mGOBody.GetComponent<Text>().text = TranslationsManager.Instance.get(mBodyTID);
		}

		if(mGOAmount != null)
		{
			mGOAmount.GetComponent<Text>().text = mHC.ToString();
		}
	}
}
