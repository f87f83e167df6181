/*
 * Holds a processed ranking-point reward, with a text ID that depends on the amount, a
 * type-and-quantity JSON node and a clone that copies the amount.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardRankingPoint : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardRankingPoint() { }
	public TProcessedRewardRankingPoint(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_RANKING_POINT;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		// The second argument is mAmount!=1, so an amount of exactly 1 passes false and any other
		// amount, 0 included, passes true.
		get{return Currency.fullTID(Currency.eType.E_RANKING_POINT,(mAmount!=1));}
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
		// The private constructor sets nothing, so mAmount is copied by hand.
		TProcessedRewardRankingPoint ret=new TProcessedRewardRankingPoint();
		ret.mAmount=mAmount;
		return ret;
	}
}
