/*
 * Holds a processed hard-currency reward of a fixed amount. Type is E_HC, TID asks Currency for
 * the hard-currency text ID, Node writes type and quantity as JSON, and clone() copies the amount.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardHC : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardHC() { }
	public TProcessedRewardHC(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_HC;}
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
			JSONClass node= new JSONClass();
			// The type string comes from IUIReward.rewardTypeEnumToStr applied to Type, so it
			// follows E_HC rather than a literal.
			node["type"]=new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			node["quantity"]=new JSONData(mAmount);
			return node;
		}
	}
	
	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		// Builds the copy through the private parameterless constructor and then copies mAmount,
		// so the clone carries the same amount as a separate object.
		TProcessedRewardHC ret=new TProcessedRewardHC();
		ret.mAmount=mAmount;
		return ret;
	}
}
