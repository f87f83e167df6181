/*
 * Defines a soft-currency reward entry that holds just an amount, with no probability, typed
 * E_SC_VICTORY.
 */
using UnityEngine;


public class TRewardSCVictory : IVictoryDefeatReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardSCVictory() { }
	public TRewardSCVictory(int _amount)
	{
		// The amount goes into the inherited field, and nothing else is set.
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_SC_VICTORY;}
	}
}
