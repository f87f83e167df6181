/// <summary>
/// What a StatBar shows: which creature stat. The bar kind the callers give (eStatBarType) is
/// kept but StatBar does not draw it differently.
/// </summary>
public abstract class IStatBarType
{
	public enum eStatBarType
	{
		E_SINGLE,
		E_SINGLE_2,
		E_DOUBLE
	}

	/// <summary>
	/// How the rune bonus shows: not at all, added into the value, as a "+n" beside the value, or
	/// (E_MAX_LEVEL) the bar marks the stat as at its maximum.
	/// </summary>
	public enum eIncrementType
	{
		E_NONE,
		E_RUNE_ADDED,
		E_RUNE_AS_INCREMENT,
		E_MAX_LEVEL
	}

	protected eStatBarType mBarType = eStatBarType.E_SINGLE;

	public abstract CreatureData.eStatType Stat { get; }

	/// <summary>
	/// True for stats whose percentage runes add points (critical chance and damage) instead of
	/// multiplying the base, as Creature does.
	/// </summary>
	public virtual bool AdditivePercentage
	{
		get { return false; }
	}
}
