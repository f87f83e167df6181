/// <summary>
/// Instant receiver that, while the creature is alive, cuts its cooldown by the turn count fixed at
/// construction rather than by the ingredient amount. The ingredient is only handed to feedback
/// after the receive action plays.
/// </summary>
public class ReceiverDecreaseCooldown : IReceiver
{
	private int mTurns;
	private ISpellIngredient mIngredient;
	
	//decrease cooldown
	
	//constructor
	private ReceiverDecreaseCooldown() {}
	
	public ReceiverDecreaseCooldown(Creature _creature, ISpellIngredient _ingredient, int _turns)
	{
		mCreature = _creature;
		mTurns = _turns;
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
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received decrease cooldown!!");
			mCreature.decreaseCooldown(mTurns);
			__playAction("ACTION_RECEIVE_DECREASE_COOLDOWN", false);
			feedback(mIngredient);
		}
	}
}
