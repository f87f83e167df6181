/*
 * Shows a yes/no confirmation whose body text is a translation key passed as the configure
 * parameter. Each answer runs an optional caller-supplied action, set through setCallbacks, and
 * then closes the popup; the back action counts as No.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupDialogConfirm : IPopup
{
	/// <summary>
	/// Optional actions supplied by setCallbacks; either may be null, and they are read at click
	/// time, so setCallbacks can run before or after configure.
	/// </summary>
	private Action mYesCallback = null;
	private Action mNoCallback = null;
	
	private GameObject mGOBody = null;
	
	private string mBodyTID = string.Empty;
	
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
		// Back behaves exactly like pressing No.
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
			// The caller's action runs before close, while the popup is still open.
			mYesCallback();
		}
		
		close();
	}
	
	//------------------------------------------------------------------------//
	private void __no()
	{
		if(mNoCallback != null)
		{
			mNoCallback();
		}
		
		close();
	}
	
	//------------------------------------------------------------------------//
	// MANDATORY METHODS														//
	//------------------------------------------------------------------------//
	public override void configure( string _params="" )
	{
		// The whole parameter is the body's translation key; the text is only applied in
		// translate.
		mBodyTID = _params;
		
		Transform[] aTransform = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform child in aTransform)
		{
			if(child.name == "ButtonYes")
			{
				// Removing before adding keeps a single listener on the button when configure runs
				// more than once on the same instance.
				child.GetComponent<Button>().onClick.RemoveListener(__yes);
				child.GetComponent<Button>().onClick.AddListener(__yes);
			}
			else if(child.name == "ButtonNo")
			{
				child.GetComponent<Button>().onClick.RemoveListener(__no);
				child.GetComponent<Button>().onClick.AddListener(__no);
			}
			else if(child.name == "Body")
			{
				// Kept so translate can set the body text later.
				mGOBody = child.gameObject;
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
