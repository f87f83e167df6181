/// <summary>
/// Abstract base for rewards with an integer amount and a float probability, which only subclasses
/// can set.
/// </summary>
public abstract class IAmountReward
{
	protected int mAmount;
	protected float mProbability;
	
	protected IAmountReward()
	{
		
	}
	
	public abstract IUIReward.eRewardType Type
	{
		get;
	}
	
	public int Amount
	{
		get{ return mAmount;}
	}
	
	public float Probability
	{
		get{ return mProbability;}
	}
}
