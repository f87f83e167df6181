/*
 * Resolved gatcha chest reward identified by sku with an amount. Unlike TRewardGatchaChest, its
 * constructor takes the amount first and the sku second.
 */
using SimpleJSON;

public class TProcessedRewardGatchaChest : IProcessedReward
{
	private string mSku = string.Empty;
	
	private TProcessedRewardGatchaChest()
	{

	}

	public TProcessedRewardGatchaChest( int _amount, string _sku)
	{
		mSku = _sku;
		mAmount = _amount;
	}

	public override IUIReward.eRewardType Type
	{
		get { return IUIReward.eRewardType.E_GATCHA_CHEST;}
	}
	
	public string Sku
	{
		get{ return mSku;}
	}

	public override string TID
	{
		get
		{
			// Fetches the chest by sku and maps its ChestType to the text ID, so the TID depends
			// on the chest's size and not on the sku itself.
			return GatchaManager.getGatchaChestTIDForSize(GatchaManager.Instance.getChest(mSku).ChestType);
		}
	}

	public override JSONClass Node
	{
		get
		{
			// Always null for chests.
			return null;
		}
	}

	public override IProcessedReward clone()
	{
		TProcessedRewardGatchaChest item = new TProcessedRewardGatchaChest();
		item.mSku = mSku;
		item.mAmount = mAmount;
		return item;
	}
}
