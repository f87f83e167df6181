/*
 * Reports the end of a PVP battle and checks its rewards through helpers inherited from the
 * playable region base. The constructor copies the rewards into the inherited mRewards list and
 * sends at once. The action always blocks, so the callback waits for the reply. Battles against
 * the player's own creatures skip the stats step and always pass the check.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ManagerGameFlowActionGameActionPVPBattleEnd : ManagerGameFlowActionGameActionPlayableRegionHelper
{
	Action mCallbackWhenDone;
	
	bool mSuccess;
	string mRewardsSku;
	bool mVersusMe;
	
	private ManagerGameFlowActionGameActionPVPBattleEnd ()
	{
	}
	public ManagerGameFlowActionGameActionPVPBattleEnd ( bool _success, string _rewardsSku, List< IProcessedReward > _rewards, string[] _creatures, Action _callbackWhenDone, bool _versusMe )
	{
		mCallbackWhenDone = _callbackWhenDone;
		mSuccess = _success;
		mRewardsSku = _rewardsSku;
		
		mVersusMe = _versusMe;
		
		// A new list holds the same reward objects, so later changes to the caller's list do not
		// change what is checked.
		mRewards = new List<IProcessedReward>();
		foreach( IProcessedReward r in _rewards )
		{
			mRewards.Add( r );
		}
			
		__sendAction();
	}
	
	public override string Status
	{
		get
		{
			return "Getting action (pvp battle end)";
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
			return IManagerGameFlowAction.eActionType.E_PVP_BATTLE_END;
		}
	}
	
	public override string ActionName
	{
		get
		{
			return "pvp/battle/end";
		}
	}	
	
	public override bool SendNow
	{
        get { return true; }
	}
	
	public override bool Block
	{
		get
		{
        	return true;
		}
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
		// Current stats are computed only against real opponents, the same case in which __check
		// compares rewards.
		if ( mVersusMe == false )
		{
			__calculateCurrentStats();
		}
	}
	
	protected override bool __check (string _response)
	{
		// If the battle involved my own creatures, it doesn't bring any rewards
		if ( mVersusMe == true )
		{
			return true;
		}
		
		return __checkRewards( _response );
	}
	
	protected override void __process (string _response)
	{
		if ( mVersusMe == false )
		{
		}
	}
	
	public override void onFinish ()
	{
	}
	
	public override JSONClass getData()
	{		
		// Only the outcome, the own-creatures flag and the rewards sku are sent; the reward list
		// is not.
		return new JSONClass() {{ "success", new JSONData( mSuccess ) }, { "versusMe", new JSONData( mVersusMe ) }, { "sku", new JSONData( mRewardsSku ) }};
	}
}
