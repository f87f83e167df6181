/*
 * Holds a processed soft-currency reward that carries a wave number as well as its amount. Node
 * writes type, quantity and waveNumber, and clone() copies both fields.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardSCWave : IProcessedReward
{
	/// <summary>
	/// The wave number is given at construction. This class has no getter for it, and only Node and
	/// clone() read it.
	/// </summary>
	private int mWave;
	
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardSCWave() { }
	public TProcessedRewardSCWave(int _amount, int _wave)
	{
		mAmount=_amount;
		mWave=_wave;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_SC_WAVE;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		get{return Currency.fullTID(Currency.eType.E_SOFT,true);}
	}
	
	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			JSONClass node= new JSONClass();
			node["type"]=new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			node["quantity"]=new JSONData(mAmount);
			// For example, amount 50 and wave 3 give quantity 50 and waveNumber 3 next to the type
			// string.
			node["waveNumber"]=new JSONData(mWave);
			return node;
		}
	}

	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		TProcessedRewardSCWave ret=new TProcessedRewardSCWave();
		ret.mAmount=mAmount;
		ret.mWave=mWave;
		return ret;
	}
}
