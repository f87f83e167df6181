/*
 * Holds a processed instant-ticket reward of a fixed amount, reporting E_INSTANT_TICKET, a tickets
 * text ID from Currency, a JSON node with type and quantity, and a clone that copies the amount.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardInstantTicket : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardInstantTicket() { }
	public TProcessedRewardInstantTicket(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_INSTANT_TICKET;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		// The flag passed to fullTID is true here whatever the amount, unlike the point rewards,
		// which pass mAmount!=1.
		get{return Currency.fullTID(Currency.eType.E_TICKETS,true);}
	}
	
	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			JSONClass node= new JSONClass();
			node["type"]=new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			node["quantity"]=new JSONData(mAmount);
			return node;
		}
	}
	
	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		// The copy is built with the private constructor, so only mAmount needs copying.
		TProcessedRewardInstantTicket ret=new TProcessedRewardInstantTicket();
		ret.mAmount=mAmount;
		return ret;
	}
}
