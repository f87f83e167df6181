/*
 * Holds a processed soft-currency reward. Type is E_SC, TID is the soft-currency text ID from
 * Currency, and clone() copies the amount.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardSC : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardSC() { }
	public TProcessedRewardSC(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_SC;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		get{return Currency.fullTID(Currency.eType.E_SOFT,true);}
	}
	
	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			// Node is null for this type, so it writes no JSON, even though the victory and wave
			// soft-currency rewards do.
			return null;
		}
	}
	
	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		TProcessedRewardSC ret=new TProcessedRewardSC();
		ret.mAmount=mAmount;
		return ret;
	}
}
