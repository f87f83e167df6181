/*
 * Login overlay with a status line. configure brings it to the front and finds the Status text,
 * the Background input blocker and the BG popup by name. Locked shows or hides the popup, makes
 * the background block input, and starts or stops the popup animation. setText shows the given
 * status, but when the loaded CaletySettings build environment index is 5 it swaps in a
 * translation key and keeps the text hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenLogin : IScreen 
{
	// MEMBERS --------------------------------------------
	private GameObject mGOStatusText = null;

	//
	private GameObject mGOBackground;
	/// <summary>
	/// Reset on unlock so the same status can be shown again after relocking.
	/// </summary>
	private string mLastStatusText = string.Empty;

	private GameObject mGOPopup = null;
	private bool mClosing = false;

	/// <summary>
	/// Translation key for the status text; empty means the raw status string is shown.
	/// </summary>
	private string mTextToTranslate = string.Empty;

	// PROPERTIES -----------------------------------------
	public override string NavBar 		{ get { return string.Empty; } }
	public override INavBar.eItem[] RightNavBarComponents { get { return null; } }
	public override INavBar.eItem[] LeftNavBarComponents { get { return null; } }
	public override System.Action BackCallback 	{ get { return null; } }
	public override bool IsFullyLoaded		{ get { return true; } }
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }
	
	// 
	public bool Locked
	{
		set
		{
			// Popup alpha is read before it changes, so Animate runs only when the popup was
			// hidden (alpha 0) or missing; locking twice in a row does not replay it.
			float lLastAlpha = 0.0f;
			if (mGOPopup != null && mGOPopup.GetComponent<CanvasGroup>() != null) lLastAlpha = mGOPopup.GetComponent<CanvasGroup>().alpha;

			if( mGOBackground != null )
			{
				// Popup visibility and background interactivity and raycast blocking all follow
				// value.
				mGOPopup.GetComponent<CanvasGroup>().alpha = value ? 1 : 0;
				mGOBackground.GetComponent<CanvasGroup>().interactable = value;
				mGOBackground.GetComponent<CanvasGroup>().blocksRaycasts = value;

				if( !value )
				{
					mLastStatusText = string.Empty;

					if( mGOStatusText != null )
					{
						mGOStatusText.GetComponent<Text>().text = string.Empty;
					}
				}
			}

			if (value && lLastAlpha == 0.0f)
			{
				Animate();
			}
			else if (!value)
			{
				StopAnimation();
			}
		}
	}

	// Use this for initialization
	override public void configure (string _params = "")
	{
		// Last sibling draws above the other children of the same parent.
		this.transform.SetAsLastSibling();

		Transform[] lTransforms = this.gameObject.GetComponentsInChildren<Transform>();
		foreach( Transform lTransform in lTransforms )
		{
			if( lTransform.name == "Status" )
			{
				mGOStatusText = lTransform.gameObject;
				// The status stays hidden until setText receives non-empty text.
				mGOStatusText.GetComponent<CanvasGroup>().alpha = 0;
			}
			else if( lTransform.name == "Background" )
			{
				mGOBackground = lTransform.gameObject;
			}
			else if(lTransform.name == "BG")
			{
				mGOPopup = lTransform.gameObject;
			}
		}
	}

	//
	public void setText( string _statusText )
	{
		// Setting the same text again is ignored.
		if( mGOStatusText != null
		 && _statusText != mLastStatusText )
		{
			mLastStatusText = _statusText;
			
			mTextToTranslate = string.Empty;

			// The settings asset is loaded from Resources on every text change.
			CaletySettings lSettings = (CaletySettings)UnityEngine.Resources.Load("CaletySettings");
			if (lSettings != null && lSettings.m_iBuildEnvironmentSelected == 5)
			{
				mTextToTranslate = "TID_SCREEN_LOGING_LOADING";
				// Writes the translated key in place of the incoming text.
				translate();
			}

			if( mTextToTranslate == string.Empty)
			{
				mGOStatusText.GetComponent<Text>().text = _statusText;
			}

			// Empty text hides the status, and environment 5 hides it too; otherwise it is shown,
			// including when no settings asset loads.
			if( _statusText == string.Empty )
			{
				mGOStatusText.GetComponent<CanvasGroup>().alpha = 0;
			}
			else if (lSettings != null)
			{
				if(lSettings.m_iBuildEnvironmentSelected == 5)
				{
					mGOStatusText.GetComponent<CanvasGroup>().alpha = 0;
				}
				else
				{
					mGOStatusText.GetComponent<CanvasGroup>().alpha = 1;
				}
			}
			else
			{
				mGOStatusText.GetComponent<CanvasGroup>().alpha = 1;
			}
		}
	}
	
	// Update is called once per frame
	override public void update() 
	{

	}

	// ----------------------------------------------------
	override public void translate()
	{
		// Does nothing until setText has stored a key.
		if(mTextToTranslate!=string.Empty)
			mGOStatusText.GetComponent<Text>().text = TranslationsManager.Instance.get(mTextToTranslate);
	}

	//
	public void Animate()
	{
		// Does not restart an animation that is already playing.
		if (mGOPopup != null && mGOPopup.GetComponent<Animation>() != null && !mGOPopup.GetComponent<Animation>().isPlaying)
		{
			mGOPopup.GetComponent<Animation>().Play();
		}
	}
	
	//
	public void StopAnimation()
	{
		// Stops only a running animation.
		if (mGOPopup != null && mGOPopup.GetComponent<Animation>() != null && mGOPopup.GetComponent<Animation>().isPlaying)
		{
			mGOPopup.GetComponent<Animation>().Stop();
		}
	}
}
