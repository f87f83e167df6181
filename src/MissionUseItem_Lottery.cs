// ALIAS ///////////////////////////////////////////////////////////////////
using SimpleJSON;

//////////////////////////////////////////////////////////////////////////
public class MissionUseItem_Lottery : MissionUseItem
{
	// Members
	eLotteryType	mLotteryType;
	
	//-----------------------------------------------------
	private MissionUseItem_Lottery() { }
	
	/// <summary>
	/// The subtype argument _lotteryType comes before _amount here, so code building these missions
	/// from data must pass them in that order.
	/// </summary>
	public MissionUseItem_Lottery(bool _isTutorial, eShortcut _shortcut, eMissionType _missionType, string _sku, string _group, int _order, eLotteryType _lotteryType, int _amount, string _rewards)
	{
		mTotal			= _amount;				
		mLotteryType	= _lotteryType;
		mItem			= eItem.E_POTION;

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
        get { return eType.E_MISSION_USE_ITEM_LOTTERY; }
    }
    
    //-----------------------------------------------------
    public override string Text
    {
        get
        {
        	// The three lottery kinds (any, free, paid) map to their own key pairs, each using the
        	// singular key only when mTotal is 1; for example, a total of 2 with E_FREE gives the
        	// plural free-lottery text.
        	switch( mLotteryType )
        	{
				case eLotteryType.E_ANY:	return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_PLAY_LOTTERY_X_TIME" : "TID_MISSION_PLAY_LOTTERY_X_TIMES", mTotal.ToString() );
				case eLotteryType.E_FREE:	return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_PLAY_FREE_LOTTERY_X_TIME" : "TID_MISSION_PLAY_FREE_LOTTERY_X_TIMES", mTotal.ToString() );
				case eLotteryType.E_PAID:	return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_PLAY_PAID_LOTTERY_X_TIME" : "TID_MISSION_PLAY_PAID_LOTTERY_X_TIMES", mTotal.ToString() );
			}
			// Any other eLotteryType reaches this line and shows an empty description.
			return string.Empty;
		}
    }
    
    //-----------------------------------------------------
    public override void checkGranted(JSONNode _progress, bool _track)
	{
		// The count is read under the useItem action and narrowed by mLotteryType inside
		// countLottery; mCurrent is replaced on each call, not accumulated.
		mCurrent = MissionsManager.countLottery( _progress, "useItem", mLotteryType );
		
		// Check if this amount is enough to complete the mission
        if (mCurrent >= mTotal)
        {
			// Completion requires the count to meet or exceed mTotal; the notification and track()
			// run only when the caller passes _track.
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
