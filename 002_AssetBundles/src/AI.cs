using System.Collections.Generic;
using UnityEngine;

public class AI
{
	/// <summary>
	/// Returns the enemy the player picked for auto mode, or null when the UI screen is missing or
	/// nothing is picked.
	/// </summary>
	public static GameObject playersTarget()
	{
		if (ScreenManager.Instance.exists("UI"))
		{
			GameObject obj2 = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			if ((obj2 != null) && (obj2.GetComponent<ScreenUI>() != null))
			{
				Scene gameScene = obj2.GetComponent<ScreenUI>().GameScene;
				if (gameScene.SelectedEnemyAutoMode != null)
				{
					return gameScene.SelectedEnemyAutoMode.gameObject;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns a random living creature, or null when all are dead or the list is empty.
	/// </summary>
	public static GameObject selectAliveCreature(List<GameObject> _creatures)
	{
		bool flag = false;
		int count = _creatures.Count;
		for (int i = 0; i < count; i++)
		{
			if (!_creatures[i].GetComponent<Creature>().IsDead)
			{
				flag = true;
				break;
			}
		}
		if (flag)
		{
			// Rejection sampling: draws indices until one is alive. The scan above guarantees at
			// least one, so the loop ends.
			int num3 = -1;
			while (num3 == -1)
			{
				num3 = Random.Range(0, _creatures.Count);
				if (_creatures[num3].GetComponent<Creature>().IsDead)
				{
					num3 = -1;
				}
			}
			return _creatures[num3];
		}
		return null;
	}

	/// <summary>
	/// Casts a random usable spell for an avatar. Returns true only when it actually executed.
	/// </summary>
	public static bool getBestMovementAvatar(Avatar _avatar, List<GameObject> _friends, List<GameObject> _opponents)
	{
		if ((_avatar != null) && _avatar.hasValidSpells())
		{
			List<int> spellsToUse = _avatar.getSpellsToUse();
			if (spellsToUse.Count != 0)
			{
				// Unity's integer Random.Range excludes the upper bound, so with 3 spells indices
				// 0, 1 and 2 are drawn. With 1 spell the range is (0, 1), which yields 0.
				int key = Random.Range(0, spellsToUse.Count);
				int num2 = 0;
				bool flag = false;
				bool flag2 = false;
				for (int i = 0; i < _opponents.Count; i++)
				{
					Creature component = _opponents[i].GetComponent<Creature>();
					if (!component.IsDead)
					{
						num2++;
					}
					flag |= component.IsBoss;
					flag2 |= component.IsMiniBoss;
				}
				// target is null when every friend is dead. The spell still runs with a null ally
				// target.
				GameObject target = selectAliveCreature(_friends);
				GameObject enemy = null;
				if ((playersTarget() != null) && !_avatar.IsEnemy)
				{
					enemy = playersTarget();
				}
				else
				{
					enemy = selectAliveCreature(_opponents);
				}
				GameObject obj3 = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
				if ((obj3 != null) && (obj3.GetComponent<ScreenUI>() != null))
				{
					if (target != null)
					{
						obj3.GetComponent<ScreenUI>().GameScene.setAllyTarget(target.GetComponent<Creature>());
					}
					// enemy is null if no opponent is alive and the player has no pick, so this
					// line needs a living opponent.
					obj3.GetComponent<ScreenUI>().GameScene.setCombatTarget(enemy.GetComponent<Creature>());
					obj3.GetComponent<ScreenUI>().GameScene.setSpellIdxSelected(key);
				}
				// The spell runs only against two or more living opponents, a boss or mini-boss,
				// or on the last wave. Otherwise the turn returns false.
				if (((num2 >= 2) || flag) || (flag2 || obj3.GetComponent<ScreenUI>().GameScene.CurrentSceneConfig.IsLastWave))
				{
					_avatar.getSpellAt(spellsToUse[key]).execute(_avatar.gameObject.GetComponent<Avatar>(), target, enemy, true);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Picks a spell and target for a creature and hands them to the scene. It does not cast.
	/// Returns false when no spell or target exists.
	/// </summary>
	public static bool getBestMovement(Creature _current, List<GameObject> _friends, List<GameObject> _opponents, Scene _scene)
	{
		if ((_current != null) && _current.hasValidSpells())
		{
			bool flag = !_current.IsEnemy;
			AIManager.EWho ally = AIManager.EWho.E_ALLY;
			if (!flag)
			{
				ally = AIManager.EWho.E_ENEMY;
				if (_current.IsBoss)
				{
					ally = AIManager.EWho.E_BOSS;
				}
			}
			List<int> spellsToUse = getSpellsToUse(_current, _friends, _opponents, ally);
			if (spellsToUse.Count != 0)
			{
				float num2 = Random.Range(0f, 1f);
				int num3 = -1;
				// The last usable spell is taken outright if it is the only one, or when the roll
				// falls in the top getProbSpell3 share. For example, prob 0.2 means a roll of 0.8
				// or more.
				if ((spellsToUse.Count == 1) || (num2 >= (1f - AIManager.Instance.getProbSpell3(ally))))
				{
					num3 = spellsToUse.Count - 1;
				}
				else if (spellsToUse.Count == 2)
				{
					num3 = 0;
				}
				else
				{
					// This repeats the test above, which already failed, so the result is always 0
					// here.
					num3 = (num2 >= (1f - AIManager.Instance.getProbSpell3(ally))) ? 1 : 0;
				}
				int num4 = spellsToUse[num3];
				CreatureActiveSpell spell = _current.getSpellAt(num4);
				GameObject target = selectTargetForSpell(spell, _current, _friends, _opponents, _scene, ally);
				if (target == null)
				{
					Debug.LogWarning("No targets available for " + _current.name + "'s spell");
					return false;
				}
				Creature component = target.GetComponent<Creature>();
				GameObject obj3 = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
				if ((obj3 != null) && (obj3.GetComponent<ScreenUI>() != null))
				{
					// The ally target is set when the target is on the caster's side.
					if (!component.IsEnemy ^ _current.IsEnemy)
					{
						obj3.GetComponent<ScreenUI>().GameScene.setAllyTarget(component);
					}
					obj3.GetComponent<ScreenUI>().GameScene.setCombatTarget(component);
					obj3.GetComponent<ScreenUI>().GameScene.setSpellIdxSelected(num4);
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds the spell indices worth casting now. Index 0 is always kept. The others are kept only
	/// if they have something to act on.
	/// </summary>
	private static List<int> getSpellsToUse(Creature _current, List<GameObject> _friends, List<GameObject> _opponents, AIManager.EWho _who)
	{
		List<int> spellsToUse = _current.getSpellsToUse();
		List<int> list2 = new List<int>();
		list2.Add(0);
		for (int i = 1; i < spellsToUse.Count; i++)
		{
			int item = spellsToUse[i];
			CreatureActiveSpell spell = _current.getSpellAt(item);
			if (spell.containsRevive())
			{
				foreach (GameObject current in _friends)
				{
					Creature component = current.GetComponent<Creature>();
					if (!component.IsDead)
					{
						continue;
					}
					list2.Add(item);
					break;
				}
			}
			else if (spell.containsHeal() || spell.containsRegen())
			{
				foreach (GameObject obj3 in _friends)
				{
					Creature creature2 = obj3.GetComponent<Creature>();
					// Life over TotalLife gives a fraction. For example, 30 of 100 gives 0.3,
					// which is compared to the heal threshold. If both are integers the division
					// truncates.
					if (creature2.IsDead || !((creature2.Life / creature2.TotalLife) < AIManager.Instance.getHealMaxLifePercentage(_who)))
					{
						continue;
					}
					list2.Add(item);
					break;
				}
			}
			else if (spell.containsDebuffRemoval())
			{
				foreach (GameObject obj4 in _friends)
				{
					Creature creature3 = obj4.GetComponent<Creature>();
					if (creature3.IsDead || !creature3.hasDebuffs(string.Empty))
					{
						continue;
					}
					list2.Add(item);
					break;
				}
			}
			else if (spell.containsBuffRemoval())
			{
				foreach (GameObject obj5 in _opponents)
				{
					Creature creature4 = obj5.GetComponent<Creature>();
					if (creature4.IsDead || !creature4.hasBuffs(string.Empty))
					{
						continue;
					}
					list2.Add(item);
					break;
				}
			}
			else
			{
				list2.Add(item);
			}
		}
		return list2;
	}

	/// <summary>
	/// Chooses the target for a spell. Opponent spells honour taunt first. Friendly spells go to
	/// the boss in special dungeons, then to revive, cleanse or heal targets, and otherwise to a
	/// random living friend.
	/// </summary>
	private static GameObject selectTargetForSpell(CreatureActiveSpell _spell, Creature _current, List<GameObject> _friends, List<GameObject> _opponents, Scene _scene, AIManager.EWho _who)
	{
		bool flag = _spell.containsHeal() || _spell.containsRegen();
		bool flag2 = _spell.containsRevive();
		bool flag3 = _spell.containsBuffRemoval();
		bool flag4 = _spell.containsDebuffRemoval();
		if (_spell.targetsOpponent())
		{
			if (_current.tauntTarget() != null)
			{
				return _current.tauntTarget().gameObject;
			}
			if (flag3)
			{
				List<GameObject> list2 = new List<GameObject>();
				foreach (GameObject obj2 in _opponents)
				{
					Creature creature2 = obj2.GetComponent<Creature>();
					if (!creature2.IsDead && creature2.hasBuffs(string.Empty))
					{
						list2.Add(obj2);
					}
				}
				// Falls back to the player's pick when no opponent has buffs, or when an ally is
				// attacking and the player's pick is buffed. playersTarget may be null here.
				if ((list2.Count == 0) || (((playersTarget() != null) && (_who == AIManager.EWho.E_ALLY)) && list2.Contains(playersTarget())))
				{
					list2.Clear();
					list2.Add(playersTarget());
				}
				int num3 = Random.Range(0, list2.Count);
				return list2[num3];
			}
			float[] healThresholdPercentages = AIManager.Instance.getAttackHPThreshold(_who);
			// Each bucket m collects opponents at or below threshold m. An opponent may sit in
			// several buckets.
			List<GameObject>[] listArray2 = new List<GameObject>[healThresholdPercentages.Length];
			List<GameObject> list3 = new List<GameObject>();
			List<GameObject> list4 = new List<GameObject>();
			List<GameObject> list5 = new List<GameObject>();
			// An ally attacks the player's living pick and skips the weighted choice.
			if ((playersTarget() != null) && ((_who == AIManager.EWho.E_ALLY) && !playersTarget().GetComponent<Creature>().IsDead))
			{
				list5.Add(playersTarget());
			}
			else
			{
				for (int j = 0; j < listArray2.Length; j++)
				{
					listArray2[j] = new List<GameObject>();
				}
				for (int k = 0; k < _opponents.Count; k++)
				{
					Creature component = _opponents[k].GetComponent<Creature>();
					if (!component.IsDead)
					{
						list5.Add(_opponents[k]);
						float num6 = component.Life / component.TotalLife;
						for (int m = 0; m < healThresholdPercentages.Length; m++)
						{
							if (num6 <= healThresholdPercentages[m])
							{
								listArray2[m].Add(_opponents[k]);
							}
						}
						// A counter above 1 means element advantage and goes to list3. Exactly 1
						// means neutral.
						float num7 = CreatureConfigurations.Instance.getElement(_current.Element).getCounter(component.Element);
						if (num7 > 1f)
						{
							list3.Add(_opponents[k]);
						}
						else if (num7 == 1f)
						{
							list4.Add(_opponents[k]);
						}
					}
				}
				// Only buckets 0 and 1 are read, so at least two thresholds are assumed. Low-HP
				// targets win unless the roll chooses an advantaged opponent and one exists.
				if (listArray2[0].Count > 0)
				{
					float counterElement1stThresholdAttack = AIManager.Instance.getCounterElement1stThresholdAttack(_who);
					bool flag6 = Random.Range(0f, 1f) < counterElement1stThresholdAttack;
					if (!flag6 || (list3.Count == 0))
					{
						list5 = listArray2[0];
					}
					else
					{
						list5 = list3;
					}
				}
				else if (listArray2[1].Count > 0)
				{
					float probabilityPercentageCounterElement2ndThresholdAttack = AIManager.Instance.getCounterElement2ndThresholdAttack(_who);
					bool flag7 = Random.Range(0f, 1f) < probabilityPercentageCounterElement2ndThresholdAttack;
					if (!flag7 || (list3.Count == 0))
					{
						list5 = listArray2[1];
					}
					else
					{
						list5 = list3;
					}
				}
				else if (list3.Count > 0)
				{
					list5 = list3;
				}
			}
			// list5 holds every living opponent unless narrowed above. It is empty, and the index
			// fails, when all opponents are dead.
			return list5[Random.Range(0, list5.Count)];
		}
		if (_scene.IsSpecialDungeon)
		{
			Creature bossCreature = _scene.GetBossCreature();
			if (bossCreature != null)
			{
				return bossCreature.gameObject;
			}
		}
		if (flag2)
		{
			List<GameObject> list7 = new List<GameObject>();
			foreach (GameObject obj3 in _friends)
			{
				Creature creature4 = obj3.GetComponent<Creature>();
				if (creature4.IsDead)
				{
					list7.Add(obj3);
				}
			}
			// getSpellsToUse keeps revive only when a dead friend exists, so list7 is expected to
			// be non-empty.
			int num9 = Random.Range(0, list7.Count);
			return list7[num9];
		}
		if (flag4)
		{
			List<GameObject> list5 = new List<GameObject>();
			foreach (GameObject obj3 in _friends)
			{
				Creature creature5 = obj3.GetComponent<Creature>();
				if (!creature5.IsDead && creature5.hasDebuffs(string.Empty))
				{
					list5.Add(obj3);
				}
			}
			int num9 = Random.Range(0, list5.Count);
			return list5[num9];
		}
		if (flag)
		{
			float[] numArray2 = AIManager.Instance.getHealThresholdPercentages(_who);
			List<GameObject>[] listArray3 = new List<GameObject>[numArray2.Length];
			List<GameObject> list9 = new List<GameObject>();
			for (int n = 0; n < listArray3.Length; n++)
			{
				listArray3[n] = new List<GameObject>();
			}
			for (int num11 = 0; num11 < _friends.Count; num11++)
			{
				Creature creature6 = _friends[num11].GetComponent<Creature>();
				if (!creature6.IsDead)
				{
					list9.Add(_friends[num11]);
					float num12 = creature6.Life / creature6.TotalLife;
					// Unlike the attack buckets, each friend goes only into the first threshold it
					// meets. The earlier threshold lists are therefore preferred.
					for (int num13 = 0; num13 < numArray2.Length; num13++)
					{
						if (num12 <= numArray2[num13])
						{
							listArray3[num13].Add(_friends[num11]);
							break;
						}
					}
				}
			}
			foreach (List<GameObject> list8 in listArray3)
			{
				if (list8.Count > 0)
				{
					return list8[Random.Range(0, list8.Count)];
				}
			}
			// With no friend under any threshold, any living friend is healed.
			return list9[Random.Range(0, list9.Count)];
		}
		List<GameObject> list10 = new List<GameObject>();
		for (int num14 = 0; num14 < _friends.Count; num14++)
		{
			Creature creature7 = _friends[num14].GetComponent<Creature>();
			if (!creature7.IsDead)
			{
				list10.Add(_friends[num14]);
			}
		}
		return list10[Random.Range(0, list10.Count)];
	}
}
