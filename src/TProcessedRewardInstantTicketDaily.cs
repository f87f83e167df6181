/*
 * Holds a processed daily instant-ticket reward. Type is E_INSTANT_TICKET_DAILY, TID uses the
 * tickets currency text ID, and clone() copies the amount into a fresh instance.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardInstantTicketDaily : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardInstantTicketDaily() { }
	public TProcessedRewardInstantTicketDaily(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_INSTANT_TICKET_DAILY;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		get{return Currency.fullTID(Currency.eType.E_TICKETS,true);}
	}
	
	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			// Returns null rather than a node, so this reward adds no JSON, and any caller that
			// serialises rewards must skip or handle null.
			return null;
		}
	}
	
	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		TProcessedRewardInstantTicketDaily ret=new TProcessedRewardInstantTicketDaily();
		ret.mAmount=mAmount;
		return ret;
	}
}
