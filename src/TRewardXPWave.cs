/*
 * Defines an experience reward entry with a float amount and an int wave number, typed E_XP_WAVE,
 * and exposes both through read-only properties.
 */
using UnityEngine;
using SimpleJSON;


public class TRewardXPWave : IVictoryDefeatReward
{
	private int mWave;
	/// <summary>
	/// The float amount is kept here, not in an inherited field, and AmountXP returns it unchanged.
	/// </summary>
	float mAmountXP;


	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardXPWave() { }
	public TRewardXPWave(float _amount,int _wave)
	{
		mAmountXP=_amount;
		mWave=_wave;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_XP_WAVE;}
	}
	
	//-----------------------------------------------------------
	public int Wave
	{
		get{return mWave;}
	}
	
	//-----------------------------------------------------------
	public float AmountXP
	{
		get{return mAmountXP;}
	}

}
