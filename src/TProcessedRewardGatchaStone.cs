using SimpleJSON;

/// <summary>
/// Resolved gatcha stone reward identified by sku with an amount. Its constructor takes the amount
/// first and the sku second, the reverse of TRewardGatchaStone.
/// </summary>
public class TProcessedRewardGatchaStone : IProcessedReward
{
	private string mSku = string.Empty;
	
	private TProcessedRewardGatchaStone()
	{
		
	}
	
	public TProcessedRewardGatchaStone( int _amount, string _sku)
	{
		mSku = _sku;
		mAmount = _amount;
	}
	
	public override IUIReward.eRewardType Type
	{
		get { return IUIReward.eRewardType.E_GATCHA_STONE;}
	}
	
	public string Sku
	{
		get{ return mSku;}
	}
	
	public override string TID
	{
		get
		{
			// Fetches the stone by sku and maps its StoneType to the text ID, so stones of equal
			// type share a TID.
			return GatchaManager.getGatchaStoneTIDForSize(GatchaManager.Instance.getStone(mSku).StoneType); 
		}
	}
	
	public override JSONClass Node
	{
		get
		{
			// Always null for stones.
			return null;
		}
	}
	
	public override IProcessedReward clone()
	{
		TProcessedRewardGatchaStone item = new TProcessedRewardGatchaStone();
		item.mSku = mSku;
		item.mAmount = mAmount;
		return item;
	}
}
