/*
 * Holds a processed rune reward made of a sku and an optional generated ID. TID looks the rune and
 * its type up in RuneManager, Node writes type, sku and id, and clone() keeps the sku, ID and
 * amount.
 */
using UnityEngine;
using SimpleJSON;

public class TProcessedRewardRune : IProcessedReward
{
	string mSku=string.Empty;
	/// <summary>
	/// Stays -1 unless the constructor is asked to generate an ID.
	/// </summary>
	int mID=-1;
	
	//*************************************************************************
	// CONSTRUCTOR
	//*************************************************************************
	private TProcessedRewardRune() { }
	public TProcessedRewardRune(string _sku,bool _generateID)
	{
		mSku=_sku;
		// Every rune reward counts as a single item.
		mAmount=1;
		if(_generateID)
		{
			// The ID comes from IDManager under the E_RUNES key; passing false leaves mID at -1.
			mID=IDManager.Instance.generateNewID(IDManager.eKeyType.E_RUNES);
		}
	}

	//-------------------------------------------------------------------------
	public override IUIReward.eRewardType Type
	{
		get{return IUIReward.eRewardType.E_RUNE;}
	}

	//-------------------------------------------------------------------------
	public string Sku
	{
		get{return mSku;}
	}

	//-------------------------------------------------------------------------
	public int ID
	{
		get{return mID;}
	}

	//-------------------------------------------------------------------------
	public override string TID
	{
		get
		{
			// Returns an empty string if getRune or getType returns null. Otherwise the text is
			// the fixed prefix, a tilde and the type name.
			RuneManager.TRune rune=    RuneManager.Instance.getRune(mSku);
			if (rune!=null)
			{
				RuneManager.TRuneType type	=  RuneManager.Instance.getType(rune.TypeSku);
				if(type!=null)
				{
					return "PID_TYPE_GLYPH~"+type.Name;
				}
			}
			return string.Empty;
		}
	}

	//-------------------------------------------------------------------------
	public override JSONClass Node
	{
		get
		{
			JSONClass node= new JSONClass();
			node["type"]=new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			node["sku"]=new JSONData(mSku);
			node["id"]=new JSONData(mID);
			return node;
		}
	}

	//-------------------------------------------------------------------------
	public override IProcessedReward clone()
	{
		// The private constructor is used so that building the copy does not draw a fresh ID from
		// IDManager.
		TProcessedRewardRune ret=new TProcessedRewardRune();
		ret.mSku=mSku;
		// The clone copies the ID and generates no new one.
		ret.mID=mID;
		ret.mAmount=mAmount;
		return ret;
	}
}
