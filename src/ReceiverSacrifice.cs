/// <summary>
/// Instant sacrifice: the ingredient amount goes to changeLife as a sacrifice-type change on a
/// living creature, with the hit tint, then the sacrifice receive action and feedback for the
/// ingredient.
/// </summary>
public class ReceiverSacrifice : IReceiver
{
	private ISpellIngredient mIngredient;
	
	private ReceiverSacrifice() {}
	
	public ReceiverSacrifice(Creature _creature, ISpellIngredient _ingredient)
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
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received sacrifice!!");
			mCreature.changeLife(mIngredient.Amount, Creature.eLifeAddType.E_SACRIFICE);
			mCreature.Anim.tint(AnimatorManager.eTint.E_HIT, 0.5f, 0f);
			__playAction("ACTION_RECEIVE_SACRIFICE");
			feedback(mIngredient);
		}
	}
}
