/*
 * Holds a processed daily hard-currency reward. Type is E_HC_DAILY, TID is the same hard-currency
 * text ID the plain hard-currency reward uses, and clone() copies the amount.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardHCDaily : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardHCDaily() { }
	public TProcessedRewardHCDaily(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_HC_DAILY;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		get{return Currency.fullTID(Currency.eType.E_HARD,true);}
	}
	
	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			// No JSON node is built for this reward type, so callers reading Node get null and
			// must handle that.
			return null;
		}
	}
	
	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		TProcessedRewardHCDaily ret=new TProcessedRewardHCDaily();
		ret.mAmount=mAmount;
		return ret;
	}
}
