/// <summary>
/// Stat bar of CreatureData.eStatType.attack.
/// </summary>
public class StatBarTypeAttack : IStatBarType
{
	public StatBarTypeAttack(eStatBarType _type)
	{
		mBarType = _type;
	}

	public override CreatureData.eStatType Stat
	{
		get { return CreatureData.eStatType.attack; }
	}
}
