/// <summary>
/// Mission that completes once the upgrade counter for the all-spells category reaches a configured
/// total. The constructor fixes mItem to E_ALL_SPELLS and copies the catalog fields into the base
/// members. Text uses the singular translation key when mTotal is 1 and the plural key otherwise,
/// passing the total as the argument. checkGranted reads the count from the progress JSON through
/// MissionsManager.getAmount and marks the mission as grantable when the count meets mTotal. Only
/// when _track is set does it show the in-game notification and call track().
/// </summary>
public class MissionUpgrade_AllSpells : MissionUpgrade
{
	//-----------------------------------------------------
	private MissionUpgrade_AllSpells() { }
	
	public MissionUpgrade_AllSpells(bool _isTutorial, eShortcut _shortcut, eMissionType _missionType, string _sku, string _group, int _order, int _amount, string _rewards)
	{
		mTotal		= _amount;				
		mItem		= eUpgradeType.E_ALL_SPELLS;

		mRewards = _rewards;
		mSku = _sku;
		mGroup = _group;
		mOrder = _order;
		mMissionType = _missionType;	
		mShortcut = _shortcut;
		mIsTutorial = _isTutorial;
	}

	//-----------------------------------------------------
    public override eType Type
    {
        get { return eType.E_MISSION_UPGRADE_ALL_SPELLS; }
    }
    
    //-----------------------------------------------------
    public override string Text
    {
        get { return TranslationsManager.Instance.get(mTotal == 1 ? "TID_MISSION_UPGRADE_ALL_THE_SPELLS_OF_X_CREATURE" : "TID_MISSION_UPGRADE_ALL_THE_SPELLS_OF_X_CREATURES", mTotal.ToString()); }
    }

    //-----------------------------------------------------
	public override void checkGranted(SimpleJSON.JSONNode _progress, bool _track)
	{
		mCurrent = MissionsManager.getAmount(_progress, "upgrade", IMission.CategoryUpgradeEnumToStr(mItem));

		// Check if this amount is enough to complete the mission
        if (mCurrent >= mTotal)
        {
			mCompleted = eStatus.E_CAN_BE_GRANTED;
			
			// Notify completed mission (only the first time this happens)
			if (_track) {
				MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
				track();
			}
		}
	}
}
