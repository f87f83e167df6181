/// <summary>
/// Stat bar of CreatureData.eStatType.hp.
/// </summary>
public class StatBarTypeLife : IStatBarType
{
	public StatBarTypeLife(eStatBarType _type)
	{
		mBarType = _type;
	}

	public override CreatureData.eStatType Stat
	{
		get { return CreatureData.eStatType.hp; }
	}
}
