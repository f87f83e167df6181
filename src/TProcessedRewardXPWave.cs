/*
 * Holds a processed experience reward with a wave number. TID is the constant TID_XP, Amount is
 * writable, Node writes type, quantity and waveNumber, and clone() copies both the amount and the
 * wave.
 */
using UnityEngine;
using SimpleJSON;


public class TProcessedRewardXPWave : IProcessedReward
{
	/// <summary>
	/// Only the constructor and clone() set this field, and no property exposes it.
	/// </summary>
	private int mWave;
	
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardXPWave() { }
	public TProcessedRewardXPWave(int _amount, int _wave)
	{
		mAmount=_amount;
		mWave=_wave;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_XP_WAVE;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		get{return "TID_XP";}
	}

	//-----------------------------------------------------------
	public int Amount
	{
		get{return (int)mAmount;}
		set{mAmount=value;}
	}

	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			JSONClass node= new JSONClass();
			node["type"]=new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			node["quantity"]=new JSONData(mAmount);
			// The key name waveNumber is the same one the soft-currency wave reward writes.
			node["waveNumber"]=new JSONData(mWave);
			return node;
		}
	}
	
	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		TProcessedRewardXPWave ret=new TProcessedRewardXPWave();
		ret.mAmount=mAmount;
		// The wave is copied along with the amount, so the clone serialises the same waveNumber.
		ret.mWave=mWave;
		return ret;
	}
}
