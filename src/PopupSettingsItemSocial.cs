/*
 * A settings row that shows whether the player is signed in to Game Center and opens the session's
 * Game Center settings when clicked. configure reads the sign-in state once, finds the button and
 * status text, and applies them. After that, Update polls every frame and re-applies the row
 * whenever the state changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupSettingsItemSocial : IScrollBoxItem 
{
	private GameObject mGOButton = null;
	private GameObject mGOStatus;
	/// <summary>
	/// When true, the button stays clickable even if the player is signed out.
	/// </summary>
	private bool mAlwaysConntected = false;
	private bool mIsConnected = true;
	public bool IsConnected { get { return mIsConnected;} }

	private void __clicked()
	{
		GameSessionManager.SharedInstance.ProcessGameCenterSettingsButton();
	}	

	private void __config()
	{
		// The button can be pressed while signed in, or at any time if mAlwaysConntected is set.
		mGOButton.GetComponent<Button>().interactable = IsConnected || mAlwaysConntected;
		translate();
	}

	public void configure(bool _alwaysConnected)
	{
		mAlwaysConntected = _alwaysConnected;
		mIsConnected = GameCenterManager.SharedInstance.CheckIfAuthenticated();
		Transform[] all = this.gameObject.GetComponentsInChildren<Transform>();
		for (int i = 0; i < all.Length; i++)
		{
			if (all[i].name == "ButtonOpen")
			{
				mGOButton = all[i].gameObject;
				// Removing the listener before adding it keeps repeated configure calls from
				// stacking click handlers.
				mGOButton.GetComponent<Button>().onClick.RemoveListener(__clicked);
				mGOButton.GetComponent<Button>().onClick.AddListener(__clicked);
				mGOButton = all[i].gameObject;	
			}
			else if(all[i].name == "Status")
			{
				mGOStatus = all[i].gameObject;
			}
		}
		__config();
	}
	
	public override void clone(GameObject _go)
	{
	}

	public override void translate()
	{
		if(mGOStatus != null)
		{
			if (!IsConnected)
			{
				mGOStatus.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_DISCONNECTED");
			}
			else
			{
				mGOStatus.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_CONNECTED");
			}
		}
	}
	
	/// <summary>
	/// The row is only rebuilt when the sign-in state flips, not on every frame.
	/// </summary>
	void Update () 
	{
		bool t = GameCenterManager.SharedInstance.CheckIfAuthenticated();
		if ( t != IsConnected)
		{
			mIsConnected = GameCenterManager.SharedInstance.CheckIfAuthenticated();
			__config();
		}
	}
}
