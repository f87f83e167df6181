/// <summary>
/// Max-energy reward template whose constructor sets neither amount nor probability.
/// </summary>
public class TRewardMaxEnergy : IAmountReward
{
	public TRewardMaxEnergy(){}

	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_ENERGY_MAX;
		}
	}
}
