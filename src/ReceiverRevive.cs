/// <summary>
/// Revives the creature with the ingredient amount unless a revive block is present, then sends
/// feedback. Unlike the other receivers it is not gated on IsDead and plays no receive action.
/// </summary>
public class ReceiverRevive : IReceiver
{
	private ISpellIngredient mIngredient;
	
	//revive
	
	//constructor
	private ReceiverRevive() {}
	
	public ReceiverRevive(Creature _creature, ISpellIngredient _ingredient)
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
		if (!mCreature.hasBlockRevive())
		{
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature revived!!");
			
			mCreature.revive(mIngredient.Amount);
			
			feedback(mIngredient);
		}
	}
}
