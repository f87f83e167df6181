/*
 * Applies one attack's damage to a creature as a sequence of hits. divideAmount must run before
 * execute. It stores the hit list, finds the first hit that deals damage, scales the total by the
 * target's mark value and splits it across the damaging hits. Each execute call then handles the
 * next hit in order. Ingredient-only hits are skipped, and damaging hits reduce life or show a
 * miss text. On the first damaging hit, poison mail, thorn mail and reflect damage are read from
 * the target and turned back on a non-avatar attacker. A counterattack spell may also be queued
 * through CharacterHitManager.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// Receiver which reduces the target creature's life amount. Associated to receiver node ATTACK.
/// </summary>
public class ReceiverAttack : IReceiver
{
	// Attributes ---------------------------------------------
	private bool mCriticalAttack;
	private bool mIsMiss;
	
	private float mTotalAmount;
	/// <summary>
	/// Holds the damage for each hit, indexed like mTotalHits. Entries for ingredient-only hits
	/// stay 0.
	/// </summary>
	private float[] mAmounts;
	
	private CharacterActions mAttacker;
	private int mCurrentHit;
	/// <summary>
	/// Index of the first hit that deals damage, or -1 until divideAmount finds one.
	/// </summary>
	private int mFirstRealHit;

	/// <summary>
	/// Keeps the caller's list by reference, and mCurrentHit indexes into it.
	/// </summary>
	private List<CharacterHitManager.THitInfo> mTotalHits;

	/// <summary>
	/// These three are read once per attack, on the first damaging hit, and reused for the later
	/// hits.
	/// </summary>
	private ISpellIngredient mPoisonMail;
	private ISpellIngredient mThornMail;
	private ISpellIngredient mReflectDamage;
	// Attributes ---------------------------------------------
	
	private ReceiverAttack()
	{
		this.mCurrentHit = 0;
	}
	
	public ReceiverAttack(Creature _creature, bool _criticalAttack, float _totalAmount, bool _isMiss, CharacterActions _attacker)
	{
		this.mCreature = _creature;
		this.mCriticalAttack = _criticalAttack;
		this.mTotalAmount = _totalAmount;
		this.mIsMiss = _isMiss;
		this.mAttacker = _attacker;
		this.mCurrentHit = 0;
		this.mFirstRealHit = -1;
	}
	
	public override eFamily Family
	{
		get { return eFamily.E_ATTACK; }
	}
	
	/// <summary>
	/// Executes the specific logic of the receiver
	/// </summary>
	public override void execute()
	{
		if(!this.mCreature.IsDead)
		{
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature received damage!!");
            // Ingredient-only hits only advance the counter: no damage, animation or retaliation.
            if (this.mTotalHits[this.mCurrentHit].HitOnlyIngredients)
            {
                this.mCurrentHit++;
                return;
            }
            
			if(this.mCurrentHit == this.mFirstRealHit)
			{
				this.mCreature.removeSleepModifiers();
			}	
			float realAmount = this.mAmounts[this.mCurrentHit];
			if(!this.mIsMiss)
			{
				if(this.mCriticalAttack)
				{
					this.mCreature.changeLife(-realAmount, global::Creature.eLifeAddType.E_CRITICAL);
				}
				else
				{
					this.mCreature.changeLife(-realAmount, global::Creature.eLifeAddType.E_NORMAL);
				}	
				// Only gets tinted when are received damage
				this.mCreature.Anim.tint(AnimatorManager.eTint.E_HIT, 0.5f, 0f, false);
			}
			else
			{
				this.mCreature.generateCriticalText(TranslationsManager.Instance.get("TID_MISS", string.Empty, string.Empty, string.Empty));
			}

			if(!this.mCreature.IsDead)
			{
				// Poison, thorn and reflect are read once on the first damaging hit and reused for
				// the later strikes of this attack.
				if(this.mCurrentHit == this.mFirstRealHit)
				{
					this.mPoisonMail = this.mCreature.getPoisonMail();
					this.mThornMail  = this.mCreature.getThornMail();
					this.mReflectDamage = this.mCreature.getReflectDamage();
				}

				// Avatar attackers get no poison, reflect or thorn retaliation.
				if(this.mAttacker != null && !this.mAttacker.IsAvatar)
				{
					if(this.mPoisonMail != null && this.mCurrentHit == this.mFirstRealHit)
					{
						ISpellIngredient ingredient = SpellIngredientDebuffNegativePoison.create(mPoisonMail.Amount, this.mPoisonMail.SecTurns);
						this.mAttacker.IsPlayingAction = true;
						this.mAttacker.playAction(null, "ACTION_RECEIVE_POISON", false, mCreature.getTimeForType(CharacterActions.eTimmingType.eReceiveSpell), 0f, false, false);
						this.mAttacker.addActiveIngredient(ingredient);
					}
					
					// Reflect applies on every hit that lands. For example, a 100-damage hit with
					// a reflect Amount of 0.2 costs the attacker 20.
					if (this.mReflectDamage != null && !this.mIsMiss)
					{
						((Creature)this.mAttacker).changeLife(-realAmount * this.mReflectDamage.Amount, Creature.eLifeAddType.E_BY_REFLECT_DAMAGE);
						((Creature)this.mAttacker).Anim.tint(AnimatorManager.eTint.E_HIT, 0.5f, 0f, false);
					}

					// Thorn mail scales with the attacker's own TotalLife and applies once per
					// attack. For example, a TotalLife of 500 with an Amount of 0.1 costs 50.
					if(this.mThornMail != null && this.mCurrentHit == this.mFirstRealHit && !this.mIsMiss)
					{
						((Creature)this.mAttacker).changeLife(-((Creature)this.mAttacker).TotalLife * this.mThornMail.Amount, global::Creature.eLifeAddType.E_BY_THORN_MAIL);
						((Creature)this.mAttacker).Anim.tint(AnimatorManager.eTint.E_HIT, 0.5f, 0f, false);
					}					
				}
				if(!this.mCreature.isStatue())
				{
					this.__playAction("ACTION_RECEIVE_HIT", true /*First Action*/);
				}
				else
				{
					this.mCreature.Anim.wobbly();
				}	
			}

			// Only the first hit reported by CharacterHitManager can queue a counterattack, which
			// uses the target's spell at index 0.
			if(CharacterHitManager.Instance.IsFirst && this.mAttacker != null && !this.mAttacker.IsAvatar && this.mCreature.hasCounterAttack())
			{
				CreatureActiveSpell counterSpell = this.mCreature.getSpellAt(0);
				if(counterSpell != null)
				{
					CharacterHitManager.Instance.addPending(counterSpell, this.mCreature, this.mCreature.gameObject, this.mAttacker.gameObject);
				}
			}
			this.mCurrentHit++;
		}
	}
	
	public override void divideAmount(List<CharacterHitManager.THitInfo> hits)
	{
		this.mTotalHits = hits;
		int hitsCount = 0;

		if(this.mTotalHits != null)
        {
			for(int i = 0; i < this.mTotalHits.Count; i ++)
            {
                if (!this.mTotalHits[i].HitOnlyIngredients)
                {
                    if (this.mFirstRealHit < 0)
                    {
                        this.mFirstRealHit = i;
                    }
                    hitsCount++;
                }
			}
        }
		
		// The mark value multiplies the total before it is split. For example, 200 damage with a
		// mark value of 1.5 gives 300.
		this.mTotalAmount *= this.mCreature.getMarkValue();

		this.mAmounts = new float[this.mTotalHits != null ? this.mTotalHits.Count : 0];
		if(this.mTotalHits != null && this.mTotalHits.Count > 0)
		{
			float totalRemainder = this.mTotalAmount;
			// When every hit is ingredient-only, hitsCount is 0, but no damaging hit then reads
			// this value.
			float partialTotal   = this.mTotalAmount / hitsCount;
			// The loop walks backwards, so the earliest damaging hit is reached last, when
			// hitsCount is 1. That hit takes whatever remains, so the per-hit amounts add up to
			// mTotalAmount. For example, 300 over three hits: the later two get about 100 each,
			// varied by up to 2%, such as 101.5 and 99, and the first gets 99.5.
			for(int i = this.mTotalHits.Count - 1; i >= 0; i--)
            {
                if (!this.mTotalHits[i].HitOnlyIngredients)
                {
                    if (hitsCount == 1)
                    {
                        this.mAmounts[i] = totalRemainder;
                    }
                    else
                    {
                        float amountHit = partialTotal * UnityEngine.Random.Range(0.98f, 1.02f);
                        this.mAmounts[i] = amountHit;
                        totalRemainder -= amountHit;
                    }
                    hitsCount--;
                }
			}
		}
    }
}
