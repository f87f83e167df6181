/// <summary>
/// Gatcha chest reward template identified by sku with an amount. Its constructor takes no
/// probability and takes the sku before the amount.
/// </summary>
public class TRewardGatchaChest : IAmountReward 
{
	private int mAmount;
	private string mSku;

	private TRewardGatchaChest()
	{
	}
	
	public TRewardGatchaChest( string _sku, int _amount)
	{
		mAmount = _amount;
		mSku = _sku;
	}

	public override IUIReward.eRewardType Type
	{
		get{ return IUIReward.eRewardType.E_GATCHA_CHEST;}
	}

	public int Amount
	{
		get{ return mAmount; }
	}

	public string Sku
	{
		get
		{
			return mSku;
		}
	}
}
