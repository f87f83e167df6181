/// <summary>
/// Abstract base for rewards given by a pattern sku and a probability, with an overridable RollMax.
/// </summary>
public abstract class IPatternReward
{
	protected string mPatternSku = string.Empty;
	protected float mProbability;

	protected IPatternReward()
	{
	
	}
	
	public abstract IUIReward.eRewardType Type
	{
		get;
	}
	
	public string Pattern
	{
		get{ return mPatternSku;}
	}
	
	public float Probability
	{
		get{ return mProbability;}
	}

	/// <summary>
	/// Defaults to 100; TRewardCreature overrides it to return 1000.
	/// </summary>
	public virtual int RollMax
	{
		get{ return 100; }
	}
}
