public class ReceiverExplode : IReceiver
{
	private ISpellIngredient mIngredient;
	
	//explode
	
	//constructor
	private ReceiverExplode() {}
	
	public ReceiverExplode(Creature _creature, ISpellIngredient _ingredient)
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
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received explode!!");
			// Damage is the ingredient amount scaled by the creature's own bomb damage, which the
			// bomb stores negative (prepareCastBomb), e.g. 2 x -150 gives -300 passed to changeLife.
			float amt = mIngredient.Amount * mCreature.getBombDamage();
			mCreature.changeLife(amt, Creature.eLifeAddType.E_BY_BOMB);
			mCreature.Anim.tint(AnimatorManager.eTint.E_HIT, 0.5f, 0f);
			// The bomb is removed after the damage is applied, so getBombDamage above still sees
			// it.
			mCreature.removeBomb();
			__playAction("ACTION_RECEIVE_EXPLODE");
			feedback(mIngredient);
		}
	}
}
