/// <summary>
/// Stat bar of CreatureData.eStatType.criticalChance.
/// </summary>
public class StatBarTypeCriticalProbability : IStatBarType
{
	public StatBarTypeCriticalProbability(eStatBarType _type)
	{
		mBarType = _type;
	}

	public override CreatureData.eStatType Stat
	{
		get { return CreatureData.eStatType.criticalChance; }
	}

	/// <summary>
	/// Returns true, as the critical damage bar does; the defense, life, resistance and speed bars
	/// leave it to the base class.
	/// </summary>
	public override bool AdditivePercentage
	{
		get { return true; }
	}
}
