/*
 * Defines a daily instant-ticket reward entry that holds an amount and a duration, with
 * E_INSTANT_TICKET_DAILY as its type.
 */
using UnityEngine;
using SimpleJSON;

public class TRewardInstantTicketDaily : IDailyReward
{	
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardInstantTicketDaily(){}
	public TRewardInstantTicketDaily(int _amount,int _duration)
	{
		mAmount=_amount;
		// The duration is an int, unlike the float probability that the amount-based rewards take.
		mDuration=_duration;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_INSTANT_TICKET_DAILY;}
	}
}
