/*
 * Resolved daily energy reward. It shares the full energy currency TID with the plain energy
 * reward but has no JSON form.
 */
using SimpleJSON;

public class TProcessedRewardEnergyDaily : IProcessedReward
{
	private TProcessedRewardEnergyDaily()
	{

	}
	
	public TProcessedRewardEnergyDaily( int _amount)
	{
		mAmount = _amount;
	}

	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_ENERGY_DAILY;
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
			// Always null, unlike TProcessedRewardEnergy; anything reading Node must allow for
			// null here.
			return null;
		}
	}

	public override IProcessedReward clone()
	{
		TProcessedRewardEnergyDaily item = new TProcessedRewardEnergyDaily();
		item.mAmount = mAmount;
		return item;
	}
}
