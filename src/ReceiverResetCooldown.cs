/// <summary>
/// Instant receiver that, while the creature is alive, calls resetCooldown on it with no amount, so
/// the ingredient serves only for feedback after the receive action plays.
/// </summary>
public class ReceiverResetCooldown : IReceiver
{
	private ISpellIngredient mIngredient;
	
	//fills cooldown
	
	//constructor
	private ReceiverResetCooldown() {}
	
	public ReceiverResetCooldown(Creature _creature, ISpellIngredient _ingredient)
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
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received reset cooldown!!");
			mCreature.resetCooldown();
			__playAction("ACTION_RECEIVE_RESET_COOLDOWN", false);
			feedback(mIngredient);
		}
	}
}
