/// <summary>
/// Instant heal for a living creature: the ingredient amount goes to changeLife unchanged as a
/// normal life change, with the heal tint, the heal receive action and feedback for the ingredient.
/// Dead creatures are left untouched.
/// </summary>
public class ReceiverHeal : IReceiver
{
	private ISpellIngredient mIngredient;
	
	//heals
	
	//constructor
	private ReceiverHeal() {}
	
	public ReceiverHeal(Creature _creature, ISpellIngredient _ingredient)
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
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received heal!!");
			float amt = mIngredient.Amount;
			mCreature.changeLife(amt, Creature.eLifeAddType.E_NORMAL);
			mCreature.Anim.tint(AnimatorManager.eTint.E_HEAL, 0.5f, 0f);
			__playAction("ACTION_RECEIVE_HEAL", false);
			feedback(mIngredient);
		}
	}
}
