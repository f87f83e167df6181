/*
 * Holds a processed experience reward with the fixed text ID TID_XP, a read-write Amount, no JSON
 * node, and a clone that copies the amount.
 */
using UnityEngine;
using SimpleJSON;


public class TProcessedRewardXP : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardXP() { }
	public TProcessedRewardXP(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_XP;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		// The text ID is a constant and does not change with the amount.
		get{return "TID_XP";}
	}
	
	//-----------------------------------------------------------
	public int Amount
	{
		get{return (int)mAmount;}
		// Amount is writable, so it can change after construction; the getter casts mAmount to int
		// on the way out.
		set{mAmount=value;}
	}
	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			return null;
		}
	}
	
	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		TProcessedRewardXP ret=new TProcessedRewardXP();
		ret.mAmount=mAmount;
		return ret;
	}
}
