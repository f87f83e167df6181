/*
 * Defines a soft-currency reward entry with an amount and a wave number, typed E_SC_WAVE; the Wave
 * property reads the wave number.
 */
using UnityEngine;
using SimpleJSON;

public class TRewardSCWave : IVictoryDefeatReward
{
	/// <summary>
	/// Set once by the public constructor; the class has no setter for it.
	/// </summary>
	private int mWave;
	
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardSCWave() { }
	public TRewardSCWave(int _amount,int _wave)
	{
		mAmount=_amount;
		mWave=_wave;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_SC_WAVE;}
	}
	
	//-----------------------------------------------------------
	public int Wave
	{
		get{return mWave;}
	}
}
