/// <summary>
/// Hard-currency reward template holding an amount and a probability, with type E_HC.
/// </summary>
public class TRewardHC : IAmountReward 
{
	private TRewardHC()
	{

	}
	
	public TRewardHC( int _amount, float _probability)
	{
		mAmount = _amount;
		mProbability = _probability;
	}
	
	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_HC;
		}
	}
}
