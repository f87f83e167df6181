/*
 * Holds a processed potion reward with an amount and a size. TID is looked up by size through
 * PotionsManager, Node writes type, quantity and a size word, and clone() copies both fields.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardPotion: IProcessedReward
{
	/// <summary>
	/// Set at construction; it drives both TID and the size key in Node.
	/// </summary>
	private PotionsManager.eSize mSize;
	
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardPotion() { }
	public TProcessedRewardPotion(int _amount,PotionsManager.eSize _size)
	{
		mAmount=_amount;
		mSize=_size;
	}
	
	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_POTION;}
	}
	
	//-------------------------------------------------------------------------
	public override string TID
	{
		get{return PotionsManager.getFullTIDForSize(mSize,true);}
	}
	
	//-------------------------------------------------------------------------
	public PotionsManager.eSize Size
	{
		get{return mSize;}
	}
	
	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			JSONClass node= new JSONClass();
			node["type"]=new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			node["quantity"]=new JSONData(mAmount);
			// Maps each of the three known sizes to a lowercase word. An eSize value outside these
			// cases leaves the node with no size key.
			switch(mSize)
			{
			case PotionsManager.eSize.E_BIG:
				node["size"]=new JSONData("big");
				break;
			case PotionsManager.eSize.E_MEDIUM:
				node["size"]=new JSONData("medium");
				break;
			case PotionsManager.eSize.E_SMALL:
				node["size"]=new JSONData("small");
				break;
			}
			return node;
		}
	}
	
	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		TProcessedRewardPotion ret=new TProcessedRewardPotion();
		ret.mAmount=mAmount;
		// The size must be copied as well; otherwise the clone would keep the field's default enum
		// value.
		ret.mSize=mSize;
		return ret;
	}
}
