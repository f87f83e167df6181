/*
 * Summons a random creature by spending either a soulstone or the parts that make up one. The
 * constructor turns a part sku into its stone sku, picks a base creature of the stone's rank with
 * the MD5 roller, and sends at once. __applyAction spends the stone or parts and snapshots
 * currencies, every gatcha counter and the free cooldown. __check later compares that snapshot
 * with the server's reply. The callback receives the chosen creature id and sku.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using SimpleJSON;
using UnityEngine;

public class ManagerGameFlowActionGameActionGatchaStone : ManagerGameFlowActionGameAction
{	
	Action< string, string > mCallbackWhenDone;	
	
	string mGatchaSku;
	string mSku;
	
	bool mIsFree;
	bool mUseGatchaParts;
	
	string mID;
	int mSoft;
	int mHard;
	int mBP;
	/// <summary>
	/// Counts of every chest, stone and stone part after spending, keyed by sku.
	/// </summary>
	Dictionary< string, int > mGatchas;
	int mTotalSeconds;
	
	private ManagerGameFlowActionGameActionGatchaStone ()
	{
	}
	public ManagerGameFlowActionGameActionGatchaStone (string _creatureID, string _gatchaSku, bool _isFree, bool _useGatchaParts, Action< string, string > _callbackWhenDone)
	{
		// Clears earlier rolls, so the debug array in getData holds only the rolls made for this
		// summon.
		RandomMD5.Instance.cleanDebugRolls ();
		
		// With parts, the given sku names a part and is swapped for the matching stone sku, so the
		// rank lookup and the spending both work on the stone. An unknown part leaves the sku
		// unchanged.
		if ( _useGatchaParts )
		{
			GatchaManager.TCreaturePart gatchaPart = GatchaManager.Instance.getStonePart( _gatchaSku );
			if ( gatchaPart != null )
			{
				_gatchaSku = GatchaManager.Instance.getStoneSku( gatchaPart.StonePartType );
			}
		}
		
		mCallbackWhenDone = _callbackWhenDone;
		mGatchaSku = _gatchaSku;
		mIsFree = _isFree;
		mUseGatchaParts = _useGatchaParts;
		
		GatchaManager.TCreature stoneData = GatchaManager.Instance.getStone( _gatchaSku );
		
		// If the stone, its rank or a candidate creature is missing, nothing is sent and the
		// action stays unsent.
		if ( stoneData != null )
		{
			int stoneRarity = stoneData.getRank();
			if ( stoneRarity != -1 )
			{
				List< CreatureData > creaturesData = CreatureManager.Instance.getBaseCreaturesOfRankAndGetInGatcha( stoneRarity );
				
				if ( (creaturesData != null) && (creaturesData.Count > 0) )
				{
					// The roll is used directly as an index into the candidates of the stone's
					// rank.
					int randomIdx = RandomMD5.Instance.nextInt( creaturesData.Count );
					if ( creaturesData[ randomIdx ] != null )
					{
						mSku = creaturesData[ randomIdx ].Sku;

						mID = _creatureID;

						__sendAction();
					}
				}
			}
		}
	}
	
	public override string Status
	{
		get
		{
			return "Getting action (gatcha stone)";
		}
	}
	
	public override string Progress
	{
		get
		{
			return string.Empty;
		}
	}
	
	public override IManagerGameFlowAction.eActionType Type
	{
		get
		{
			return IManagerGameFlowAction.eActionType.E_GATCHA_STONE;
		}
	}
	
	public override string ActionName
	{
		get
		{
			return "gatcha/stone";
		}
	}	
	
	public override bool SendNow
	{
        get { return true; }
	}
	
	protected override void __replyToGameAction ()
	{
		if ( mCallbackWhenDone != null )
		{
			mCallbackWhenDone( mID, mSku );
		}
	}
	
	protected override void __applyAction ()
	{
		// A summon does not change these currencies, so the server must report the same values.
		mSoft = (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_SOFT );
		mHard = (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_HARD );
		mBP = (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_BUDDY_POINTS );
		
		// Parts path: spends the part price for this stone size and tracks the part count before
		// and after spending.
		if ( mUseGatchaParts )
		{					
			GatchaManager.TCreature cr = GatchaManager.Instance.getStone( mGatchaSku );
			if ( cr != null )
			{
				int neededParts = GatchaManager.Instance.getStonePartPrice( cr.StoneType );				

				TrackingStatesManager.eCurrency typeEco = TrackingStatesManager.getGatchaStoneType( mGatchaSku );
				string sku = GatchaManager.Instance.getStonePartSku( cr.StoneType );
				TrackingStatesManager.TrackRuneEcoSpent( typeEco, TrackingStatesManager.eWhere.Fragments, sku, GatchaManager.Instance.countObtainedStonePart( sku ), GatchaManager.Instance.countObtainedStonePart( sku ) - neededParts );
							
				GatchaManager.Instance.removeGatcha( GatchaManager.Instance.getStonePartSku( cr.StoneType ), neededParts );
			}
		}
		else
		{
			// Stone path: the stone size picks the tracking currency, which defaults to small,
			// then one stone is removed.
			GatchaManager.TCreature cr = GatchaManager.Instance.getStone( mGatchaSku );
			if ( cr != null )
			{		
				TrackingStatesManager.eCurrency typeEco = TrackingStatesManager.eCurrency.Small_Soulstone;
				switch( cr.StoneType )
				{
				case GatchaManager.eRewardSize.E_SMALL:
					typeEco = TrackingStatesManager.eCurrency.Small_Soulstone;
					break;
				case GatchaManager.eRewardSize.E_MEDIUM:
					typeEco = TrackingStatesManager.eCurrency.Medium_Soulstone;
					break;
				case GatchaManager.eRewardSize.E_BIG:
					typeEco = TrackingStatesManager.eCurrency.Large_Soulstone;
					break;
				}
				string sku = GatchaManager.Instance.getStoneSku( cr.StoneType );
				TrackingStatesManager.TrackRuneEcoSpent( typeEco, TrackingStatesManager.eWhere.Soulstones, sku, GatchaManager.Instance.countObtainedStonePart( sku ), GatchaManager.Instance.countObtainedStone( sku ) - 1 );
			}
			GatchaManager.Instance.removeGatcha( mGatchaSku );
		}
		
		// Taken after spending, so it holds the counts the server should report once it applies
		// the same summon.
		mGatchas = new Dictionary< string, int >();
		
		List<string> chestsSkus = GatchaManager.Instance.ChestsSkus;
		foreach ( string sku in chestsSkus )
		{
			mGatchas.Add( sku, GatchaManager.Instance.countObtainedChest( sku ) );	
		}
		
		chestsSkus = GatchaManager.Instance.StonesSkus;
		foreach ( string sku in chestsSkus )
		{
			mGatchas.Add( sku, GatchaManager.Instance.countObtainedStone( sku ) );	
		}
		
		chestsSkus = GatchaManager.Instance.StonePartsSkus;
		foreach ( string sku in chestsSkus )
		{
			mGatchas.Add( sku, GatchaManager.Instance.countObtainedStonePart( sku ) );	
		}
		
		// Seconds until the next natural day, truncated to int. For a free summon this becomes the
		// freebie cooldown, and __check compares it with the server's value within 120 s.
		mTotalSeconds = (int)TimeUtils.getRemainingTimeForNextNaturalDay( 1 );
		if ( mIsFree )
		{
			FreebiesManager.Instance.setRemainingTime( FreebiesManager.eType.E_GATCHA_STONE, mTotalSeconds );
		}
		
		MissionsManager.Instance.summonCreature( mSku );
		MissionsManager.Instance.obtainCreature( mSku );
		MissionsManager.Instance.useGatcha( IMission.eGatchaType.E_STONE );
		GameNotificationsManager.Instance.setFreeGatchaStoneAvailableNotification( -1 );
	}
	
	protected override bool __check (string _response)
	{
		bool ret = true;
		
		JSONNode response = JSON.Parse( _response );				
	
		// Each field is compared only if the server sends it. A mismatch is logged and fails the
		// check, but the later fields are still compared.
		if ( response[ "hc" ] != null )
		{
			if ( mHard != response[ "hc" ].AsInt )
			{
				LogManager.Instance.logOoS( ActionName, "hc", mHard, response[ "hc" ].AsInt );
				ret = false;
			}
		}
		
		if ( response[ "sc" ] != null )
		{	
			if ( mSoft != response[ "sc" ].AsInt )
			{
				LogManager.Instance.logOoS( ActionName, "sc", mSoft, response[ "sc" ].AsInt );
				ret = false;
			}
		}
		
		if ( response[ "bp" ] != null )
		{	
			if ( mBP != response[ "bp" ].AsInt )
			{
				LogManager.Instance.logOoS( ActionName, "bp", mBP, response[ "bp" ].AsInt );
				ret = false;
			}
		}
						
		if ( response[ "gatchas" ] != null )
		{
			// Every key the server sends must exist in the snapshot, or the dictionary indexer
			// throws. Comparison stops at the first differing count.
			ArrayList keys = response[ "gatchas" ].AsObject.GetKeys();
			for ( int i = 0; i < keys.Count; ++i )
			{
				// Double quotes are stripped so the key matches the plain sku stored in the
				// snapshot.
				string key = keys[ i ].ToString().Replace( "\"", string.Empty );
				int value = response[ "gatchas" ][ key ].AsInt;
				if ( value != mGatchas[ key ] )
				{
					LogManager.Instance.logOoS( ActionName, "gatchas " + key, mGatchas[ key ], value );
					
					ret = false;
					break;
				}
			}
		}				
		
		if ( response[ "creatures" ] != null )
		{
			JSONArray creatures = response[ "creatures" ].AsArray;
			// Exactly one new creature is expected, and any other count fails without a log entry.
			// Its sku and id must both match the ones chosen in the constructor.
			if ( creatures.Count == 1 )
			{
				for ( int i = 0; i < creatures.Count; ++i )
				{				
					if ( (creatures[ i ][ "id" ] != null) && (creatures[ i ][ "sku" ] != null) )
					{
						if ( (mSku != creatures[ i ][ "sku" ].ToString().Replace( "\"", string.Empty )) 
								|| (mID != creatures[ i ][ "id" ].ToString().Replace( "\"", string.Empty )) )
						{
							LogManager.Instance.logOoS( ActionName, "id not found", mID, string.Empty );
							
							ret = false;
						}
					}
				}
			}
			else
			{
				ret = false;
			}
		}
			
		if ( (response[ "freebies" ] != null)
				&& ( response[ "freebies" ][ "gatchaCreature" ] != null ) )
		{
			if ( mIsFree )
			{
				// The server sends milliseconds: 86,400,000 ms becomes 86,400 s. A local 86,300 s
				// is 100 apart and passes; 86,250 s is 150 apart and fails. This check applies
				// only to free summons.
				int seconds = (int)( response[ "freebies" ][ "gatchaCreature" ].AsDouble * 0.001 );
				if ( Mathf.Abs( seconds - mTotalSeconds ) > 120 )
				{
					LogManager.Instance.logOoS( ActionName, "freebies gatcha", Mathf.Abs( seconds - mTotalSeconds ), "<120" );
					
					ret = false;
				}
			}
		}
		
		return ret;
	}
	
	protected override void __process (string _response)
	{
	}
	
	public override void onFinish ()
	{
	}
	
	/// <summary>
	/// Runs after __applyAction, and its debug array holds the rolls made since the constructor
	/// cleared them.
	/// </summary>
	public override JSONClass getData()
	{		
		JSONClass ret = new JSONClass();
		
		ret[ "isFree" ] = new JSONData( mIsFree );
		ret[ "creatureId" ] = new JSONData( mID );
		ret[ "creatureSKU" ] = new JSONData( mSku );
		ret[ "gatchaSKU" ] = new JSONData( mGatchaSku );
		ret[ "useParts" ] = new JSONData( mUseGatchaParts );
		
		JSONArray debug = new JSONArray();
		foreach( int roll in RandomMD5.Instance.DebugRolls )
		{
			debug.Add( new JSONData( roll ) );
		}
		ret[ "debug" ] = debug;
		
		return ret;
	}
}
