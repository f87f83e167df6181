/// <summary>
/// Daily energy reward template holding an amount and a duration, with type E_ENERGY_DAILY.
/// </summary>
public class TRewardEnergyDaily : IDailyReward
{
	private TRewardEnergyDaily()
	{

	}

	public TRewardEnergyDaily( int _amount, int _duration)
	{
		mAmount = _amount;
		mDuration = _duration;
	}
	
	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_ENERGY_DAILY;
		}
	}
}
