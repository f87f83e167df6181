/// <summary>
/// Instant receiver that, while the creature is alive, lengthens its buffs by the ingredient amount
/// truncated to an int (e.g. 2.9 gives 2), then plays the matching receive action and sends
/// feedback.
/// </summary>
public class ReceiverIncreaseBuffDuration : IReceiver
{
	private ISpellIngredient mIngredient;
	
	//increase buff duration
	
	//constructor
	private ReceiverIncreaseBuffDuration() {}
	
	public ReceiverIncreaseBuffDuration(Creature _creature, ISpellIngredient _ingredient)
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
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received increase buff duration!!");
			mCreature.increaseBuffDuration((int)mIngredient.Amount);
			__playAction("ACTION_RECEIVE_INCREASE_BUFF_DURATION", false);
			feedback(mIngredient);
		}
	}
}
