/*
 * Defines a potion reward entry by a pattern sku and a probability instead of a fixed amount,
 * typed E_POTION.
 */
using UnityEngine;
using SimpleJSON;

public class TRewardPotion : IPatternReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardPotion() { }
	public TRewardPotion(string _patternSku,float _probability)
	{
		// The pattern sku is stored as given; this class sets no size and no amount.
		mPatternSku=_patternSku;
		mProbability=_probability;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_POTION;}
	}
}
