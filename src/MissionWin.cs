// ALIAS ///////////////////////////////////////////////////////////////////
using SimpleJSON;
using System.Collections.Generic;

//////////////////////////////////////////////////////////////////////////
public class MissionWin : IMission
{
	// Members
	ePlayType		mPlayType;
	/// <summary>
	/// Dungeon type passed to the PVE counter; PVP counting does not use it.
	/// </summary>
	eDungeonType	mDungeonType;
	/// <summary>
	/// Region keys parsed from the semicolon-separated _region string; Text treats "*" as the sole
	/// entry to mean any region.
	/// </summary>
	List<string>	mRegions;
	
	//-----------------------------------------------------
	private MissionWin() { }
	
	public MissionWin(bool _isTutorial, eShortcut _shortcut, eMissionType _missionType, string _sku, string _group, int _order, int _amount, ePlayType _playType, eDungeonType _dungeonType, string _region, string _rewards)	
	{
		mTotal		= _amount;
		mPlayType	= _playType;
		mDungeonType= _dungeonType;
		
		// Split keeps empty entries, so "a;;b" yields three regions including an empty one, and an
		// empty string yields one empty entry; a null _region throws here.
		string[] regions = _region.Split(';');
		mRegions = new List<string>();
		foreach( string r in regions )
		{
			mRegions.Add( r );
		}
		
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
        get { return eType.E_MISSION_WIN; }
    }
    
    //-----------------------------------------------------
    public override string Text
    {
        get 
        {
        	switch( mPlayType )
        	{
        		case ePlayType.E_PVE:
					// The description depends on how many regions were configured: a single region
					// gets a specific or any-region text, and several regions get a comma-joined
					// list.
					switch( mRegions.Count )
					{
						case 1:
						// "*" is checked before any lookup, so the wildcard never reaches the
						// region managers.
						if ( mRegions[0] == "*" )
						{
							return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_WIN_ANY_REGION_X_TIME" : "TID_MISSION_WIN_ANY_REGION_X_TIMES", mTotal.ToString() );
						} 
						else if ( LevelManager.Instance.getRegion( mRegions[ 0 ] ) != null )
						{
							// Normal regions are looked up first; a special dungeon region is
							// named only when it is unlocked, so a locked special region falls
							// through to the break.
							return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_WIN_IN_X_Y_TIME" : "TID_MISSION_WIN_IN_X_Y_TIMES", TranslationsManager.Instance.get( LevelManager.Instance.getRegion( mRegions[ 0 ] ).Name ), mTotal.ToString() );
						}
						else if ( SpecialDungeonManager.Instance.getRegion( mRegions[ 0 ] ) != null && SpecialDungeonManager.Instance.getRegion( mRegions[ 0 ] ).IsUnlocked == true )
						{
							return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_WIN_IN_X_Y_TIME" : "TID_MISSION_WIN_IN_X_Y_TIMES", TranslationsManager.Instance.get( SpecialDungeonManager.Instance.getRegion( mRegions[ 0 ] ).Name ), mTotal.ToString() );
						}
						// Reached when the single region is neither the wildcard, a known region
						// nor an unlocked special region; the outer break then leads to
						// string.Empty.
						break;
						
						case 0:
						break;
						
						default:
						// Build the string with all the available regions
						string regionsStr = string.Empty;
						foreach( string r in mRegions )
						{
							// Each resolvable region adds its translated name, with ", " inserted
							// before all but the first. Unknown or locked entries are skipped, so
							// regions A;B;C with B unknown give "NameA, NameC".
							if( LevelManager.Instance.getRegion( r ) != null )
							{
								regionsStr += regionsStr.Length == 0 ? "": ", ";
								regionsStr += TranslationsManager.Instance.get(LevelManager.Instance.getRegion(r).Name );
							}
							else if ( SpecialDungeonManager.Instance.getRegion( r ) != null && SpecialDungeonManager.Instance.getRegion( r ).IsUnlocked == true )
							{
								regionsStr += regionsStr.Length == 0 ? "": ", ";
								regionsStr += TranslationsManager.Instance.get( SpecialDungeonManager.Instance.getRegion( r ).Name );
							}
						}
						// This line returns even when no region resolved, in which case the list
						// argument is an empty string.
						return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_WIN_IN_X_Y_TIME" : "TID_MISSION_WIN_IN_X_Y_TIMES", regionsStr, mTotal.ToString() );
					}
					break;
        		
        		case ePlayType.E_PVP:
				return TranslationsManager.Instance.get( mTotal == 1 ? "TID_MISSION_WIN_IN_THE_ARENA_X_TIME" : "TID_MISSION_WIN_IN_THE_ARENA_X_TIMES", mTotal.ToString() );
			}
			// Play types other than PVE and PVP get no text.
			return string.Empty;
		}
    }
    
    //-----------------------------------------------------
    public override void checkGranted(JSONNode _progress, bool _track)
	{
		// Only PVE and PVP are evaluated; other play types leave mCurrent and mCompleted
		// unchanged.
		switch( mPlayType )
		{
			case IMission.ePlayType.E_PVE:
			{
				// Evaluate all posible regions to accomplish the mission
				bool success = false;
				// Regions are checked one at a time and their counts are not summed: with mTotal
				// 3, two wins in one region and two in another do not complete the mission.
				foreach( string r in mRegions )
				{
					// mCurrent is overwritten for each region, so after the loop it holds the
					// count of the first region that met the total or, on failure, the last
					// region's count.
					mCurrent = MissionsManager.countPVEDungeonNode( _progress, "win", mDungeonType, r );
	
					// If achieved through any of posible regions, consider it successful
					if( mCurrent >= mTotal )
					{
						success = true;
						break;
					}
				}

				// If achieved through any of posible regions, consider it successful
		        if ( success )
		        {
					mCompleted = eStatus.E_CAN_BE_GRANTED;
					
					// Notify completed mission (only the first time this happens)
					if ( _track ) 
					{
						MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
						track();
					}
				}
			}
			break;

			case IMission.ePlayType.E_PVP:
			{
				// PVP wins are counted without any dungeon type or region filter.
				mCurrent = MissionsManager.countPVPDungeonNode( _progress, "win" );
				
				// Check if this amount is enough to complete the mission
		        if ( mCurrent >= mTotal )
		        {
					mCompleted = eStatus.E_CAN_BE_GRANTED;
					
					// Notify completed mission (only the first time this happens)
					if ( _track ) 
					{
						MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
						track();
					}
				}
			}
			break;
		}
	}
}
