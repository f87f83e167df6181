/*
 * Mission that needs a number of creature evolutions, optionally limited to one element. The
 * constructor converts the element string to an enum. checkGranted counts entries under the
 * "evolveCreature" key of the progress node with that element and any class, and marks the mission
 * grantable once the count reaches the target.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class MissionEvolveCreature : IMission
{
	//-----------------------------------------------
	// Private / Protected
	//-----------------------------------------------
	private MissionEvolveCreature() { }

	private eElement mElement;

	//-----------------------------------------------
	// Public
	//-----------------------------------------------
	public MissionEvolveCreature(bool _isTutorial, eShortcut _shortcut, eMissionType _missionType, string _sku, string _group, int _order, int _amount, string _rewards, string _element)
	{
		mTotal = _amount;
		mRewards = _rewards;
		mSku = _sku;
		mGroup = _group;
		mOrder = _order;
		// An unknown string, "*" or null becomes E_ANY, so the count is not limited to one
		// element.
		mElement = CategoryElementStrToEnum(_element);
		mMissionType = _missionType;
        mShortcut = _shortcut;
		mIsTutorial = _isTutorial;
	}
	
	public override eType Type { get { return eType.E_MISSION_EVOLVE_CREATURE; } }
	/// <summary>
	/// With a target of 1 the singular text key is used, and any other target picks the plural one.
	/// </summary>
	public override string Text { get { return TranslationsManager.Instance.get (mTotal == 1 ? "TID_MISSION_EVOLVE_X_CREATURE" : "TID_MISSION_EVOLVE_X_CREATURES", mTotal.ToString(), string.Empty, string.Empty); } }
	
	//called whenever the progress of the mission is required (either on game start, or every time progress change
	public override void checkGranted(JSONNode _progress, bool _track)
	{
		mCurrent = MissionsManager.countElementClassNode(_progress, "evolveCreature", mElement, eClass.E_ANY);
		// Once the status is raised to E_CAN_BE_GRANTED, a lower count later does not lower it
		// again; only reset does that.
		if (mCurrent >= mTotal)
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
