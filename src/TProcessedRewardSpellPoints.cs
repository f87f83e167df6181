/*
 * Holds a processed spell-point reward. Type is E_SPELL_POINT, TID depends on whether the amount
 * is exactly 1, Node returns null, and clone() copies the amount.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardSpellPoints : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardSpellPoints() { }
	public TProcessedRewardSpellPoints(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_SPELL_POINT;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		// An amount of 1 passes false to fullTID; any other amount, 0 included, passes true.
		get{return Currency.fullTID(Currency.eType.E_SPELL_POINTS,(mAmount!=1));}
	}
	
	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			// No JSON node is built for spell points.
			return null;
		}
	}
	
	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		TProcessedRewardSpellPoints ret=new TProcessedRewardSpellPoints();
		ret.mAmount=mAmount;
		return ret;
	}
}
