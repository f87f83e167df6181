/*
 * Tab for connected accounts. configure finds the rows by child name and shows or configures each
 * one for its platform: Game Center, Google Play Games, the Google Play login, and the user ID
 * row. translate then refreshes only the rows that configure stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupSettingsTabConnect : MonoBehaviour
{
	private UIScrollList mScrollList;

    public bool IsFullyLoaded { get { return mScrollList != null ? mScrollList.Loaded : true; } }

	private bool mIsiOS;
	private bool mIsAndroid;

	private GameObject mGOGPSignin;
	private GameObject mGOGCButton;
	private GameObject mGOGPButton;
	private GameObject mGOUserID;
	
	/// <summary>
	/// Unlike the options tab's version, this one turns the object fully on or off with SetActive
	/// rather than hiding it.
	/// </summary>
	private void __enableButton(GameObject _button, bool _enabled)
	{
		if(_button != null) {
			_button.gameObject.SetActive(_enabled);
		}
	}

	public void configure()
	{
	
		// mIsAndroid is set here, while mIsiOS keeps its default value of false.
		mIsAndroid = true;
				
		Transform[] all = this.gameObject.GetComponentsInChildren<Transform>();
		for (int i = 0; i < all.Length; i++)
		{
			if (all[i].name == "ButtonGameCenter")
			{
				// With mIsiOS false, the Game Center button is deactivated and never configured.
				__enableButton(all[i].gameObject, mIsiOS);
				if (mIsiOS)
				{
					mGOGCButton = all[i].gameObject;
					mGOGCButton.GetComponent<PopupSettingsItemSocial>().configure(true);
				}
			}
			else if (all[i].name == "ButtonGooglePlayGames")
			{
				__enableButton(all[i].gameObject, mIsAndroid);
				if (mIsAndroid)
				{
					mGOGPButton = all[i].gameObject;
					// false means the Google Play button can be clicked only while the player is
					// signed in.
					mGOGPButton.GetComponent<PopupSettingsItemSocial>().configure(false);	
				}
			}
			else if (all[i].name == "ButtonGooglePlayGamesLogin")
			{
				__enableButton(all[i].gameObject, mIsAndroid);
				// The login row is stored and configured whatever the platform flag says; only
				// whether it is active follows mIsAndroid.
				mGOGPSignin = all[i].gameObject;
				mGOGPSignin.GetComponent<PopupSettingsItemConnected>().configure();
			}
			else if (all[i].name == "PopupSettingsItemUserID")
			{
				mGOUserID= all[i].gameObject;
				mGOUserID.GetComponent<PopupSettingsItemUserID>().configure();
			}
		}
	}

	public void translate()
	{
		if (mGOGCButton != null) 
		{
			mGOGCButton.GetComponent<PopupSettingsItemSocial>().translate();
		}
		if (mGOGPSignin != null) 
		{
			mGOGPSignin.GetComponent<PopupSettingsItemConnected>().translate();
		}
		if (mGOUserID != null) 
		{
			mGOUserID.GetComponent<PopupSettingsItemUserID>().translate();
		}
	}

	public void resetSetttingsCallback()
	{
		mScrollList.clean();
		configure();
	}

}
