// ALIAS ///////////////////////////////////////////////////////////////////
using SimpleJSON;

//////////////////////////////////////////////////////////////////////////
public class MissionUseItem_InstantTickets : MissionUseItem
{
	//-----------------------------------------------------
	private MissionUseItem_InstantTickets() { }
	
	/// <summary>
	/// No item subtype is taken as an argument: mItem is fixed to E_INSTANT_TICKETS, and the rest
	/// are copied catalog fields.
	/// </summary>
	public MissionUseItem_InstantTickets(bool _isTutorial, eShortcut _shortcut, eMissionType _missionType, string _sku, string _group, int _order, int _amount, string _rewards)
	{
		mTotal	= _amount;				
		mItem	= eItem.E_INSTANT_TICKETS;
		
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
        get { return eType.E_MISSION_USE_ITEM_INSTANT_TICKETS; }
    }
    
    //-----------------------------------------------------
    public override string Text
    {
        // A total of exactly 1 selects the singular key; any other value, including 0, selects the
        // plural, with mTotal formatted into the text.
        get { return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_USE_X_INSTANT_TICKET" : "TID_MISSION_USE_X_INSTANT_TICKETS", mTotal.ToString() ); }
    }
    
    //-----------------------------------------------------
    public override void checkGranted(JSONNode _progress, bool _track)
	{
		// Unlike the other item missions, no subtype filter is passed; the count is whatever
		// countInstantTickets finds under the useItem action.
		mCurrent = MissionsManager.countInstantTickets( _progress, "useItem" );
				
		// Check if this amount is enough to complete the mission
        if (mCurrent >= mTotal)
        {
			// This method only raises the status to grantable and never clears it, so a later call
			// with a lower count does not undo it.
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
