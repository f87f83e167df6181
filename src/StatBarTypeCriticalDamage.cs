/// <summary>
/// Stat bar of CreatureData.eStatType.criticalDamage.
/// </summary>
public class StatBarTypeCriticalDamage : IStatBarType
{
	public StatBarTypeCriticalDamage(eStatBarType _type)
	{
		mBarType = _type;
	}

	public override CreatureData.eStatType Stat
	{
		get { return CreatureData.eStatType.criticalDamage; }
	}

	/// <summary>
	/// Returns true, whereas the defense, life, resistance and speed bars do not override this and
	/// keep the base class value.
	/// </summary>
	public override bool AdditivePercentage
	{
		get { return true; }
	}
}
