/// <summary>
/// Instant life steal: it damages a living creature by the ingredient amount, measures how much
/// life the creature actually lost, and heals the ingredient's TargetCharacter by that amount. The
/// target's reflect-damage and thorn-mail spells hit back first. mAttacker only decides whether the
/// steal happens at all. Its receive action and feedback run for any living creature.
/// </summary>
public class ReceiverLifeStealInstant : IReceiver
{
	private ISpellIngredient mIngredient;
	private CharacterActions mAttacker;
	
	//life steal percentage
	
	//constructor
	private ReceiverLifeStealInstant() {}
	
	public ReceiverLifeStealInstant(CharacterActions _attacker, Creature _creature, ISpellIngredient _ingredient)
	{
		mAttacker = _attacker;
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
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received life steal bar!!");
			
			// A null or avatar attacker skips the drain, the heal and the retaliation, but the
			// action and feedback below still run.
			if (mAttacker != null && !mAttacker.IsAvatar)
			{
				float amt = mIngredient.Amount;
				// Life is read before the damage so that the difference afterwards is the life
				// really lost, not the requested amount: e.g. 500 before and 420 after gives 80,
				// even if amt was 120.
				float total = mCreature.Life;
				
				mCreature.changeLife(-amt, Creature.eLifeAddType.E_LIFE_STEAL_INSTANT);
				mCreature.Anim.tint(AnimatorManager.eTint.E_HIT, 0.5f, 0f);
				
				//% de perda no "atacante" de heal
				total -= mCreature.Life;
				
				// The creature that gets healed and takes retaliation is the ingredient's
				// TargetCharacter, not mAttacker.
				var attackerInfo = mIngredient.TargetCharacter;
				if (attackerInfo != null && !attackerInfo.IsDead)
				{
					var reflectDamageSpell = mCreature.getReflectDamage();
					if (reflectDamageSpell != null)
					{
						// Reflect scales the life actually drained, e.g. 80 lost with a reflect
						// amount of 0.3 costs the healed side 24.
						attackerInfo.changeLife(-total * reflectDamageSpell.Amount,
												Creature.eLifeAddType.E_BY_REFLECT_DAMAGE);
						attackerInfo.Anim.tint(AnimatorManager.eTint.E_HIT, 0.5f, 0f);
					}
					
					var thornMailSpell = mCreature.getThornMail();
					if (thornMailSpell != null)
					{
						// Thorn mail is based on the target's TotalLife, not on the drain, e.g.
						// 1000 × 0.05 deals 50 whatever was stolen.
						attackerInfo.changeLife(-mCreature.TotalLife * thornMailSpell.Amount,
												Creature.eLifeAddType.E_BY_THORN_MAIL);
						attackerInfo.Anim.tint(AnimatorManager.eTint.E_HIT, 0.5f, 0f);
					}
					
					if (attackerInfo.hasIncreaseHealingEffects())
					{
						// The bonus comes from the attacker's value, and the check is made on
						// the attacker.
						total *= 1 + attackerInfo.getIncreaseHealingEffectsValue();
					}
					
					// Both retaliations use total before any healing bonus is applied; the heal
					// gets the bonus, e.g. 80 × (1 + 0.2) = 96.
					attackerInfo.changeLife(total, Creature.eLifeAddType.E_NORMAL);
					attackerInfo.Anim.tint(AnimatorManager.eTint.E_HEAL, 0.5f, 0f);
					// The flag is set before playAction, and the hit animation's timing is taken
					// from the drained creature's receive-spell timing.
					attackerInfo.IsPlayingAction = true;
					attackerInfo.playAction(null, "ACTION_RECEIVE_HIT", false,
						mCreature.getTimeForType(CharacterActions.eTimmingType.eReceiveSpell));
				}
			}
			
			__playAction("ACTION_RECEIVE_LIFE_STEAL_INSTANT");
			feedback(mIngredient);
		}
	}
}
