/// <summary>
/// Raises a living creature's cooldown by the turn count given to the constructor; the ingredient
/// amount plays no part in it. The ingredient is only used for feedback, after the receive action
/// has played.
/// </summary>
public class ReceiverIncreaseCooldown : IReceiver
{
	private ISpellIngredient mIngredient;
	private int mTurns;
	
	//increase cooldown
	
	//constructor
	private ReceiverIncreaseCooldown() {}
	
	public ReceiverIncreaseCooldown(Creature _creature, ISpellIngredient _ingredient, int _turns)
	{
		mCreature = _creature;
		mIngredient = _ingredient;
		mTurns = _turns;
	}
	
	public override eFamily Family
	{
		get {return eFamily.E_INSTANT;}
	}
	
	public override void execute()
	{
		if (!mCreature.IsDead)
		{
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received increase cooldown!!");
			mCreature.increaseCooldown(mTurns);
			__playAction("ACTION_RECEIVE_INCREASE_COOLDOWN", false);
			feedback(mIngredient);
		}
	}
}
