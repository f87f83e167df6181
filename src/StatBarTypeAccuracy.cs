/// <summary>
/// Stat bar of CreatureData.eStatType.accuracy.
/// </summary>
public class StatBarTypeAccuracy : IStatBarType
{
	public StatBarTypeAccuracy(eStatBarType _type)
	{
		mBarType = _type;
	}

	public override CreatureData.eStatType Stat
	{
		get { return CreatureData.eStatType.accuracy; }
	}
}
