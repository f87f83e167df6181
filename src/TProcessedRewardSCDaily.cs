/*
 * Holds a processed daily soft-currency reward. Type is E_SC_DAILY, TID reuses the soft-currency
 * text ID, and clone() copies the amount.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardSCDaily : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardSCDaily() { }
	public TProcessedRewardSCDaily(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_SC_DAILY;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		// The flag is always true, whatever the amount.
		get{return Currency.fullTID(Currency.eType.E_SOFT,true);}
	}
	
	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			// No JSON node is produced; anything reading Node receives null.
			return null;
		}
	}
	
	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		// Built with the private constructor, so the amount is copied rather than passed in.
		TProcessedRewardSCDaily ret=new TProcessedRewardSCDaily();
		ret.mAmount=mAmount;
		return ret;
	}
}
