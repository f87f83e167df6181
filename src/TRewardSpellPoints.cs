/*
 * Defines a spell-point reward entry that holds only an amount, typed E_SPELL_POINT; its
 * constructor takes no probability.
 */
using UnityEngine;
using SimpleJSON;

public class TRewardSpellPoints : IAmountReward
{
	/// <summary>
	/// Declared in this class itself: the constructor writes it and Amount reads it.
	/// </summary>
	int mAmount;

	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TRewardSpellPoints() { }
	public TRewardSpellPoints(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_SPELL_POINT;}
	}
	
	//-------------------------------------------------------------------------
	public int Amount
	{
		get{return mAmount;}
	}
}
