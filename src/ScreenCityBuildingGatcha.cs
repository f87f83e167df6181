/*
 * Gatcha city building: clicks go to the configure callback as in the other buildings. At start it
 * registers __createIcon for the E_HAVE_GATCHA notification, which adds or removes an exclamation
 * icon on the CityBuilding screen. When the screen can't take the change yet, a pending flag is
 * set and __update retries every frame until it succeeds. Setting either flag clears the other, so
 * only the latest request is retried.
 */
using UnityEngine;
using System;

public class ScreenCityBuildingGatcha : IScreenCityBuilding 
{
	VisualFXManager mFXs;
	bool mPendingLaunch;
	bool mPendingUnLaunch;
	ScreenCityBuilding mScreen;
	
	#region public methods	
	public override CityBuildingManager.eBuildingType Type
	{
		get 
		{
			return CityBuildingManager.eBuildingType.gatcha;
		}
	}

	protected override void __execute()
	{
		if (mCallbackOnClick != null)
		{
			mCallbackOnClick(gameObject);
		}
	}
	
	/// <summary>
	/// true adds the exclamation icon and false removes it. mScreen is cached here, and the retries
	/// in __update depend on it.
	/// </summary>
	private void __createIcon(bool _launch)
	{
		if (ScreenManager.Instance.exists("CityBuilding"))
		{
			GameObject lScreen = ScreenManager.Instance.enqueue("CityBuilding");
            if (lScreen != null)
            {
                mScreen = lScreen.GetComponent<ScreenCityBuilding>();
                if (mScreen != null)
                {
                    if (_launch)
                    {
                        if (!mScreen.add2DExclamation(this))
                        {
                            mPendingLaunch = true;
                            mPendingUnLaunch = false;
                        }
                    }
                    else
                    {
                        if (!mScreen.remove2D(this))
                        {
                            mPendingUnLaunch = true;
                            mPendingLaunch = false;
                        }
                    }
                }
            }
		}
	}
	
	protected override void __start()
	{
		mFXs = new VisualFXManager();		
		GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_HAVE_GATCHA, __createIcon, gameObject);
	}

	/// <summary>
	/// Runs the effects every frame, then retries any pending icon change; nothing is retried until
	/// __createIcon has found the screen.
	/// </summary>
	protected override void __update()
	{
		if (mFXs != null)
		{
			mFXs.update();
		}
		if (mScreen != null)
		{
			if (mPendingLaunch)
			{
				if (mScreen.add2DExclamation(this))
				{
					mPendingLaunch = false;
				}
			}
			if (mPendingUnLaunch)
			{
				if (mScreen.remove2D(this))
				{
					mPendingUnLaunch = false;
				}
			}
		}
	}
	#endregion
}
