using UnityEngine;

/// <summary>
/// Notes the network state when the game goes to the background and compares it when it comes
/// back: if the connection changed meanwhile (lost, or switched between mobile data and Wi-Fi),
/// requests in flight are gone, so the lost-connection popup is shown.
/// </summary>
public class BackgroundForegroundManager
{
	private static BackgroundForegroundManager sInstance;

	private bool mInBackground = false;
	private NetworkReachability mReachabilityAtBackground;

	private BackgroundForegroundManager() {}

	public static BackgroundForegroundManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new BackgroundForegroundManager();
			}
			return sInstance;
		}
	}

	public void toBackground()
	{
		mInBackground = true;
		mReachabilityAtBackground = Application.internetReachability;
	}

	/// <summary>
	/// Returns true when the network switched while in the background, the lost-connection popup
	/// having been opened. Without a previous toBackground it returns false.
	/// </summary>
	public bool toForeground()
	{
		if (!mInBackground)
		{
			return false;
		}
		mInBackground = false;
		if (Application.internetReachability != mReachabilityAtBackground && GameSessionManager.SharedInstance.GetListener() != null)
		{
			GameSessionManager.SharedInstance.GetListener().onShowLostConnection();
			return true;
		}
		return false;
	}
}
