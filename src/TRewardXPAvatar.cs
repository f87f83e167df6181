/*
 * Defines an avatar experience reward entry that holds only an amount, typed E_XP_AVATAR.
 */
using UnityEngine;


public class TRewardXPAvatar : IAmountReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardXPAvatar() { }
	public TRewardXPAvatar(int _amount)
	{
		// No probability is set; the constructor writes only the inherited amount field.
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_XP_AVATAR;}
	}
}
