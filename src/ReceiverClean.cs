/// <summary>
/// Applies an instant cleanse to a living creature: it removes negative modifiers using the
/// ingredient amount truncated to an int, clears the creature's particle spells, plays the clean
/// receive action and reports feedback for the ingredient.
/// </summary>
public class ReceiverClean : IReceiver
{
	private ISpellIngredient mIngredient;
	
	//clean negative buffs+debuffs
	
	//constructor
	private ReceiverClean() {}
	
	public ReceiverClean(Creature _creature, ISpellIngredient _ingredient)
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
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received clean!!");
			mCreature.removeNegativeModifiers((int)mIngredient.Amount);
			mCreature.removeAllParticleSpells();
			__playAction("ACTION_RECEIVE_CLEAN", false);
			feedback(mIngredient);
		}
	}
}
