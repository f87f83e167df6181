/*
 * Resolved energy reward holding an amount. Its text ID is the full energy currency TID, and its
 * node carries the type name "energy" and the quantity.
 */
using SimpleJSON;

public class TProcessedRewardEnergy : IProcessedReward
{
	private TProcessedRewardEnergy()
	{

	}

	public TProcessedRewardEnergy( int _amount)
	{
		mAmount = _amount;
	}

	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_ENERGY;
		}
	}

	public override string TID
	{
		get
		{
			return Currency.fullTID(Currency.eType.E_ENERGY, true);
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
		// Goes through the private constructor so only the amount is copied. Later changes to
		// either object's Amount do not affect the other.
		TProcessedRewardEnergy item = new TProcessedRewardEnergy();
		item.mAmount = mAmount;
		return item;
	}
}
