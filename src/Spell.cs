/*
 * Holds a spell's ordered lists of ingredients and skill-ups and drives them. Subclasses build the
 * lists with __addIngredients and __addSkillUps, or copy another spell's with __setIngredients and
 * __setSkillUps. configureIngredients then gives each ingredient its slice of a ';'-separated
 * parameter string plus the skill-ups unlocked at a level, and execute queues every ingredient on
 * CharacterHitManager between start and end. Cooldown state lives in subclasses: this base only
 * forwards to the reset, active, __decMaxTurns and __incRemainingTurns hooks, which are no-ops
 * here.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public abstract class Spell
{
	/// <summary>
	/// When a spell fires; strToLaunchCondition maps exactly one config string to each value and
	/// falls back to ALWAYS.
	/// </summary>
	public enum eLaunchCondition
	{
		BEFORE_ATTACK_INGREDIENT,
		AFTER_ATTACK_IS_CRITICAL,
		AFTER_ATTACK_IS_RECEIVED,
		AFTER_ATTACK_KILLED_CREATURE,
		TARGET_HAS_BUFF_DEBUFF,
		TARGET_HAS_BUFF,
		TARGET_HAS_DEBUFF,
		SELF_HAS_BUFF_DEBUFF,
		SELF_HAS_BUFF,
		SELF_HAS_DEBUFF,
		AFTER_ATTACK_IS_RECEIVED_CRITICAL,
		AFTER_TURN_STARTS,
		BEFORE_TURN_ENDS,
		TARGET_HP_ABOVE,
		TARGET_HP_BELOW,
		SELF_HP_ABOVE,
		SELF_HP_BELOW,
		ALWAYS
	}
	
	/// <summary>
	/// Stays null until __addIngredients or __setIngredients runs. Most queries treat null as
	/// empty, but configureIngredients with non-null params and getBuffIcons need the list to
	/// exist.
	/// </summary>
	protected List<ISpellIngredient> mIngredients;
	/// <summary>
	/// Order matters: configureIngredients unlocks skill-ups by position, the first _level entries.
	/// </summary>
	protected List<ISpellIngredientSkillUp> mSkillUps;
	
	protected Spell()
	{
	}
	
	//properties
	public int CountIngredients
	{
		get {return mIngredients == null ? 0 : mIngredients.Count;}
	}
	
	public int CountSkillUps
	{
		get {return mSkillUps == null ? 0 : mSkillUps.Count;}
	}
	
	//geters
	public List<ISpellIngredient> SpellIngredients
	{
		get {return mIngredients;}
	}

	public List<ISpellIngredientSkillUp> SpellSkillUps
	{
		get {return mSkillUps;}
	}
	
	//virtual functions
	public virtual void reset()
	{
	}
	
	/// <summary>
	/// Hook called by resetCooldown; paired with reset, which activateCooldown and execute call.
	/// </summary>
	public virtual void active()
	{
	}
	
	/// <summary>
	/// Called by configureIngredients once for each unlocked E_SPELL_TURNS skill-up.
	/// </summary>
	protected virtual void __decMaxTurns(int _turns)
	{
	}
	
	/// <summary>
	/// Shared by increaseCooldown and decreaseCooldown, which pass a positive or a negated count.
	/// </summary>
	protected virtual void __incRemainingTurns(int _turns)
	{
	}
	
	//cooldown
	public void activateCooldown()
	{
		// A spell that carries an E_ACTIVATE_COOLDOWN ingredient is left as is; every other spell,
		// including one with no list, goes through reset().
		if (mIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_ACTIVATE_COOLDOWN)
				{
					return;
				}
			}
		}
		
		reset();
	}
	
	public void resetCooldown()
	{
		// Same pattern as activateCooldown: an E_RESET_COOLDOWN ingredient makes the call a no-op,
		// otherwise active() runs.
		if (mIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_RESET_COOLDOWN)
				{
					return;
				}
			}
		}
		
		active();
	}
	
	//creature
	public void increaseCooldown(int _turns)
	{
		__incRemainingTurns(_turns);
	}
	
	public void decreaseCooldown(int _turns)
	{
		// The count is negated, e.g. decreasing by 2 calls __incRemainingTurns(-2).
		__incRemainingTurns(-_turns);
	}
	
	public bool hasCooldown()
	{
		// True only when some ingredient is of type E_ACTIVATE_COOLDOWN, the same test that makes
		// activateCooldown skip reset.
		if (mIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_ACTIVATE_COOLDOWN)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	//ingredients
	protected void __addIngredients(bool _asAvatar, DefinitionNode _defNode)
	{
		// Replaces any earlier list; the static helper fills the fresh list through the ref.
		mIngredients = new List<ISpellIngredient>();
		ISpellIngredient.addIngredients(_asAvatar, ref mIngredients, _defNode);
	}
	
	public void addIngredient(ISpellIngredient _spellIngredient)
	{
		// Silently drops the ingredient when no list has been created yet.
		if (mIngredients != null)
		{
			mIngredients.Add(_spellIngredient);
		}
	}
	
	protected void __setIngredients(Spell _cloned)
	{
		// Each ingredient is cloned into a new list, so the copy never shares ingredient objects
		// with this spell.
		_cloned.mIngredients = new List<ISpellIngredient>();
		foreach (var ing in mIngredients)
		{
			_cloned.mIngredients.Add(ing.clone());
		}
	}
	
	public void configureIngredients(string _params, int _level = 0)
	{
		if (_params != null)
		{
			// Piece j configures ingredient j. Missing pieces become string.Empty, e.g. "a;b" with
			// three ingredients gives the third string.Empty. A null _params configures nothing
			// and applies no skill-ups, not even turn ones.
			string[] configParams = _params.Split(';');
			for (int j = 0; j < mIngredients.Count; ++j)
			{
				List<ISpellIngredientSkillUp> spellSkillUps = new List<ISpellIngredientSkillUp>();
				if (mSkillUps != null)
				{
					// Only the first _level skill-ups count, e.g. level 2 looks at positions 0 and
					// 1. A skill-up applies to the ingredient whose position equals its Index.
					for (int i = 0; i < mSkillUps.Count && i < _level; i++)
					{
						if (mSkillUps[i] != null && mSkillUps[i].Index == j)
						{
							// Turn skill-ups change the spell, not the ingredient. Each has one
							// Index, so it is applied at most once, and never when that Index is
							// not below the ingredient count.
							if (mSkillUps[i].Type == ISpellIngredientSkillUp.eType.E_SPELL_TURNS)
							{
								Debug.TaggedLog(DebugTags.GAMEPLAY_TAG,
								                "Addded skill up <color=#ffffff>E_SPELL_TURNS</color> (Turns: " +
								                ((int)mSkillUps[i].Amount).ToString() + ")");
								this.__decMaxTurns((int)mSkillUps[i].Amount);
							}
							else
							{
								spellSkillUps.Add(mSkillUps[i]);
							}
						}
					}
				}
				
				if (configParams.Length > j)
				{
					mIngredients[j].configure(configParams[j], spellSkillUps);
				}
				else
				{
					mIngredients[j].configure(string.Empty, spellSkillUps);
				}
			}
		}
	}

	//skillups
	protected void __addSkillUps(bool _creature, string _skillUpsSku)
	{
		mSkillUps = new List<ISpellIngredientSkillUp>();
		ISpellIngredientSkillUp.addSpellSkillUps(_creature, ref mSkillUps, _skillUpsSku);
	}
	
	public void addSkillUp(ISpellIngredientSkillUp _ingredientSkillUp)
	{
		if (mSkillUps != null)
		{
			mSkillUps.Add(_ingredientSkillUp);
		}
	}
	
	protected void __setSkillUps(Spell _cloned)
	{
		// Same deep-copy rule as __setIngredients; this spell's mSkillUps must already exist.
		_cloned.mSkillUps = new List<ISpellIngredientSkillUp>();
		foreach (var skillUp in mSkillUps)
		{
			_cloned.mSkillUps.Add(skillUp.clone());
		}
	}
	
	//ingredients type
	public bool containsRevive()
	{
		return __containsType(ISpellIngredient.eType.E_REVIVE);
	}
	
	public bool containsHeal()
	{
		return __containsType(ISpellIngredient.eType.E_HEAL);
	}
	
	public bool containsAttack()
	{
		return __containsType(ISpellIngredient.eType.E_ATTACK);
	}

	public bool containsCastSpell()
	{
		return __containsType(ISpellIngredient.eType.E_CAST_SPELL);
	}

	/// <summary>
	/// Returns the first E_ATTACK ingredient in list order, or null when there is none or no list.
	/// </summary>
	public ISpellIngredient getAttackIngredient()
	{
		if (mIngredients != null)
		{
			foreach (var ing in mIngredients)
			{
				if (ing.Type == ISpellIngredient.eType.E_ATTACK)
				{
					return ing;
				}
			}
		}

		return null;
	}
	
	public bool containsRegen()
	{
		return __containsType(ISpellIngredient.eType.E_REGEN);
	}
	
	public bool containsDebuffRemoval()
	{
		// E_CLEAN counts as debuff removal and E_PURGE as buff removal, matching the negative and
		// positive modifier removal done by the clean and purge receivers.
		return __containsType(ISpellIngredient.eType.E_CLEAN);
	}

	public bool containsBuffRemoval()
	{
		return __containsType(ISpellIngredient.eType.E_PURGE);
	}

	private bool __containsType(ISpellIngredient.eType type)
	{
		if (mIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mIngredients)
			{
				if (ingredient.Type == type)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	//queries
	public virtual bool canUse(CharacterActions _character)
	{
		// true when any ingredient allows use. |= does not short-circuit, so every ingredient is
		// still asked. A null or empty list gives false.
		bool ret = false;
		if (mIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mIngredients)
			{
				ret |= ingredient.canUse(_character);
			}
		}
		return ret;
	}
	
	public bool targetsOpponent()
	{
		if (mIngredients != null && mIngredients.Count > 0)
		{
			// Only the first ingredient's team decides, so the order of the ingredients matters
			// here.
			return mIngredients[0].Team == ISpellIngredient.eTeam.E_RIVAL;
		}
		return false;
	}

	public bool IsValidTarget(Creature launcher, Creature target)
	{
		if (mIngredients != null && mIngredients.Count > 0)
		{
			// Uses the first ingredient's target: E_SELF accepts only the launcher, both
			// minus-self kinds reject it, and any other target accepts anyone. No ingredients
			// yields false.
			switch (mIngredients[0].Target)
			{
			case ISpellIngredient.TIngredient.eTarget.E_SELF:
				return launcher == target;
			case ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_SELF:
				return launcher != target;
			case ISpellIngredient.TIngredient.eTarget.E_ONE_MINUS_SELF:
				return launcher != target;
			default:
				break;
			}
			return true;
		}
		return false;
	}
	
	public List<string> getBuffIcons()
	{
		// Collects icons without duplicates, keeping the order in which each was first seen across
		// the ingredients.
		List<string> iconList = new List<string>();
		List<string> tmpList;
		
		foreach (ISpellIngredient spellIngredient in SpellIngredients)
		{
			tmpList = spellIngredient.getBuffIcons();
			
			foreach (string tmpString in tmpList)
			{
				if (!iconList.Contains(tmpString))
				{
					iconList.Add(tmpString);
				}
			}
		}
		
		return iconList;
	}
	
	//execute functions
	public virtual void updateCooldown()
	{
	}
	
	public void execute(CharacterActions _launcher, GameObject _tappedMine, GameObject _tappedOpponent,
		bool _reset = true)
	{
		// With no ingredient list, nothing is queued and reset is not called either.
		if (mIngredients != null)
		{
			CharacterHitManager.Instance.start();
			foreach (ISpellIngredient ingredient in mIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_CAST_RANDOM_ALLY
					|| ingredient.Type == ISpellIngredient.eType.E_CAST_RANDOM_ENEMY)
				{
					// Random-cast ingredients are not queued themselves; the ingredients they
					// return are queued in their place.
					List<ISpellIngredient> toRemove = ((SpellIngredientCastRandom)ingredient).getRandomIngredients();
					foreach (var spellIn in toRemove)
					{
						CharacterHitManager.Instance.addIngredient(spellIn, _launcher, _tappedMine, _tappedOpponent);
					}
				}
				else
				{
					CharacterHitManager.Instance.addIngredient(ingredient, _launcher, _tappedMine, _tappedOpponent);
				}
			}
			CharacterHitManager.Instance.end(_launcher);
			// Passing false lets the caller fire the spell without resetting it.
			if (_reset)
			{
				reset();
			}
		}
	}
	
	//queries
	public bool isUpdatingFirstIngredient()
	{
		// Guards only a null list or a null first entry; the list must hold at least one entry, or
		// indexing [0] throws.
		if (mIngredients != null && mIngredients[0] != null)
		{
			return mIngredients[0].Updating;
		}
		return false;
	}
	
	public static eLaunchCondition strToLaunchCondition(string launchCondition)
	{
		if (string.IsNullOrEmpty(launchCondition))
		{
			return eLaunchCondition.ALWAYS;
		}
		// Matching is exact and case-sensitive, e.g. "EndOfTurn" is not accepted and reaches the
		// throw below.
		switch (launchCondition)
		{
		case "endOfTurn": return eLaunchCondition.BEFORE_TURN_ENDS;
		case "startOfTurn": return eLaunchCondition.AFTER_TURN_STARTS;
		case "beforeAttack": return eLaunchCondition.BEFORE_ATTACK_INGREDIENT;
		case "attackCriticalLaunched": return eLaunchCondition.AFTER_ATTACK_IS_CRITICAL;
		case "attackCriticalReceived": return eLaunchCondition.AFTER_ATTACK_IS_RECEIVED_CRITICAL;
		case "attackReceived": return eLaunchCondition.AFTER_ATTACK_IS_RECEIVED;
		case "targetHasBuffDebuff": return eLaunchCondition.TARGET_HAS_BUFF_DEBUFF;
		case "selfHasBuffDebuff": return eLaunchCondition.SELF_HAS_BUFF_DEBUFF;
		case "targetHasBuff": return eLaunchCondition.TARGET_HAS_BUFF;
		case "selfHasBuff": return eLaunchCondition.SELF_HAS_BUFF;
		case "targetHasDebuff": return eLaunchCondition.TARGET_HAS_DEBUFF;
		case "selfHasDebuff": return eLaunchCondition.SELF_HAS_DEBUFF;
		case "targetHpAbove": return eLaunchCondition.TARGET_HP_ABOVE;
		case "targetHpBelow": return eLaunchCondition.TARGET_HP_BELOW;
		case "selfHpAbove": return eLaunchCondition.SELF_HP_ABOVE;
		case "selfHpBelow": return eLaunchCondition.SELF_HP_BELOW;
		case "attackKilledCreature": return eLaunchCondition.AFTER_ATTACK_KILLED_CREATURE;
		case "always": return eLaunchCondition.ALWAYS;
		}

		throw new ArgumentException("Launch Condition " + launchCondition + " not parseable");
	}
}
