/*
 * Holds a processed pass-point reward whose text ID depends on the amount, with a
 * type-and-quantity JSON node and a clone that copies the amount.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardPassPoint : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardPassPoint() { }
	public TProcessedRewardPassPoint(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_PASS_POINT;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		// The flag is false only when the amount is exactly 1. For example, 1 passes false, while
		// 0, 3 or -2 pass true.
		get{return Currency.fullTID(Currency.eType.E_PASS_POINT,(mAmount!=1));}
	}
	
	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			JSONClass node= new JSONClass();
			// Type and quantity are the only keys written, and the type here is always
			// E_PASS_POINT.
			node["type"]=new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			node["quantity"]=new JSONData(mAmount);
			return node;
		}
	}
	
	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		TProcessedRewardPassPoint ret=new TProcessedRewardPassPoint();
		ret.mAmount=mAmount;
		return ret;
	}
}
