/*
 * Defines a daily soft-currency reward entry with an amount and an int duration, typed E_SC_DAILY.
 */
using UnityEngine;
using SimpleJSON;

public class TRewardSCDaily : IDailyReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardSCDaily() { }
	public TRewardSCDaily(int _amount,int _duration)
	{
		mAmount=_amount;
		// The amount and the duration are both stored in inherited fields as passed in.
		mDuration=_duration;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_SC_DAILY;}
	}
}
