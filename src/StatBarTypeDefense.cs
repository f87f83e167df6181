/// <summary>
/// Stat bar of CreatureData.eStatType.defense.
/// </summary>
public class StatBarTypeDefense : IStatBarType
{
	public StatBarTypeDefense(eStatBarType _type)
	{
		mBarType = _type;
	}

	public override CreatureData.eStatType Stat
	{
		get { return CreatureData.eStatType.defense; }
	}
}
