using UnityEngine;

public class MissionsTimer : MonoBehaviour
{
	/// <summary>
	/// Until setUp runs, -1 lies in the past for any positive NowDouble, so the first Update
	/// schedules a reload.
	/// </summary>
	private double mTimeStamp = -1;

	//---------------------------------------------------

	private void __reloadMissions()
	{
		MissionsManager.Instance.resetMissions();

		// Only screens that already exist are refreshed.
		if(ScreenManager.Instance.exists("Missions"))
		{
			GameObject ob=ScreenManager.Instance.enqueue("Missions");
			if(ob!=null)
			{
				ScreenMissions sm=ob.GetComponent<ScreenMissions>();
				if(sm!=null)
					sm.reload();
			}
		}

		if(PopupManager.Instance.exists("MissionDetail"))
		{
			GameObject ob=PopupManager.Instance.enqueue("MissionDetail", "MissionDetail");
			if(ob!=null)
			{
				PopupMissionDetail pm=ob.GetComponent<PopupMissionDetail>();
				if(pm!=null)
					pm.reload();
			}
		}
	}

	//----------------------------------------------------------

	public void setUp( double _timeStamp)
	{	
		// _timeStamp is an offset from now, not an absolute time.
		mTimeStamp = TimeUtils.NowDouble() + _timeStamp;
	}

	//-----------------------------------
	void Update()
	{
		if (mTimeStamp < TimeUtils.NowDouble())
		{
			// The deadline is moved forward from now to the start of the next natural day. The reload
			// itself is handed to the game flow instead of running here.
			mTimeStamp = TimeUtils.NowDouble() + TimeUtils.getRemainingTimeForNextNaturalDay();
			ManagerGameFlow.getThis().addActionDailyReload(__reloadMissions);
		}
	}

	//-----------------------------------

	public string getReloadTime()
	{
			long sec = (long)(mTimeStamp - TimeUtils.NowDouble());
			return TimeUtils.GetHMS(sec);
	}
} // class MissionsTimer
