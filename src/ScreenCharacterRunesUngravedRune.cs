/*
 * Popup for a single unengraved rune. configure stores four callbacks, wires them to child buttons
 * found by name, and hides the popup. setRuneSku shows it and forwards the sku to a
 * ScreenCharacterRunesRunePanel on the same object. The engrave, sell and power-up buttons pass
 * the current sku to their callbacks, while close hides the popup before notifying. Visibility
 * lives entirely in the CanvasGroup, which RuneSelected reads back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ScreenCharacterRunesUngravedRune : MonoBehaviour {

	RuneManager.TRune mRune;
	/// <summary>
	/// Starts empty, is replaced only by a successful setRuneSku, and is set to null by engraved.
	/// </summary>
	string mRuneSku = string.Empty;

	System.Action<string> mCallbackWhenEngrave;
	System.Action<string> mCallbackWhenSell;
	System.Action<string> mCallbackWhenPowerup;
	System.Action mCallbackWhenClose;

    /// <summary>
    /// Write-only; alpha, interactable and blocksRaycasts change together, so the hidden popup
    /// neither shows nor catches clicks.
    /// </summary>
    public bool Visible
    {	
		set 
		{ 
			CanvasGroup alpha = GetComponent<CanvasGroup>();
			alpha.alpha = (value ? 1.0f : 0.0f);
			alpha.interactable = value;
			alpha.blocksRaycasts = value;	
		}
    }

    public bool RuneSelected
    {
    	// True from a successful setRuneSku until the popup is hidden again.
    	get { return GetComponent<CanvasGroup>().alpha > 0.0f; }
    }

	//-----------------------------------------------
	void __hide()
	{
        // Hidden before the callback runs, so the callback already sees RuneSelected as false.
        Visible = false;		
		if(mCallbackWhenClose != null) 
		{
			mCallbackWhenClose();
		}
	}

 	//-----------------------------------------------
	void __engrave()
	{
		if(mCallbackWhenEngrave != null) 
		{
			mCallbackWhenEngrave(mRuneSku);
		}
	}

	//-----------------------------------------------
	public void engraved()
	{
		// Clears the sku without hiding the popup; after this, the buttons pass null and refresh
		// does nothing, because setRuneSku rejects null.
		mRuneSku = null;
	}

 	//-----------------------------------------------
	void __sell()
	{
		if(mCallbackWhenSell != null) 
		{
			mCallbackWhenSell(mRuneSku);
		}
	}

 	//-----------------------------------------------
	void _powerup()
	{
		if(mCallbackWhenPowerup != null) 
		{
			mCallbackWhenPowerup(mRuneSku);
		}
	}

	//-----------------------------------------------
	public void configure(System.Action<string> _callbackWhenEngrave, System.Action _callbackWhenClose, System.Action<string> _callbackWhenSell, System.Action<string> _callbackWhenPowerup)
	{
		mCallbackWhenEngrave = _callbackWhenEngrave;
		mCallbackWhenSell = _callbackWhenSell;
		mCallbackWhenPowerup = _callbackWhenPowerup;
		mCallbackWhenClose = _callbackWhenClose;

		Transform[] lChilds = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform lTransf in lChilds)
		{
			if(lTransf.name == "ButtonPowerupLeft")
			{
				// Each named child needs a Button component.
				lTransf.GetComponent<Button>().onClick.AddListener(_powerup);
			}
			else if(lTransf.name == "ButtonEngrave")
			{
				lTransf.GetComponent<Button>().onClick.AddListener(__engrave);
			}
			else if(lTransf.name == "ButtonSell")
			{
				lTransf.GetComponent<Button>().onClick.AddListener(__sell);
			}
			else if(lTransf.name == "ButtonClose")
			{
				lTransf.GetComponent<Button>().onClick.AddListener(__hide);
			}
		}	
		
		Visible = false;
	}

 	//-----------------------------------------------
	public void setRuneSku(string _runeSku)
	{
		if(_runeSku != string.Empty && _runeSku != null)
		{
			RuneManager.TRune lRune = RuneManager.Instance.getRune(_runeSku);
			if(lRune != null)
			{			
				mRuneSku = _runeSku;
				mRune = lRune;
				Visible = true;

				// Needs a ScreenCharacterRunesRunePanel on this object whose configure has already
				// run.
				GetComponent<ScreenCharacterRunesRunePanel>().setRuneSku(_runeSku);
			}
		}
	}

	//-----------------------------------------------
	public void refresh()
	{
		// Re-reads the rune for the stored sku so changed rune data is shown again.
		setRuneSku(mRuneSku);
	}
}
