/// <summary>
/// Instantly changes a living creature's life by the ingredient amount as a normal change, so the
/// amount's sign decides whether life goes up or down. It always uses the hit tint and then plays
/// the match-hp action and feedback.
/// </summary>
public class ReceiverMatchHP : IReceiver
{
	private ISpellIngredient mIngredient;
	
	//match hp
	
	//constructor
	private ReceiverMatchHP() {}
	
	public ReceiverMatchHP(Creature _creature, ISpellIngredient _ingredient)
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
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received match hp!!");
			mCreature.changeLife(mIngredient.Amount, Creature.eLifeAddType.E_NORMAL);
			mCreature.Anim.tint(AnimatorManager.eTint.E_HIT, 0.5f, 0f);
			__playAction("ACTION_RECEIVE_MATCH_HP", false);
			feedback(mIngredient);
		}
	}
}
