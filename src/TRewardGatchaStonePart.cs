/// <summary>
/// Gatcha stone-part reward template identified by sku, with an amount and a probability, all set
/// by its public constructor.
/// </summary>
public class TRewardGatchaStonePart : IAmountReward
{
	private string mSku;

	private TRewardGatchaStonePart()
	{
		
	}

	public TRewardGatchaStonePart( string _sku, int _amount, float _probability )
	{
		mProbability = _probability;
		mAmount = _amount;
		mSku = _sku;
	}

	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_GATCHA_STONE_PART;
		}
	}

	public string Sku
	{
		get
		{
			return mSku;
		}
	}
}
