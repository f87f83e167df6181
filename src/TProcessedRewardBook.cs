/*
 * Resolved book reward. Its text ID comes from EvolveItemsManager.getBookTID(true), and its node
 * holds the type name "book" and the quantity.
 */
using SimpleJSON;

public class TProcessedRewardBook : IProcessedReward
{
	private TProcessedRewardBook()
	{

	}
	
	public TProcessedRewardBook( int _amount)
	{
		mAmount = _amount;
	}

	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_BOOK;
		}
	}

	public override string TID
	{
		get
		{
			return EvolveItemsManager.getBookTID(true);
		}
	}
	public override JSONClass Node
	{
		get
		{
			JSONClass item = new JSONClass();
			item["type"] = new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			item["quantity"] = new JSONData(mAmount );
			return item;
		}
	}

	public override IProcessedReward clone()
	{
		// Uses the private constructor and copies the amount directly, so the copy is independent
		// of the original when Amount is changed later.
		TProcessedRewardBook item = new TProcessedRewardBook();
		item.mAmount = mAmount;
		return item;
	}
}
