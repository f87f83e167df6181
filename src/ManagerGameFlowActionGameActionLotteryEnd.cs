/*
 * Grants a lottery prize of a given type and amount and reports it to the server. __applyAction
 * turns the type into one processed reward, then tracks and grants it. It then snapshots
 * currencies, books, chest and stone counts, potions and the lottery cooldown. __check always
 * compares hard currency, plus only the counters tied to the prize type and the cooldown within 60
 * s. Blocking follows the base default.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using SimpleJSON;
using UnityEngine;

public class ManagerGameFlowActionGameActionLotteryEnd : ManagerGameFlowActionGameAction
{
	IUIReward.eRewardType mReward;
	int mAmount;
	Action mCallbackWhenDone;
	
	/// <summary>
	/// Read after the prize is granted, so they hold the values the server should report.
	/// </summary>
	int mSoft;
	int mHard;
	int mEnergy;
	Dictionary< string, int > mGatchas;
	int mTotalSeconds;
	Dictionary<string, int> mPotions;
	int mBooks;
	int mInstantTickets;
	
	private ManagerGameFlowActionGameActionLotteryEnd ()
	{
	}
	public ManagerGameFlowActionGameActionLotteryEnd ( IUIReward.eRewardType _reward, int _amount, Action _callbackWhenDone)
	{
		mReward = _reward;
		mAmount = _amount;
		mCallbackWhenDone = _callbackWhenDone;

		__sendAction();
	}
	
	public override string Status
	{
		get
		{
			return "Getting action (get lottery end)";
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
			return IManagerGameFlowAction.eActionType.E_LOTTERY_END;
		}
	}
	
	public override string ActionName
	{
		get
		{
			return "lottery/end";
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
			mCallbackWhenDone();
		}
	}
	
	protected override void __applyAction ()
	{
		// Each listed type maps to exactly one processed reward of mAmount. A type with no case
		// leaves the list empty.
		List<IProcessedReward> rewards = new List<IProcessedReward>();
		switch ( mReward )
		{
			case IUIReward.eRewardType.E_SC:
				rewards.Add( new TProcessedRewardSC(mAmount) );
				
				break;
			case IUIReward.eRewardType.E_HC:
				rewards.Add( new TProcessedRewardHC(mAmount) );
				
				break;
			case IUIReward.eRewardType.E_ENERGY:
				rewards.Add( new TProcessedRewardEnergy(mAmount) );
				
				break;
			case IUIReward.eRewardType.E_SMALL_GATCHA_CHEST:
				rewards.Add( new TProcessedRewardGatchaChest(mAmount, GatchaManager.Instance.getChestSku( GatchaManager.eRewardSize.E_SMALL ) ) );
				break;
			case IUIReward.eRewardType.E_MEDIUM_GATCHA_CHEST:
				rewards.Add( new TProcessedRewardGatchaChest(mAmount, GatchaManager.Instance.getChestSku( GatchaManager.eRewardSize.E_MEDIUM ) ) );
				break;
			case IUIReward.eRewardType.E_BIG_GATCHA_CHEST:
				rewards.Add( new TProcessedRewardGatchaChest(mAmount, GatchaManager.Instance.getChestSku( GatchaManager.eRewardSize.E_BIG ) ) );
				break;
			case IUIReward.eRewardType.E_SMALL_GATCHA_STONE:
				rewards.Add( new TProcessedRewardGatchaStone(mAmount, GatchaManager.Instance.getStoneSku( GatchaManager.eRewardSize.E_SMALL ) ) );
				break;
			case IUIReward.eRewardType.E_MEDIUM_GATCHA_STONE:
				rewards.Add( new TProcessedRewardGatchaStone(mAmount, GatchaManager.Instance.getStoneSku( GatchaManager.eRewardSize.E_MEDIUM ) ) );
				break;
			case IUIReward.eRewardType.E_BIG_GATCHA_STONE:
				rewards.Add( new TProcessedRewardGatchaStone(mAmount, GatchaManager.Instance.getStoneSku( GatchaManager.eRewardSize.E_BIG ) ) );
				break;
			case IUIReward.eRewardType.E_SMALL_POTION:
				rewards.Add( new TProcessedRewardPotion( mAmount, PotionsManager.eSize.E_SMALL ) );
				break;
			case IUIReward.eRewardType.E_MEDIUM_POTION:
				rewards.Add( new TProcessedRewardPotion( mAmount, PotionsManager.eSize.E_MEDIUM ) );
				break;
			case IUIReward.eRewardType.E_BIG_POTION:
				rewards.Add( new TProcessedRewardPotion( mAmount, PotionsManager.eSize.E_BIG ) );
				break;
			case IUIReward.eRewardType.E_INSTANT_TICKET:
				rewards.Add( new TProcessedRewardInstantTicket( mAmount ) );
				break;
			case IUIReward.eRewardType.E_BOOK:
				rewards.Add( new TProcessedRewardBook( mAmount ) );
				break;
		}
		UIRewardsHelper.trackRewards( rewards, TrackingStatesManager.eWhere.Lottery );
		// The snapshot below must come after this grant so that it includes the prize.
		UIRewardsHelper.getRewards( rewards, InboxTray.Letter.eSource.dlo, false );
				
		mSoft = (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_SOFT );
		mHard = (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_HARD );
		mEnergy = (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_ENERGY );
		mInstantTickets = (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_TICKETS );
		mBooks = EvolveItemsManager.Instance.ObtainedBook;
		
		mGatchas = new Dictionary< string, int >();
		
		// Chest and stone counts share one dictionary keyed by sku, so a sku present in both lists
		// would make Add throw.
		List< string > chestsSkus = GatchaManager.Instance.ChestsSkus;
		foreach( string sku in chestsSkus )
		{
			mGatchas.Add( sku, GatchaManager.Instance.countObtainedChest( sku ) );	
		}
		
		chestsSkus = GatchaManager.Instance.StonesSkus;
		foreach( string sku in chestsSkus )
		{
			mGatchas.Add( sku, GatchaManager.Instance.countObtainedStone( sku ) );	
		}
		
		mPotions = new Dictionary<string, int>();
		
		chestsSkus = PotionsManager.Instance.Skus;
		foreach ( string sku in chestsSkus )
		{
			mPotions.Add( sku, PotionsManager.Instance.countObtained( sku ) );	
		}
		
		// The lottery cooldown restarts at the next natural day on every lottery end.
		mTotalSeconds = (int)TimeUtils.getRemainingTimeForNextNaturalDay( 1 );
		FreebiesManager.Instance.setRemainingTime( FreebiesManager.eType.E_LOTTERY, mTotalSeconds );
	}
	
	protected override bool __check (string _response)
	{
		bool ret = true;
		
		JSONNode response = JSON.Parse( _response );		
		
		if ( response[ "hc" ] != null )
		{
			if ( mHard != response[ "hc" ].AsInt )
			{
				LogManager.Instance.logOoS( ActionName, "hc", mHard, response[ "hc" ].AsInt );
				
				ret = false;
			}
		}
		
		// Only the counter the prize affects is compared. Types without a case here, such as hard
		// currency, add no further check.
		switch( mReward )
		{
			case IUIReward.eRewardType.E_SC:
				if ( response[ "sc" ] != null )
				{		
					if ( mSoft != response[ "sc" ].AsInt )
					{
						LogManager.Instance.logOoS( ActionName, "sc", mSoft, response[ "sc" ].AsInt );
						
						ret = false;
					}
				}
				break;
			case IUIReward.eRewardType.E_ENERGY:
				if ( response[ "energy" ] != null )
				{		
					if ( mEnergy != response[ "energy" ].AsInt )
					{
						LogManager.Instance.logOoS( ActionName, "energy", mEnergy, response[ "energy" ].AsInt );
						
						ret = false;
					}
				}
				break;
			case IUIReward.eRewardType.E_GATCHA_CHEST:
				if ( response[ "gatchas" ] != null )
				{
					ArrayList keys = response[ "gatchas" ].AsObject.GetKeys();
					// Every mismatching key is logged and the loop keeps going. Keys the server
					// sends must exist in the snapshot, or the indexer throws.
					for( int i = 0; i < keys.Count; ++i )
					{
						string key = keys[ i ].ToString().Replace( "\"", string.Empty );
						int value = response[ "gatchas" ][ key ].AsInt;
						if ( value != mGatchas[ key ] )
						{
							LogManager.Instance.logOoS( ActionName, "gatchas " + key, mGatchas[ key ], value );
							
							ret = false;
						}
					}
				}
				break;
			case IUIReward.eRewardType.E_SMALL_POTION:
			case IUIReward.eRewardType.E_MEDIUM_POTION:
			case IUIReward.eRewardType.E_BIG_POTION:
				if ( response[ "potions" ] != null )
				{
					ArrayList keys = response[ "potions" ].AsObject.GetKeys();
					for( int i = 0; i < keys.Count; ++i )
					{
						string key = keys[ i ].ToString().Replace( "\"", string.Empty );
						int value = response[ "potions" ][ key ].AsInt;
						if ( value != mPotions[ key ] )
						{
							LogManager.Instance.logOoS( ActionName, "potions " + key, mPotions[ key ], value );

							ret = false;
						}
					}
				}
				break;
			case IUIReward.eRewardType.E_INSTANT_TICKET:
				if ( response[ "instantTicket" ] != null )
				{
					if ( mInstantTickets != response[ "instantTicket" ].AsInt )
					{
						LogManager.Instance.logOoS( ActionName, "instantTicket", mInstantTickets, response[ "instantTicket" ].AsInt );
						
						ret = false;
					}
				}
				break;
			case IUIReward.eRewardType.E_BOOK:
				if ( response[ "book" ] != null )
				{
					if ( mBooks != response[ "book" ].AsInt )
					{
						LogManager.Instance.logOoS( ActionName, "book", mBooks, response[ "book" ].AsInt );
						
						ret = false;
					}
				}
				break;
		}
		
		if ( (response[ "freebies" ] != null)
				&& ( response[ "freebies" ][ "lottery" ] != null ) )
		{
			// Milliseconds become whole seconds: 3,600,500 ms gives 3,600 s. A local 3,545 s is 55
			// apart and passes; 3,530 s is 70 apart and fails.
			int seconds = (int)( response[ "freebies" ][ "lottery" ].AsDouble * 0.001 );
			if ( Mathf.Abs( seconds - mTotalSeconds ) > 60 )
			{
				LogManager.Instance.logOoS( ActionName, "freebies gatcha", Mathf.Abs( seconds - mTotalSeconds ), "<60" );
				
				ret = false;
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
	
	public override JSONClass getData()
	{		
		// Sends the prize type in its string form together with the amount.
		return new JSONClass() { { "reward", new JSONData( IUIReward.rewardTypeEnumToStr( mReward ) ) }, { "amount", new JSONData( mAmount ) } };
	}
}
