/// <summary>
/// Abstract base for rewards with an amount and a duration, which only subclasses can set.
/// </summary>
public abstract class IDailyReward
{
	protected int mAmount;
	protected int mDuration;

	protected IDailyReward()
	{

	}

	public int Amount
	{
		get{ return mAmount;}
	}

	public int Duration
	{
		get{ return mDuration;}
	}
	
	public abstract IUIReward.eRewardType Type
	{
		get;
	}
}
