/*
 * Holds a processed avatar experience reward that reports E_XP_AVATAR, with the same constant
 * TID_XP text ID, a writable Amount, a null Node and a clone that copies the amount.
 */
using UnityEngine;
using SimpleJSON;


public class TProcessedRewardXPAvatar : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardXPAvatar() { }
	public TProcessedRewardXPAvatar(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_XP_AVATAR;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		get{return "TID_XP";}
	}

	//-----------------------------------------------------------
	public int Amount
	{
		get{return (int)mAmount;}
		// The setter writes straight to mAmount, so a clone taken earlier keeps the old value.
		set{mAmount=value;}
	}

	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			// This type produces no JSON node.
			return null;
		}
	}

	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		// The private constructor is used, so mAmount is the only field to set.
		TProcessedRewardXPAvatar ret=new TProcessedRewardXPAvatar();
		ret.mAmount=mAmount;
		return ret;
	}
}
