/*
 * Resolved evolution-item reward identified by sku with an amount. The node carries the type name
 * "evolutionItem", the sku and the quantity.
 */
using SimpleJSON;

public class TProcessedRewardEvolutionItem : IProcessedReward
{
	private string mSku = string.Empty;

	private TProcessedRewardEvolutionItem()
	{

	}
	
	public TProcessedRewardEvolutionItem( string _sku, int _amount)
	{
		mSku = _sku;
		mAmount = _amount;
	}

	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_EVOLUTION_ITEM;
		}
	}

	public string Sku
	{
		get
		{
			return mSku;
		}
	}

	public override string TID
	{
		get
		{
			// Looks up both the item's type and its size from the sku in EvolveItemsManager, then
			// passes that pair to getTIDByTypeAndSize. Two items of the same type and size
			// therefore share a text ID.
			return EvolveItemsManager.getTIDByTypeAndSize(EvolveItemsManager.Instance.getTypeBySku(mSku), EvolveItemsManager.Instance.getSizeBySku(mSku));
		}
	}

	public override JSONClass Node
	{
		get
		{
			JSONClass item = new JSONClass();
			item["type"] = new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			item["sku"] = new JSONData(mSku);
			item["quantity"] = new JSONData(mAmount );
			return item;
		}
	}

	public override IProcessedReward clone()
	{
		// Copies sku and amount field by field through the private constructor.
		TProcessedRewardEvolutionItem item = new TProcessedRewardEvolutionItem();
		item.mSku = mSku;
		item.mAmount = mAmount;
		return item;
	}
}
