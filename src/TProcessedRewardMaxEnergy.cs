/*
 * Resolved reward that grants the avatar's maximum refill energy, read when the object is built.
 */
using SimpleJSON;

public class TProcessedRewardMaxEnergy : IProcessedReward
{
	public TProcessedRewardMaxEnergy()
	{
		// Taken from AvatarManager at construction, so later changes to the maximum do not reach
		// an existing object.
		mAmount = (int)AvatarManager.Instance.MaxRefillEnergy;
	}

	
	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_ENERGY_MAX;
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
			// rewardTypeEnumToStr has no name for E_ENERGY_MAX, so this type field is an empty
			// string.
			item["type"] = new JSONData(IUIReward.rewardTypeEnumToStr(Type));
			item["quantity"] = new JSONData(mAmount );
			return item;
		}
	}

	public override IProcessedReward clone()
	{
		// Runs the public constructor again, which re-reads the current maximum; the copy does not
		// keep an Amount set on the original.
		TProcessedRewardMaxEnergy item = new TProcessedRewardMaxEnergy();
		return item;
	}
}
