/*
 * Meta-mission that counts how many of the manager's missions are completed or grantable and
 * becomes grantable when that count equals the number of missions counted at construction. It
 * ignores the JSON progress node and reads MissionsManager state both when built and on each
 * check.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class MissionCompleteAllDaily : IMission
{
	//-----------------------------------------------
	// Private / Protected
	//-----------------------------------------------
	private MissionCompleteAllDaily() { }

	//-----------------------------------------------
	// Public
	//-----------------------------------------------
	public MissionCompleteAllDaily(bool _isTutorial, eShortcut _shortcut, eMissionType _missionType, string _sku, string _group, int _order, string _rewards)
	{
		mRewards = _rewards;
		mSku = _sku;
		mGroup = _group;
		mOrder = _order;
		mMissionType = _missionType;
        mShortcut = _shortcut;
		mIsTutorial = _isTutorial;
		// The target is counted once, here, over all three statuses; missions the manager gains or
		// loses later do not change it.
		mTotal = MissionsManager.Instance.getMissions (eStatus.E_CAN_BE_GRANTED).Count + MissionsManager.Instance.getMissions (eStatus.E_COMPLETED).Count + MissionsManager.Instance.getMissions (eStatus.E_IN_PROGRESS).Count;
	}

	public override eType Type { get { return eType.E_MISSION_COMPLETE_ALL_DAILY; } }
	public override string Text { get { return TranslationsManager.Instance.get ("TID_MISSION_COMPLETE_ALL_MISSIONS", string.Empty, string.Empty, string.Empty); } }

	//called whenever the progress of the mission is required (either on game start, or every time progress change
	public override void checkGranted(JSONNode _progress, bool _track)
	{	
		// For example, 3 completed plus 1 grantable gives mCurrent 4; with a target of 5 the
		// status stays as it was.
		mCurrent = MissionsManager.Instance.getMissions (eStatus.E_COMPLETED).Count + MissionsManager.Instance.getMissions (eStatus.E_CAN_BE_GRANTED).Count;
		// Needs an exact match, not >=, so with a target of 5 a count of 6 leaves the status
		// unchanged.
		if (mCurrent == mTotal)
		{
			mCompleted = eStatus.E_CAN_BE_GRANTED;
			
			if (_track)
			{
				MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
				this.track();
			}
		}
	}
}
