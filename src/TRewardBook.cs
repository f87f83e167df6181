/// <summary>
/// Book reward template holding an amount and a probability, with type E_BOOK.
/// </summary>
public class TRewardBook : IAmountReward
{
	private TRewardBook()
	{
		
	}
	
	public TRewardBook( int _amount, float _probability)
	{
		mAmount = _amount;
		mProbability = _probability;
	}
	
	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_BOOK;
		}
	}
}
