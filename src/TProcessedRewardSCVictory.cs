/*
 * Holds a processed soft-currency reward that reports E_SC_VICTORY, with the soft-currency text
 * ID, a JSON node of type and quantity, and a clone that copies the amount.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardSCVictory : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardSCVictory() { }
	public TProcessedRewardSCVictory(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_SC_VICTORY;}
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
			JSONClass node= new JSONClass();
			// The type string comes from E_SC_VICTORY, which is how a reader of this node tells it
			// apart from the other soft-currency rewards that share the same TID.
			node["type"]=new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			node["quantity"]=new JSONData(mAmount);
			return node;
		}
	}

	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		TProcessedRewardSCVictory ret=new TProcessedRewardSCVictory();
		ret.mAmount=mAmount;
		return ret;
	}
}
