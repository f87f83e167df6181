/// <summary>
/// Stat bar of CreatureData.eStatType.speed.
/// </summary>
public class StatBarTypeSpeed : IStatBarType
{
	public StatBarTypeSpeed(eStatBarType _type)
	{
		mBarType = _type;
	}

	public override CreatureData.eStatType Stat
	{
		get { return CreatureData.eStatType.speed; }
	}
}
