/// <summary>
/// Stat bar of CreatureData.eStatType.resistance.
/// </summary>
public class StatBarTypeResistance : IStatBarType
{
	public StatBarTypeResistance(eStatBarType _type)
	{
		mBarType = _type;
	}

	public override CreatureData.eStatType Stat
	{
		get { return CreatureData.eStatType.resistance; }
	}
}
