/// <summary>
/// Moves buffs from a living target to the launcher, one per transfer, up to the ingredient amount
/// truncated to an int. Nothing is moved when the launcher is an avatar. The receive action and
/// feedback follow in every case where the target is alive.
/// </summary>
public class ReceiverStealBuff : IReceiver
{
	private ISpellIngredient mIngredient;
	private Creature mLauncher;
	
	//steal/transfer buff from target to launcher
	
	//constructor
	private ReceiverStealBuff() {}
	
	public ReceiverStealBuff(Creature _creature, Creature _launcher, ISpellIngredient _ingredient)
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
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received steal buff!!");
			if (!mLauncher.IsAvatar)
			{
				int amt = (int)mIngredient.Amount;
				// The loop stops when the budget is spent or the target runs out of buffs, e.g. an
				// amount of 3 against 2 buffs moves 2.
				while (amt > 0 && mCreature.hasBuffs(""))
				{
					--amt;
					mCreature.transferBuffTo(mLauncher);
				}
			}
			__playAction("ACTION_RECEIVE_STEAL_BUFF", false);
			feedback(mIngredient);
		}
	}
}
