/*
 * Abstract base for a resolved reward. It holds an amount that callers can change, and subclasses
 * supply its type, a JSON node, a text ID and a copy of itself.
 */
using SimpleJSON;

public abstract class IProcessedReward
{
	protected int mAmount;
	
	protected IProcessedReward()
	{

	}
	
	public int Amount
	{
		get{ return mAmount;}
		set{ mAmount = value;}
	}

	public abstract IUIReward.eRewardType Type
	{
		get;
	}

	public abstract JSONClass Node
	{
		get;
	}

	public abstract string TID
	{
		get;
	}

	public abstract IProcessedReward clone();
}
