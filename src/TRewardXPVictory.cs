/*
 * Defines a victory experience reward entry, typed E_XP_VICTORY, whose float amount lives in its
 * own field and is read through AmountXP.
 */
using UnityEngine;

public class TRewardXPVictory : IVictoryDefeatReward
{
	/// <summary>
	/// Holds the float amount. This class never sets the inherited amount field.
	/// </summary>
	float mAmountXP;

	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardXPVictory() { }
	public TRewardXPVictory(float _amount)
	{
		mAmountXP=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_XP_VICTORY;}
	}

	//-------------------------------------------------------------------------
	public float AmountXP
	{
		get{return mAmountXP;}
	}

}
