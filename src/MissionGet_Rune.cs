/*
 * Mission to obtain runes, either any rune ("*") or runes for one sku. Text looks up the rune and
 * its type through RuneManager for the localized wording. checkGranted compares an obtained count
 * with mTotal, caps mCurrent at mTotal, and marks the mission grantable.
 */
using SimpleJSON;
using System.Collections.Generic;

public class MissionGet_Rune : MissionGet
{
	private MissionGet_Rune() {}

	public MissionGet_Rune(bool _isTutorial, IMission.eShortcut _shortcut, IMission.eMissionType _missionType, string _sku, string _group, int _order, string _itemSku, string _rewards, int _amount)
	{
		mItem = eGet.E_RUNE;
		mItemSku = _itemSku;
		mRewards = _rewards;
		mSku = _sku;
		mGroup = _group;
		mOrder = _order;
		mTotal = _amount;
		mMissionType = _missionType;
		mShortcut = _shortcut;
		mIsTutorial = _isTutorial;
	}

	public override eType Type
	{
		get
		{
			return eType.E_MISSION_GET_RUNE;
		}
	}

	public override string Text
	{
		get
		{
			// With "*" the wording names no rune type and uses the singular key when mTotal is 1.
			if (mItemSku == "*")
			{
				if (mTotal == 1)
				{
					return TranslationsManager.Instance.get("TID_MISSION_GET_1_RUNE");
				}
				else
				{
					return TranslationsManager.Instance.get("TID_MISSION_GET_X_RUNE", mTotal.ToString());
				}
			}
			else
			{
				RuneManager.TRune _rune = RuneManager.Instance.getRune(mItemSku);
				// If the rune or its type is unknown, Text returns an empty string.
				if (_rune != null)
				{
					RuneManager.TRuneType _runeType = RuneManager.Instance.getType(_rune.TypeSku);
					if (_runeType != null)
					{
						if (mTotal == 1)
						{
							return TranslationsManager.Instance.get("TID_MISSION_GET_1_RUNE_OF_TYPE_X", TranslationsManager.Instance.get(_runeType.Name));
						}
						else
						{
							return TranslationsManager.Instance.get("TID_MISSION_GET_X_RUNE_OF_TYPE_Y", TranslationsManager.Instance.get(_runeType.Name), mTotal.ToString());
						}
					}
				}
			}
			return string.Empty;
		}
	}

	public override void checkGranted(JSONNode _progress, bool _track)
	{
		if (mItemSku == "*")
		{
			int _count = RuneManager.Instance.CountObtained;
			if (_count >= mTotal)
			{
				// The cap keeps progress from passing the target: 7 runes obtained against a total
				// of 5 stores 5.
				mCurrent = mTotal;
				mCompleted = eStatus.E_CAN_BE_GRANTED;
				if (_track)
				{
					MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
					track();
				}
			}
			else
			{
				mCurrent = _count;
			}
		}
		else
		{
			List<string> _obtainedBaseRunes = RuneManager.Instance.getObtainedRunesBaseSkus(mItemSku);
			// A null list leaves mCurrent and the status as they were.
			if (_obtainedBaseRunes != null)
			{
				int _count = _obtainedBaseRunes.Count;
				if (_count >= mTotal)
				{
					mCurrent = mTotal;
					mCompleted = eStatus.E_CAN_BE_GRANTED;
					if (_track)
					{
						MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
						track();
					}
				}
				else
				{
					mCurrent = _count;
				}
			}
		}
	}
}
