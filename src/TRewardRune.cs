/*
 * Defines a rune reward entry by a pattern sku and a probability, typed E_RUNE.
 */
using UnityEngine;
using SimpleJSON;

public class TRewardRune : IPatternReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardRune() { }
	public TRewardRune(string _patternSku,float _probability)
	{
		// Unlike the processed rune reward, this class stores no rune sku and no ID.
		mPatternSku=_patternSku;
		mProbability=_probability;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_RUNE;}
	}
}
