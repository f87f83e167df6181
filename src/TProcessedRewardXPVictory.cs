/*
 * Holds a processed experience reward that reports E_XP_VICTORY, with the constant TID_XP text ID,
 * a writable Amount, a JSON node of type and quantity, and a clone that copies the amount.
 */
using UnityEngine;
using SimpleJSON;


public class TProcessedRewardXPVictory : IProcessedReward
{
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardXPVictory() { }
	public TProcessedRewardXPVictory(int _amount)
	{
		mAmount=_amount;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_XP_VICTORY;}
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
		// Changing Amount after construction changes the quantity that later reads of Node write.
		set{mAmount=value;}
	}

	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			JSONClass node= new JSONClass();
			// Unlike the plain and avatar experience rewards, this one does serialise, keyed by
			// its E_XP_VICTORY type string.
			node["type"]=new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			node["quantity"]=new JSONData(mAmount);
			return node;
		}
	}

	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		TProcessedRewardXPVictory ret=new TProcessedRewardXPVictory();
		ret.mAmount=mAmount;
		return ret;
	}
}
