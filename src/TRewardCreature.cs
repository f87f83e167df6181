/// <summary>
/// Creature reward template given by a pattern sku and a probability; it raises RollMax from the
/// default 100 to 1000.
/// </summary>
public class TRewardCreature : IPatternReward
{
	private TRewardCreature()
	{
		
	}
	
	public TRewardCreature(string _patternSku, float _probability)
	{
		mPatternSku = _patternSku;
		mProbability = _probability;
	}
	
	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_CREATURE;
		}
	}

	public override int RollMax
	{
		get
		{
			return 1000;
		}
	}
}
