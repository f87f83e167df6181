/*
 * Defines a ranking-point reward entry with an amount and a probability, typed E_RANKING_POINT.
 */
using UnityEngine;
using SimpleJSON;

public class TRewardRankingPoint : IAmountReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardRankingPoint() { }
	public TRewardRankingPoint(int _amount,float _probability)
	{
		mAmount=_amount;
		// The float probability is kept next to the int amount in inherited fields.
		mProbability=_probability;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_RANKING_POINT;}
	}
}
