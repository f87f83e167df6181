/*
 * Defines a reputation-point reward entry that holds an amount and a probability, typed
 * E_REPUTATION_POINT.
 */
using UnityEngine;
using SimpleJSON;

public class TRewardReputationPoint : IAmountReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardReputationPoint() { }
	/// <summary>
	/// The parameterless constructor is private, so this constructor is the only public way to
	/// build one.
	/// </summary>
	public TRewardReputationPoint(int _amount,float _probability)
	{
		mAmount=_amount;
		mProbability=_probability;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_REPUTATION_POINT;}
	}
}
