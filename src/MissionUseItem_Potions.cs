// ALIAS ///////////////////////////////////////////////////////////////////
using SimpleJSON;

//////////////////////////////////////////////////////////////////////////
public class MissionUseItem_Potions : MissionUseItem
{
	// Members
	ePotion	mPotionType;
	
	//-----------------------------------------------------
	private MissionUseItem_Potions() { }
	
	/// <summary>
	/// As with the lottery mission, the subtype (_potionType) comes before _amount in the argument
	/// list, and mItem is set to E_POTION whatever subtype is chosen.
	/// </summary>
	public MissionUseItem_Potions(bool _isTutorial, eShortcut _shortcut, eMissionType _missionType, string _sku, string _group, int _order, ePotion _potionType, int _amount, string _rewards)
	{
		mTotal			= _amount;				
		mPotionType		= _potionType;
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
        get { return eType.E_MISSION_USE_ITEM_POTIONS; }
    }
    
    //-----------------------------------------------------
    public override string Text
    {
        get
        {
        	// Each of the four potion cases, including E_ANY, has a singular/plural key pair. A
        	// mission for 3 big potions, for example, uses TID_MISSION_USE_X_BIG_POTIONS with "3",
        	// while a total of 1 would pick the singular key.
        	switch( mPotionType )
        	{
				case ePotion.E_ANY:		return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_USE_X_POTION" : "TID_MISSION_USE_X_POTIONS", mTotal.ToString() );
				case ePotion.E_SMALL:	return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_USE_X_SMALL_POTION" : "TID_MISSION_USE_X_SMALL_POTIONS", mTotal.ToString() );
				case ePotion.E_MEDIUM:	return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_USE_X_MEDIUM_POTION" : "TID_MISSION_USE_X_MEDIUM_POTIONS", mTotal.ToString() );
				case ePotion.E_BIG:		return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_USE_X_BIG_POTION" : "TID_MISSION_USE_X_BIG_POTIONS", mTotal.ToString() );
				// Potion values not listed above produce an empty description.
				default:				return string.Empty;
			}
		}
    }
    
    //-----------------------------------------------------
    public override void checkGranted(JSONNode _progress, bool _track)
	{
		// mPotionType is passed to countPotions together with the useItem action, and the returned
		// count replaces mCurrent on every call rather than adding to it.
		mCurrent = MissionsManager.countPotions( _progress, "useItem", mPotionType );
				
		// Check if this amount is enough to complete the mission
        if (mCurrent >= mTotal)
        {
			// Equal counts qualify: with mTotal 5, five potions used makes the mission grantable.
			// This method raises the status but never lowers it.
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
