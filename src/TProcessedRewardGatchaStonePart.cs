using SimpleJSON;

/// <summary>
/// Resolved gatcha stone-part reward identified by sku with an amount. Unlike chests and stones, it
/// has a JSON form.
/// </summary>
public class TProcessedRewardGatchaStonePart : IProcessedReward
{
	private string mSku = string.Empty;

	private TProcessedRewardGatchaStonePart()
	{

	}

	public TProcessedRewardGatchaStonePart( int _amount, string _sku)
	{
		mSku = _sku;
		mAmount = _amount;
	}

	public override IUIReward.eRewardType Type
	{
		get { return IUIReward.eRewardType.E_GATCHA_STONE_PART;}
	}

	public string Sku
	{
		get{ return mSku;}
	}

	public override string TID
	{
		get
		{
			// Fetches the part by sku and maps its StonePartType to the text ID.
			return GatchaManager.getGatchaStonePartTIDForSize(GatchaManager.Instance.getStonePart(mSku).StonePartType);
		}
	}

	public override JSONClass Node
	{
		get
		{
			// Carries the type name "gatchaStonePart", the quantity and the sku, so a reader can
			// tell which part was granted.
			JSONClass item = new JSONClass();
			item["type"] = new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			item["quantity"] = new JSONData(mAmount);
			item["sku"] = new JSONData(mSku);
			return item;
		}
	}

	public override IProcessedReward clone()
	{
		// Copies sku and amount field by field through the private constructor.
		TProcessedRewardGatchaStonePart item = new TProcessedRewardGatchaStonePart();
		item.mSku = mSku;
		item.mAmount = mAmount;
		return item;
	}
}
