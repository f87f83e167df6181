/*
 * Shows and hides the counter arrows drawn over creatures while an attack or spell is being
 * chosen. The showCounters overloads decide which creatures receive an arrow: by team, by the
 * spell ingredient's target, or with an explicit type. __getCounterType rates a pair as good, bad
 * or neutral from the elemental attack and defence flags and the element multiplier table. Several
 * overloads test IsDead ^ !_killed, which is true exactly when IsDead equals _killed. With _killed
 * false only living creatures get an arrow, with _killed true only dead ones, and the rest are set
 * to E_NONE.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Scene	// Retains counter and debug methods
{
	#region COUNTER_METHODS
	private void __showCounter(Creature _ally, Creature _target)																// Shows the counter between two creatures.
	{
		// When exactly one of the two is an enemy, the pair are opponents and get an elemental
		// counter. Pairs on the same team are shown a heal arrow.
		if (_ally.IsEnemy ^ _target.IsEnemy)
		{
			_target.showCounterArrow(__getCounterType(_ally, _target));
		}
		else
		{
			_target.showCounterArrow(CreatureCounterArrows.eCounterType.E_HEAL);
		}
	}

	private void __hideCounter(Creature _target)																				// Hides counter for one creature.
	{
		_target.showCounterArrow(CreatureCounterArrows.eCounterType.E_NONE);
	}
		
	private CreatureCounterArrows.eCounterType __getCounterType(Creature _ally, Creature _target) 								// Returns the counter between two creatures.
	{
		CreatureCounterArrows.eCounterType type = CreatureCounterArrows.eCounterType.E_NONE;
				
		float multiplier = CreatureConfigurations.Instance.getElement(_ally.Element).getCounter(_target.Element);
		// The elemental attack and defence flags override the element table. Both present gives
		// neutral, attack alone gives good, and defence alone gives bad. Only when neither is set
		// does the multiplier decide: 1.5 gives E_GOOD, 0.5 gives E_BAD, and exactly 1.0 gives
		// E_NEUTRAL.
		if (_ally.hasElementalAttack() && _target.hasElementalDefense())
		{
			type = CreatureCounterArrows.eCounterType.E_NEUTRAL;
		}
		else if (_ally.hasElementalAttack())
		{
			type = CreatureCounterArrows.eCounterType.E_GOOD;
		}
		else if (_target.hasElementalDefense())
		{
			type = CreatureCounterArrows.eCounterType.E_BAD;
		}
		else if (multiplier > 1.0f)
		{
			type = CreatureCounterArrows.eCounterType.E_GOOD;
		}
		else if (multiplier < 1.0f)
		{
			type = CreatureCounterArrows.eCounterType.E_BAD;
		}
		else
		{
			type = CreatureCounterArrows.eCounterType.E_NEUTRAL;
		}
		return type;
	}

	public void showCounters(bool _onEnemies, Creature _caster, bool _killed = false)											// shows all counters.
	{
		List<GameObject> creatures = __getCreatures(_onEnemies);
		
		Creature kTauntTarget = _caster.tauntTarget();
		// When the caster is taunted by an opponent, only that opponent's arrow is set. The loop
		// over the team is skipped, so the other creatures keep whatever arrow they had.
		if (kTauntTarget != null && _caster.IsEnemy ^ kTauntTarget.IsEnemy)
		{
			__showCounter(_caster, kTauntTarget);
		}
		else
		{
			foreach (GameObject c in creatures)
			{
				if (c.GetComponent<Creature>().IsDead ^ !_killed)
				{
					__showCounter(_caster, c.GetComponent<Creature>());
				}
				else
				{
					__hideCounter(c.GetComponent<Creature>());
				}
			}
		}
	}

	public void showCounters(bool _onEnemies, Avatar _ally, bool _killed = false)												// Same as above, but for an avatar.
	{
		List<GameObject> creatures = __getCreatures(_onEnemies);
		
		foreach (GameObject c in creatures)
		{
			// With _killed false this condition is false for every creature, so all of them get
			// E_NONE. With _killed true it reduces to IsDead, so dead creatures are marked
			// neutral.
			if (_killed && c.GetComponent<Creature>().IsDead ^ !_killed)
			{
				c.GetComponent<Creature>().showCounterArrow(CreatureCounterArrows.eCounterType.E_NEUTRAL);
			}
			else
			{
				c.GetComponent<Creature>().showCounterArrow(CreatureCounterArrows.eCounterType.E_NONE);
			}
		}
	}

	public void showCounters(bool _onEnemies, CreatureCounterArrows.eCounterType _type, bool _killed = false)					// Same as above, but we show the type of element explicitely.
	{
		List<GameObject> creatures = __getCreatures(_onEnemies);
		
		foreach (GameObject c in creatures)
		{
			if (c.GetComponent<Creature>().IsDead ^ !_killed)
			{
				c.GetComponent<Creature>().showCounterArrow(_type);
			}
			else
			{
				c.GetComponent<Creature>().showCounterArrow(CreatureCounterArrows.eCounterType.E_NONE);
			}
		}
	}

	public void showCounters(Creature _caster, ISpellIngredient _ingredient, bool _killed = false)								// Shows all counters. 
	{
		if (_ingredient.Target == ISpellIngredient.TIngredient.eTarget.E_ONE || 
		    _ingredient.Target == ISpellIngredient.TIngredient.eTarget.E_ALL || 
		    _ingredient.Target == ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE ||
		    _ingredient.Target == ISpellIngredient.TIngredient.eTarget.E_RANDOM)
		{
			// Single, all, all-but-one and random targets reuse the team overload. E_RIVAL maps to
			// true, which __getCreatures resolves to the Enemies list.
			showCounters(_ingredient.Team == ISpellIngredient.eTeam.E_RIVAL, _caster, _killed);
		}
		else if (_ingredient.Target == ISpellIngredient.TIngredient.eTarget.E_SELF)
		{
			_caster.showCounterArrow(CreatureCounterArrows.eCounterType.E_HEAL);
		}
		else if (_ingredient.Target == ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_SELF)
		{
			// Self-excluding targets always scan the Allies list and mark every other ally as a
			// heal target. Whether living or dead allies are marked depends on _killed.
			List<GameObject> creatures = __getCreatures(false);
			foreach (GameObject c in creatures)
			{
				Creature kCreature = c.GetComponent<Creature>();
				if (kCreature != _caster)
				{
					if (kCreature.IsDead ^ !_killed)
					{
						kCreature.showCounterArrow(CreatureCounterArrows.eCounterType.E_HEAL);
					}
					else
					{
						kCreature.showCounterArrow(CreatureCounterArrows.eCounterType.E_NONE);
					}
				}
			}
		}
		else if (_ingredient.Target == ISpellIngredient.TIngredient.eTarget.E_ONE_MINUS_SELF)
		{
			List<GameObject> creatures = __getCreatures(false);
			foreach (GameObject c in creatures)
			{
				Creature kCreature = c.GetComponent<Creature>();
				if (kCreature != _caster)
				{
					if (kCreature.IsDead ^ !_killed && kCreature != _caster)
					{
						kCreature.showCounterArrow(CreatureCounterArrows.eCounterType.E_HEAL);
					}
					else
					{
						kCreature.showCounterArrow(CreatureCounterArrows.eCounterType.E_NONE);
					}
				}
			}
		}
	}
	public void hideCounters()																									// hides all counters.
	{
		List<GameObject> creatures = Enemies;

		foreach (GameObject c in creatures)
		{
			c.GetComponent<Creature>().disableCounterArrow();
		}
		List<GameObject> kAllies = Allies;

		foreach (GameObject c in kAllies)
		{
			c.GetComponent<Creature>().disableCounterArrow();
		}
	}

	public GameObject GetArrowOfType(CreatureCounterArrows.eCounterType _counterType)											// Returns the arrow of the first enemy with the given counter against the current ally.
	{
		// Uses the current attacker's index in Allies. When the attacker is not an ally, or none
		// is set, the index is -1 and null is returned.
		int selCreature = __getCharacter(false);
		if (selCreature >= 0)
		{
			Creature kAlly = Allies[selCreature].GetComponent<Creature>();
			foreach (GameObject go in Enemies)
			{
				Creature kEnemy = go.GetComponent<Creature>();
				CreatureCounterArrows.eCounterType type = __getCounterType(kAlly, kEnemy);
				if (type == _counterType)
				{
					// Enemies are checked in list order, so the first match wins even if several
					// enemies share the counter type.
					return kEnemy.ArrowPrefab;
				}
			}
		}
		return null;
	}
	#endregion

	#region DEBUG_METHODS
	/// <summary>
	/// Called by nextWave so that no spell effect from the finished wave stays on any creature.
	/// </summary>
	private void __removeSpells()																								// removes al spells from the creatures.
	{
		List<GameObject> kEnemies = Enemies;
		List<GameObject> kAllies = Allies;

		if (kEnemies != null)
		{
			foreach(GameObject go in kEnemies)
			{
				go.GetComponent<Creature>().removeSpellAbilities();
			}
		}
		if (kAllies != null)
		{
			foreach(GameObject go in kAllies)
			{
				go.GetComponent<Creature>().removeSpellAbilities();
			}
		}
	}

	/// <summary>
	/// Run at the start of each turn, in E_STABILIZE and at end of turn to drop the spells each
	/// creature reports as obsolete.
	/// </summary>
	private void __removeObsoleteSpells()																						// removes spells that shouldn't be there.
	{
		List<GameObject> kEnemies = Enemies;
		List<GameObject> kAllies = Allies;

		if (kEnemies != null)
		{
			foreach(GameObject go in kEnemies)
			{
				go.GetComponent<Creature>().removeObsoleteSpells();
			}
		}
		if (kAllies != null)
		{
			foreach(GameObject go in kAllies)
			{
				go.GetComponent<Creature>().removeObsoleteSpells();
			}
		}
	}
	#endregion
}
