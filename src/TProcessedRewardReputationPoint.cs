/*
 * Holds a processed reputation-point reward. Type is E_REPUTATION_POINT, TID depends on whether
 * the amount is 1, Node holds type and quantity, and clone() copies the amount.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardReputationPoint : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardReputationPoint() { }
	public TProcessedRewardReputationPoint(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_REPUTATION_POINT;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		// For an amount of 1 the flag is false; for 2, 0 or a negative amount it is true.
		get{return Currency.fullTID(Currency.eType.E_REPUTATION_POINT,(mAmount!=1));}
	}
	
	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			// Each read builds a new JSONClass, so a caller may change the returned node without
			// touching this reward.
			JSONClass node= new JSONClass();
			node["type"]=new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			node["quantity"]=new JSONData(mAmount);
			return node;
		}
	}
	
	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		TProcessedRewardReputationPoint ret=new TProcessedRewardReputationPoint();
		ret.mAmount=mAmount;
		return ret;
	}
}
