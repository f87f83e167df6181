/// <summary>
/// Abstract base for rewards with a publicly settable amount and a subclass-defined type.
/// </summary>
public abstract class IVictoryDefeatReward
{
	protected int mAmount;

	public int Amount
	{
		get{ return mAmount;}
		set{ mAmount = value;}
	}

	protected IVictoryDefeatReward()
	{

	}

	public abstract IUIReward.eRewardType Type
	{
		get;
	}
}
