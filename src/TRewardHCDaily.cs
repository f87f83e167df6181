/// <summary>
/// Daily hard-currency reward template holding an amount and a duration, with type E_HC_DAILY.
/// </summary>
public class TRewardHCDaily : IDailyReward
{
	private TRewardHCDaily()
	{
		
	}
	
	public TRewardHCDaily( int _amount, int _duration)
	{
		mAmount = _amount;
		mDuration = _duration;
	}
	
	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_HC_DAILY;
		}
	}
}
