/// <summary>
/// Purges a living creature instantly: it removes positive modifiers using the ingredient amount
/// truncated to an int, clears all particle spells, plays the purge action and reports feedback for
/// the ingredient.
/// </summary>
public class ReceiverPurge : IReceiver
{
	private ISpellIngredient mIngredient;
	
	//purge positives buffs+debuffs
	
	//constructor
	private ReceiverPurge() {}
	
	public ReceiverPurge(Creature _creature, ISpellIngredient _ingredient)
	{
		mCreature = _creature;
		mIngredient = _ingredient;
	}
	
	public override eFamily Family
	{
		get {return eFamily.E_INSTANT;}
	}
	
	public override void execute()
	{
		if (!mCreature.IsDead)
		{
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received purge!!");
			mCreature.removePositiveModifiers((int)mIngredient.Amount);
			mCreature.removeAllParticleSpells();
			__playAction("ACTION_RECEIVE_PURGE");
			feedback(mIngredient);
		}
	}
}
