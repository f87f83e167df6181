/*
 * Defines a pass-point reward entry with an amount and a probability, typed E_PASS_POINT.
 */
using UnityEngine;
using SimpleJSON;

public class TRewardPassPoint : IAmountReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardPassPoint() { }
	public TRewardPassPoint(int _amount,float _probability)
	{
		mAmount=_amount;
		// Both values go into inherited fields; this class adds only its Type.
		mProbability=_probability;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_PASS_POINT;}
	}
}
