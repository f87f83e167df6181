/*
 * Defines an instant-ticket reward entry that holds an amount and a probability, with
 * E_INSTANT_TICKET as its type.
 */
using UnityEngine;
using SimpleJSON;

public class TRewardInstantTicket : IAmountReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardInstantTicket() { }
	public TRewardInstantTicket(int _amount,float _probability)
	{
		mAmount=_amount;
		// Both values are stored in inherited fields exactly as passed in.
		mProbability=_probability;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_INSTANT_TICKET;}
	}
}
