/*
 * Defines a soft-currency reward entry with an amount and a probability, typed E_SC.
 */
using UnityEngine;
using SimpleJSON;

public class TRewardSC : IAmountReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardSC() { }
	public TRewardSC(int _amount,float _probability)
	{
		mAmount=_amount;
		// Both arguments are stored in inherited fields exactly as passed in.
		mProbability=_probability;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_SC;}
	}
}
