/// <summary>
/// Energy reward template holding an amount and a probability, with type E_ENERGY.
/// </summary>
public class TRewardEnergy : IAmountReward
{
	private TRewardEnergy()
	{

	}
	
	public TRewardEnergy( int _amount, float _probability)
	{
		mAmount = _amount;
		mProbability = _probability;
	}
	
	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_ENERGY;
		}
	}
}
