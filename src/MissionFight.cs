/*
 * Describes a mission to fight a set number of times, either in PvE dungeons of one type in chosen
 * regions or in PvP. The constructor splits a semicolon-separated region list. Text builds the
 * localized wording from the play type, the regions and mTotal. checkGranted reads fight counts
 * from the progress JSON through MissionsManager, then marks the mission grantable and can notify
 * and track.
 */
using SimpleJSON;
using System.Collections.Generic;

public class MissionFight : IMission
{
	private IMission.ePlayType mPlayType;
	private IMission.eDungeonType mDungeonType;
	private List<string> mRegions;

	private MissionFight() {}

	public MissionFight(bool _isTutorial, IMission.eShortcut _shortcut, IMission.eMissionType _missionType, string _sku, string _group, int _order, int _amount, IMission.ePlayType _playType, IMission.eDungeonType _dungeonType, string _region, string _rewards)
	{
		mTotal = _amount;
		mPlayType = _playType;
		mDungeonType = _dungeonType;
		mMissionType = _missionType;
		// Split always yields at least one entry, so mRegions is never empty: "a;b" gives two
		// regions and an empty string gives one empty entry.
		string[] _regionSplit = _region.Split(new char[]{';'});
		mRegions = new List<string>();
		foreach (string _split in _regionSplit)
		{
			mRegions.Add(_split);
		}
		mRewards = _rewards;
		mSku = _sku;
		mGroup = _group;
		mOrder = _order;
		mShortcut = _shortcut;
		mIsTutorial = _isTutorial;
	}

	public override eType Type
	{
		get
		{
			return eType.E_MISSION_FIGHT;
		}
	}

	public override string Text
	{
		get
		{
			switch (mPlayType)
			{
				case ePlayType.E_PVE:
				{
					if (mRegions.Count == 1)
					{
						// A lone "*" means any region and uses the wording without a region name.
						if (mRegions[0] == "*")
						{
							return TranslationsManager.Instance.get((mTotal == 1) ? "TID_MISSION_FIGHT_ANY_REGION_X_TIME" : "TID_MISSION_FIGHT_ANY_REGION_X_TIMES", mTotal.ToString());
						}
						else
						{
							LevelManager.TRegion _region = LevelManager.Instance.getRegion(mRegions[0]);
							// An unknown single region falls through to the empty string at the
							// end.
							if (_region != null)
							{
								return TranslationsManager.Instance.get((mTotal == 1) ? "TID_MISSION_FIGHT_IN_X_Y_TIME" : "TID_MISSION_FIGHT_IN_X_Y_TIMES", TranslationsManager.Instance.get(_region.Name), mTotal.ToString());
							}
						}
					}
					else if (mRegions.Count > 0)
					{
						string _regionNames = string.Empty;
						foreach (string _regionStr in mRegions)
						{
							LevelManager.TRegion _region = LevelManager.Instance.getRegion(_regionStr);
							// Unknown regions are skipped, so for "a;b" with both regions found
							// the list reads "A, B" using the translated names.
							if (_region != null)
							{
								if (_regionNames.Length > 0)
								{
									_regionNames += ", ";
								}
								_regionNames += TranslationsManager.Instance.get(_region.Name);
							}
						}
						return TranslationsManager.Instance.get((mTotal == 1) ? "TID_MISSION_FIGHT_IN_X_Y_TIME" : "TID_MISSION_FIGHT_IN_X_Y_TIMES", _regionNames, mTotal.ToString());
					}
					break;
				}
				case ePlayType.E_PVP:
				{
					return TranslationsManager.Instance.get((mTotal == 1) ? "TID_MISSION_FIGHT_IN_THE_ARENA_X_TIME" : "TID_MISSION_FIGHT_IN_THE_ARENA_X_TIMES", mTotal.ToString());
				}
			}
			return string.Empty;
		}
	}

	public override void checkGranted(JSONNode _progress, bool _track)
	{
		switch (mPlayType)
		{
			case ePlayType.E_PVE:
			{
				bool _done = false;
				// Stops at the first region whose count reaches mTotal; otherwise mCurrent ends up
				// holding the last region's count, not a sum.
				foreach (string _region in mRegions)
				{
					mCurrent = MissionsManager.countPVEDungeonNode(_progress, "fight", mDungeonType, _region);
					if (mCurrent >= mTotal)
					{
						_done = true;
						break;
					}
				}
				// This method only raises the status, never lowers it, and notifies and tracks
				// only when _track is set.
				if (_done)
				{
					mCompleted = eStatus.E_CAN_BE_GRANTED;
					if (_track)
					{
						MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
						track();
					}
				}
				break;
			}
			case ePlayType.E_PVP:
			{
				mCurrent = MissionsManager.countPVPDungeonNode(_progress, "fight");
				if (mCurrent >= mTotal)
				{
					mCompleted = eStatus.E_CAN_BE_GRANTED;
					if (_track)
					{
						MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
						track();
					}
				}
				break;
			}
		}
	}
}
