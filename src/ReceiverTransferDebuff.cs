/// <summary>
/// The mirror of buff stealing: it moves debuffs from the launcher onto a living target, one per
/// transfer, up to the ingredient amount truncated to an int. It is skipped for an avatar launcher,
/// and then plays the action and feedback.
/// </summary>
public class ReceiverTransferDebuff : IReceiver
{
	private ISpellIngredient mIngredient;
	private Creature mLauncher;
	
	//transfer debuff from launcher to target
	
	//constructor
	private ReceiverTransferDebuff() {}
	
	public ReceiverTransferDebuff(Creature _creature, Creature _launcher, ISpellIngredient _ingredient)
	{
		mCreature = _creature;
		mIngredient = _ingredient;
		mLauncher = _launcher;
	}
	
	public override eFamily Family
	{
		get {return eFamily.E_INSTANT;}
	}
	
	public override void execute()
	{
		if (!mCreature.IsDead)
		{
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received transfer debuff!!");
			if (!mLauncher.IsAvatar)
			{
				// The loop ends on the budget or when the launcher has no debuffs left, e.g. an
				// amount of 2 with 5 debuffs moves 2.
				for (int amt = (int)mIngredient.Amount; amt > 0 && mLauncher.hasDebuffs(""); --amt)
				{
					mLauncher.transferDebuffTo(mCreature);
				}
			}
			__playAction("ACTION_RECEIVE_TRANSFER_DEBUFF", false);
			feedback(mIngredient);
		}
	}
}
