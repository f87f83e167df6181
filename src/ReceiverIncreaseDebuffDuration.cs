/// <summary>
/// Instant receiver that, while the creature is alive, lengthens its debuffs by the ingredient
/// amount truncated to an int (e.g. 3.5 gives 3), then plays the matching receive action and sends
/// feedback.
/// </summary>
public class ReceiverIncreaseDebuffDuration : IReceiver
{
	private ISpellIngredient mIngredient;
	
	//increase debuff duration
	
	//constructor
	private ReceiverIncreaseDebuffDuration() {}
	
	public ReceiverIncreaseDebuffDuration(Creature _creature, ISpellIngredient _ingredient)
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
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received increase debuff duration!!");
			mCreature.increaseDebuffDuration((int)mIngredient.Amount);
			__playAction("ACTION_RECEIVE_INCREASE_DEBUFF_DURATION", false);
			feedback(mIngredient);
		}
	}
}
