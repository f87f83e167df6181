/*
 * Mission that needs a number of completed rune sets, either of one named rune type or, with "*",
 * of any single type. The target comes from the constructor, and the type's display name is
 * resolved once for Text. checkGranted reads per-type counts under the "completeRuneSet" key of
 * the progress node and grants on the first type that reaches the target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class MissionCompleteRuneSet : IMission
{
	//-----------------------------------------------
	// Private / Protected
	//-----------------------------------------------
	private MissionCompleteRuneSet() { }

	/// <summary>
	/// Either a rune type sku or "*" meaning any type.
	/// </summary>
	private string mRuneType;
	private string mRuneTypeName;

	//-----------------------------------------------
	// Public
	//-----------------------------------------------
	public MissionCompleteRuneSet(bool _isTutorial, eShortcut _shortcut, eMissionType _missionType, string _sku, string _group, int _order, string _runeType, int _amount, string _rewards)
	{
		mRuneType = _runeType;
		mRewards = _rewards;
		mSku = _sku;
		mGroup = _group;
		mOrder = _order;
		mMissionType = _missionType;
        mShortcut = _shortcut;
		mIsTutorial = _isTutorial;
		mTotal = _amount;
		List<string> runeTypesSkus = RuneManager.Instance.TypeSkus;
		// The name is looked up only for a specific, known type. For "*" or an unknown sku it
		// stays null, and "*" uses a text key that needs no name.
		if (runeTypesSkus != null && mRuneType != "*" && runeTypesSkus.Contains(mRuneType))
		{
			RuneManager.TRuneType runeType = RuneManager.Instance.getType(mRuneType);
			if (runeType != null)
			{
				mRuneTypeName = runeType.Name;
			}
		}
	}
	
	public override eType Type { get { return eType.E_MISSION_COMPLETE_RUNE_SET; } }
	public override string Text
	{
		get
		{
			if (mRuneType == "*")
			{
				return TranslationsManager.Instance.get ("TID_MISSION_COMPLETE_ANY_SET_OF_RUNES", string.Empty, string.Empty, string.Empty);
			}
			return TranslationsManager.Instance.get ("TID_MISSION_COMPLETE_SET_X_OF_RUNES", TranslationsManager.Instance.get (mRuneTypeName, string.Empty, string.Empty, string.Empty), string.Empty, string.Empty);
		}
	}
	
	//called whenever the progress of the mission is required (either on game start, or every time progress change
	public override void checkGranted(JSONNode _progress, bool _track)
	{
		List<string> runeTypeSkus = RuneManager.Instance.TypeSkus;
		// When the manager has no type list, nothing changes: progress and status keep their
		// previous values.
		if (runeTypeSkus != null)
		{
			if (mRuneType == "*")
			{
				// mCurrent is overwritten for each type in list order, and the loop stops at the
				// first type that reaches the target. For example, with a target of 2, fire at 1
				// and water at 3, it stops on water with mCurrent 3. If no type reaches it,
				// mCurrent keeps the last type's count.
				foreach (string runeTypeSku in runeTypeSkus)
				{
					mCurrent = MissionsManager.getAmount(_progress, "completeRuneSet", runeTypeSku);
					if (mCurrent >= mTotal)
					{
						mCompleted = eStatus.E_CAN_BE_GRANTED;
						
						if (_track)
						{
							MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
							this.track();
						}
						return;
					}
				}
			}
			else
			{
				// A specific type missing from the manager's list leaves mCurrent and the status
				// untouched.
				if (runeTypeSkus.Contains(mRuneType))
				{
					mCurrent = MissionsManager.getAmount(_progress, "completeRuneSet", mRuneType);
					if (mCurrent >= mTotal)
					{
						mCompleted = eStatus.E_CAN_BE_GRANTED;
						
						if (_track)
						{
							MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
							this.track();
						}
						return;
					}
				}
			}
		}
	}
}
