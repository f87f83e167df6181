/*
 * Resolved reward for one creature, identified by a sku and an optional generated ID. The public
 * constructor fixes the amount at 1. The node reports type, sku and id but no quantity.
 */
using SimpleJSON;

public class TProcessedRewardCreature : IProcessedReward
{
	private string mSku = string.Empty;
	private int mID = -1;
	
	private TProcessedRewardCreature()
	{
		
	}
	
	public TProcessedRewardCreature( string _sku, bool _generateID)
	{
		mSku = _sku;
		mAmount = 1;
		// When no ID is requested, mID stays -1, and the node's id field carries -1.
		if(_generateID)
		{
			mID = IDManager.Instance.generateNewID(IDManager.eKeyType.E_CREATURES);
		}
	}

	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_CREATURE;
		}
	}

	public string Sku
	{
		get
		{
			return mSku;
		}
	}

	public int ID
	{
		get
		{
			return mID;
		}
	}
	public override string TID
	{
		get
		{
			// Returns the creature's NameTID when the sku is set and CreatureManager finds it.
			// Otherwise, including for a null or empty sku, it returns the plural creature text
			// ID.
			if(!string.IsNullOrEmpty(Sku))
			{
				CreatureData creature = CreatureManager.Instance.get(mSku);
				if( creature != null)
					return creature.NameTID;
			}
			return "TID_CREATURE_PLURAL";
		}
	}
	public override JSONClass Node
	{
		get
		{
			JSONClass item = new JSONClass();
			item["type"] = new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			item["sku"] = new JSONData(mSku);
			item["id"] = new JSONData( mID );
			return item;
		}
	}

	public override IProcessedReward clone()
	{
		// Copies the existing ID instead of generating a new one, so the copy and the original
		// report the same id.
		TProcessedRewardCreature item = new TProcessedRewardCreature();
		item.mSku = mSku;
		item.mAmount = mAmount;
		item.mID = mID;
		return item;
	}
}
