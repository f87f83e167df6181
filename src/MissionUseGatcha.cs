// ALIAS ///////////////////////////////////////////////////////////////////
using SimpleJSON;

//////////////////////////////////////////////////////////////////////////
public class MissionUseGatcha : IMission
{
	// Members
	IMission.eGatchaType mGatchaType;

	//-----------------------------------------------------
	private MissionUseGatcha() { }
	
	/// <summary>
	/// Stores the target count and which gatcha kind is counted; the remaining arguments are the
	/// shared mission catalog fields, copied into the base members.
	/// </summary>
	public MissionUseGatcha(bool _isTutorial, eShortcut _shortcut, eMissionType _missionType, string _sku, string _group, int _order, int _amount, eGatchaType _gatchaType, string _rewards)	
	{
		mTotal		= _amount;
		mGatchaType	= _gatchaType;
		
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
        get { return eType.E_MISSION_USE_GATCHA; }
    }
    
    //-----------------------------------------------------
    public override string Text
    {
        get
        {
			// Each gatcha kind has its own singular/plural key pair, and the singular key is used
			// only when mTotal is exactly 1, so a total of 0 or 5 gets the plural.
			switch( mGatchaType )
			{
				case IMission.eGatchaType.E_ANY:	return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_USE_ANY_GATCHA_X_TIME" : "TID_MISSION_USE_ANY_GATCHA_X_TIMES", mTotal.ToString() );
				case IMission.eGatchaType.E_CHEST:	return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_USE_CHEST_GATCHA_X_TIME" : "TID_MISSION_USE_CHEST_GATCHA_X_TIMES", mTotal.ToString() );
				case IMission.eGatchaType.E_STONE:	return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_USE_STONE_GATCHA_X_TIME" : "TID_MISSION_USE_STONE_GATCHA_X_TIMES", mTotal.ToString() );
			}
			// An eGatchaType with no case above gets an empty description rather than a
			// translation lookup.
			return string.Empty;
		}
    }

    public override void checkGranted(JSONNode _progress, bool _track)
	{
		// mCurrent is recomputed on every call from the useGatcha action filtered by mGatchaType,
		// replacing the previous value instead of adding to it.
		mCurrent = MissionsManager.countGatchas( _progress, "useGatcha", mGatchaType );

		// Check if this amount is enough to complete the mission
        if (mCurrent >= mTotal)
        {
			// Reaching or passing the total is enough: with mTotal 3, a count of 3 or 4 marks the
			// mission grantable, while a lower count leaves mCompleted untouched.
			mCompleted = eStatus.E_CAN_BE_GRANTED;
			
			// Notify completed mission (only the first time this happens)
			if ( _track ) 
			{
				MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
				track();
			}
		}
	}
}
