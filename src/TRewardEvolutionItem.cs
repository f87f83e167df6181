/// <summary>
/// Evolution-item reward template given by a pattern sku and a probability; it keeps the default
/// RollMax of 100.
/// </summary>
public class TRewardEvolutionItem : IPatternReward
{
	private TRewardEvolutionItem()
	{
		
	}
	
	public TRewardEvolutionItem(string _patternSku, float _probability)
	{
		mPatternSku = _patternSku;
		mProbability = _probability;
	}
	
	public override IUIReward.eRewardType Type
	{
		get
		{
			return IUIReward.eRewardType.E_EVOLUTION_ITEM;
		}
	}
}
