/*
 * Mission that requires every level of one region to be played on a chosen difficulty. The
 * constructor looks up the region once for its level count and display name, and Text builds the
 * sentence from those names. checkGranted looks the region up again and lets the region itself
 * decide whether all levels were played, while its played count feeds progress.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class MissionCompleteRegion : IMission
{
	//-----------------------------------------------
	// Private / Protected
	//-----------------------------------------------
	private MissionCompleteRegion() { }

	/// <summary>
	/// Holds the mission's difficulty enum, which checkGranted converts to the level manager's own
	/// difficulty enum.
	/// </summary>
	private eDifficulty mDifficulty;
	/// <summary>
	/// Region key passed to LevelManager.getRegion; mRegionName stores the name returned for it,
	/// which Text uses as a translation key.
	/// </summary>
	private string mRegion;
	private string mRegionName;

	//-----------------------------------------------
	// Public
	//-----------------------------------------------
	public MissionCompleteRegion(bool _isTutorial, eShortcut _shortcut, eMissionType _missionType, string _sku, string _group, int _order, eDifficulty _difficulty, string _region, string _rewards)
	{
		mDifficulty = _difficulty;
		mRegion = _region;
		mRewards = _rewards;
		mSku = _sku;
		mGroup = _group;
		mOrder = _order;
		mMissionType = _missionType;
        mShortcut = _shortcut;
		mIsTutorial = _isTutorial;
		LevelManager.TRegion region = LevelManager.Instance.getRegion(mRegion);
		// If the region is not found, mTotal stays 0 and mRegionName stays null.
		if (region != null)
		{
			mTotal = region.CountLevels;
			mRegionName = region.Name;
		}
	}
	
	public override eType Type { get { return eType.E_MISSION_COMPLETE_REGION; } }
	public override string Text
	{
		get
		{
			// E_MEDIUM uses the "TID_NORMAL" key. E_NONE matches no case and leaves an empty key
			// for the difficulty slot.
			string temp = string.Empty;
			switch (mDifficulty)
			{
				case eDifficulty.E_EASY :
					temp = "TID_EASY";
					break;
				
				case eDifficulty.E_MEDIUM :
					temp = "TID_NORMAL";
					break;
					
				case eDifficulty.E_HARD :
					temp = "TID_HARD";
					break;
			}
			return TranslationsManager.Instance.get ("TID_MISSION_COMPLETE_X_REGION_DIFFICULTY_Y", TranslationsManager.Instance.get (mRegionName, string.Empty, string.Empty, string.Empty), TranslationsManager.Instance.get (temp, string.Empty, string.Empty, string.Empty), string.Empty);
		}
	}
	
	//called whenever the progress of the mission is required (either on game start, or every time progress change
	public override void checkGranted(JSONNode _progress, bool _track)
	{
		LevelManager.TRegion region = LevelManager.Instance.getRegion(mRegion);
		// The starting value makes an E_NONE mission check the easy difficulty.
		LevelManager.TLevel.eDifficultyLevel difficulty = LevelManager.TLevel.eDifficultyLevel.E_EASY;
		switch (mDifficulty)
		{
			case eDifficulty.E_EASY :
				difficulty = LevelManager.TLevel.eDifficultyLevel.E_EASY;
				break;
			
			case eDifficulty.E_MEDIUM :
				difficulty = LevelManager.TLevel.eDifficultyLevel.E_MEDIUM;
				break;
				
			case eDifficulty.E_HARD :
				difficulty = LevelManager.TLevel.eDifficultyLevel.E_HARD;
				break;
		}
		// A missing region shows zero progress and can never be granted.
		mCurrent = region != null ? region.countPlayedOnDifficulty(difficulty) : 0;
		// The grant comes from the region's own all-played test rather than from comparing
		// mCurrent with mTotal, so the two checks can disagree.
		if (region != null && region.hasPlayedAllLevelsOnDifficulty(difficulty))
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
