/*
 * Chooses combat actions for creatures and avatars. getBestMovement keeps only the spells that
 * have a current use, picks one with AIManager probabilities and passes it to
 * selectTargetForSpell. That method weighs taunt, life thresholds, element counters and the
 * player's selection. The chosen spell index and target are written into the Scene but not cast.
 * getBestMovementAvatar picks a random spell and random targets and casts only in harder fights.
 * Every path reaches the Scene through the "UI" screen, which is also where playersTarget reads
 * the player's selected enemy.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI
{
	/// <summary>
	/// Returns the Scene's SelectedEnemyAutoMode object, or null when the "UI" screen is absent,
	/// has no ScreenUI, or nothing is selected.
	/// </summary>
	public static GameObject playersTarget()
	{
		if (ScreenManager.Instance.exists("UI"))
		{
			GameObject uiScreen = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			if ((uiScreen != null) && (uiScreen.GetComponent<ScreenUI>() != null))
			{
				Scene gameScene = uiScreen.GetComponent<ScreenUI>().GameScene;
				if (gameScene.SelectedEnemyAutoMode != null)
				{
					return gameScene.SelectedEnemyAutoMode.gameObject;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Scans for a living creature first, so the retry loop below cannot spin forever over an
	/// all-dead list. It then draws random indices until one lands on a living creature, so each
	/// living creature is equally likely. Returns null for an empty or all-dead list.
	/// </summary>
	public static GameObject selectAliveCreature(List<GameObject> _creatures)
	{
		bool anyAlive = false;
		int count = _creatures.Count;
		for (int i = 0; i < count; i++)
		{
			if (!_creatures[i].GetComponent<Creature>().IsDead)
			{
				anyAlive = true;
				break;
			}
		}
		if (anyAlive)
		{
			int index = -1;
			while (index == -1)
			{
				index = Random.Range(0, _creatures.Count);
				if (_creatures[index].GetComponent<Creature>().IsDead)
				{
					index = -1;
				}
			}
			return _creatures[index];
		}
		return null;
	}

	public static bool getBestMovementAvatar(Avatar _avatar, List<GameObject> _friends, List<GameObject> _opponents)
	{
		if ((_avatar != null) && _avatar.hasValidSpells())
		{
			List<int> spellsToUse = _avatar.getSpellsToUse();
			if (spellsToUse.Count != 0)
			{
				// Unity's integer Random.Range excludes the upper bound, so with 3 spells indices
				// 0, 1 and 2 are drawn. With 1 spell the range is (0, 1), which yields 0.
				int pick = Random.Range(0, spellsToUse.Count);
				// Counts only living opponents, but the boss and mini-boss flags are also set by
				// dead ones.
				int aliveOpponents = 0;
				bool hasBoss = false;
				bool hasMiniBoss = false;
				for (int i = 0; i < _opponents.Count; i++)
				{
					Creature opponent = _opponents[i].GetComponent<Creature>();
					if (!opponent.IsDead)
					{
						aliveOpponents++;
					}
					hasBoss |= opponent.IsBoss;
					hasMiniBoss |= opponent.IsMiniBoss;
				}
				GameObject target = selectAliveCreature(_friends);
				GameObject enemy = null;
				// A player-side avatar attacks the player's own selection when there is one; enemy
				// avatars always draw a random living opponent.
				if ((playersTarget() != null) && !_avatar.IsEnemy)
				{
					enemy = playersTarget();
				}
				else
				{
					enemy = selectAliveCreature(_opponents);
				}
				GameObject uiScreen = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
				if ((uiScreen != null) && (uiScreen.GetComponent<ScreenUI>() != null))
				{
					if (target != null)
					{
						uiScreen.GetComponent<ScreenUI>().GameScene.setAllyTarget(target.GetComponent<Creature>());
					}
					uiScreen.GetComponent<ScreenUI>().GameScene.setCombatTarget(enemy.GetComponent<Creature>());
					uiScreen.GetComponent<ScreenUI>().GameScene.setSpellIdxSelected(pick);
				}
				// Example: with one living opponent, no boss or mini-boss and not the last wave,
				// nothing is cast and false is returned, though the targets were already stored.
				if (((aliveOpponents >= 2) || hasBoss) || (hasMiniBoss || uiScreen.GetComponent<ScreenUI>().GameScene.CurrentSceneConfig.IsLastWave))
				{
					_avatar.getSpellAt(spellsToUse[pick]).execute(_avatar.gameObject.GetComponent<Avatar>(), target, enemy, true);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true after storing a spell index and target in the Scene without executing the
	/// spell. Returns false when there are no valid spells or no target.
	/// </summary>
	public static bool getBestMovement(Creature _current, List<GameObject> _friends, List<GameObject> _opponents, Scene _scene)
	{
		if ((_current != null) && _current.hasValidSpells())
		{
			bool isAlly = !_current.IsEnemy;
			// who selects which AIManager tuning set is used; bosses are enemies that get their
			// own set.
			AIManager.EWho who = AIManager.EWho.E_ALLY;
			if (!isAlly)
			{
				who = AIManager.EWho.E_ENEMY;
				if (_current.IsBoss)
				{
					who = AIManager.EWho.E_BOSS;
				}
			}
			List<int> spellsToUse = getSpellsToUse(_current, _friends, _opponents, who);
			if (spellsToUse.Count != 0)
			{
				float roll = Random.Range(0f, 1f);
				int pick = -1;
				// The last usable spell wins when it is the only one, or when the roll falls in
				// the top getProbSpell3 fraction. Example: with probability 0.3, a roll of 0.75 is
				// at least 0.7 and takes the last. With two spells and a lower roll, position 0 is
				// used.
				if ((spellsToUse.Count == 1) || (roll >= (1f - AIManager.Instance.getProbSpell3(who))))
				{
					pick = spellsToUse.Count - 1;
				}
				else if (spellsToUse.Count == 2)
				{
					pick = 0;
				}
				else
				{
					pick = (roll >= (1f - AIManager.Instance.getProbSpell3(who))) ? 1 : 0;
				}
				// pick is a position in the filtered list; spellIdx is the creature's own spell
				// index, which getSpellAt and the Scene take.
				int spellIdx = spellsToUse[pick];
				CreatureActiveSpell spell = _current.getSpellAt(spellIdx);
				GameObject target = selectTargetForSpell(spell, _current, _friends, _opponents, _scene, who);
				if (target == null)
				{
					Debug.LogWarning("No targets available for " + _current.name + "'s spell");
					return false;
				}
				Creature targetCreature = target.GetComponent<Creature>();
				GameObject uiScreen = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
				if ((uiScreen != null) && (uiScreen.GetComponent<ScreenUI>() != null))
				{
					// True when target and caster are on the same side. For an ally casting on an
					// ally, (!false) ^ false gives true; for an enemy on an enemy, false ^ true
					// gives true.
					if (!targetCreature.IsEnemy ^ _current.IsEnemy)
					{
						uiScreen.GetComponent<ScreenUI>().GameScene.setAllyTarget(targetCreature);
					}
					uiScreen.GetComponent<ScreenUI>().GameScene.setCombatTarget(targetCreature);
					uiScreen.GetComponent<ScreenUI>().GameScene.setSpellIdxSelected(spellIdx);
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Keeps spell index 0 unconditionally, then judges each later entry of the creature's list by
	/// the first matching kind. Revive is kept if any friend is dead. Heal or regen is kept if a
	/// living friend is below the heal life limit. Debuff removal is kept if a living friend has
	/// debuffs, and buff removal if a living opponent has buffs. Other spells are always kept.
	/// Order is preserved, and each spell is added at most once thanks to the breaks.
	/// </summary>
	private static List<int> getSpellsToUse(Creature _current, List<GameObject> _friends, List<GameObject> _opponents, AIManager.EWho _who)
	{
		List<int> spellsToUse = _current.getSpellsToUse();
		List<int> usableSpells = new List<int>();
		usableSpells.Add(0);
		for (int i = 1; i < spellsToUse.Count; i++)
		{
			int spellIdx = spellsToUse[i];
			CreatureActiveSpell spell = _current.getSpellAt(spellIdx);
			if (spell.containsRevive())
			{
				foreach (GameObject friend in _friends)
				{
					Creature creature = friend.GetComponent<Creature>();
					if (!creature.IsDead)
					{
						continue;
					}
					usableSpells.Add(spellIdx);
					break;
				}
			}
			else if (spell.containsHeal() || spell.containsRegen())
			{
				foreach (GameObject friend in _friends)
				{
					Creature creature = friend.GetComponent<Creature>();
					// Example: with a limit of 0.5, a friend at 0.4 of total life makes the heal
					// usable; one at exactly 0.5 does not.
					if (creature.IsDead || !((creature.Life / creature.TotalLife) < AIManager.Instance.getHealMaxLifePercentage(_who)))
					{
						continue;
					}
					usableSpells.Add(spellIdx);
					break;
				}
			}
			else if (spell.containsDebuffRemoval())
			{
				foreach (GameObject friend in _friends)
				{
					Creature creature = friend.GetComponent<Creature>();
					if (creature.IsDead || !creature.hasDebuffs(string.Empty))
					{
						continue;
					}
					usableSpells.Add(spellIdx);
					break;
				}
			}
			else if (spell.containsBuffRemoval())
			{
				foreach (GameObject opponent in _opponents)
				{
					Creature creature = opponent.GetComponent<Creature>();
					if (creature.IsDead || !creature.hasBuffs(string.Empty))
					{
						continue;
					}
					usableSpells.Add(spellIdx);
					break;
				}
			}
			else
			{
				usableSpells.Add(spellIdx);
			}
		}
		return usableSpells;
	}

	/// <summary>
	/// Opponent-targeting spells go through taunt, buff removal, then life and element scoring.
	/// Other spells go to the special-dungeon boss, then a dead friend for revive, a debuffed
	/// friend, a low-life friend for heals, or else any living friend.
	/// </summary>
	private static GameObject selectTargetForSpell(CreatureActiveSpell _spell, Creature _current, List<GameObject> _friends, List<GameObject> _opponents, Scene _scene, AIManager.EWho _who)
	{
		bool heals = _spell.containsHeal() || _spell.containsRegen();
		bool revives = _spell.containsRevive();
		bool removesBuffs = _spell.containsBuffRemoval();
		bool removesDebuffs = _spell.containsDebuffRemoval();
		if (_spell.targetsOpponent())
		{
			// A taunting opponent overrides every other rule for opponent-targeting spells.
			if (_current.tauntTarget() != null)
			{
				return _current.tauntTarget().gameObject;
			}
			if (removesBuffs)
			{
				List<GameObject> buffed = new List<GameObject>();
				foreach (GameObject opponent in _opponents)
				{
					Creature creature = opponent.GetComponent<Creature>();
					if (!creature.IsDead && creature.hasBuffs(string.Empty))
					{
						buffed.Add(opponent);
					}
				}
				// The player's selection replaces the buffed list when no opponent is buffed, or
				// when an ally caster's selection is itself buffed.
				if ((buffed.Count == 0) || (((playersTarget() != null) && (_who == AIManager.EWho.E_ALLY)) && buffed.Contains(playersTarget())))
				{
					buffed.Clear();
					buffed.Add(playersTarget());
				}
				return buffed[Random.Range(0, buffed.Count)];
			}
			float[] attackHPThresholds = AIManager.Instance.getAttackHPThreshold(_who);
			List<GameObject>[] lowHPBuckets = new List<GameObject>[attackHPThresholds.Length];
			List<GameObject> advantaged = new List<GameObject>();
			List<GameObject> neutral = new List<GameObject>();
			List<GameObject> candidates = new List<GameObject>();
			// A player-side caster with a living player selection targets it directly and skips
			// all scoring.
			if ((playersTarget() != null) && ((_who == AIManager.EWho.E_ALLY) && !playersTarget().GetComponent<Creature>().IsDead))
			{
				candidates.Add(playersTarget());
			}
			else
			{
				for (int j = 0; j < lowHPBuckets.Length; j++)
				{
					lowHPBuckets[j] = new List<GameObject>();
				}
				for (int k = 0; k < _opponents.Count; k++)
				{
					Creature creature = _opponents[k].GetComponent<Creature>();
					if (!creature.IsDead)
					{
						candidates.Add(_opponents[k]);
						float lifeFraction = creature.Life / creature.TotalLife;
						// There is no break here, so an opponent joins every bucket whose
						// threshold it is at or under. With thresholds 0.25 and 0.5, an opponent
						// at 0.2 goes into both buckets and one at 0.4 only into the second.
						for (int m = 0; m < attackHPThresholds.Length; m++)
						{
							if (lifeFraction <= attackHPThresholds[m])
							{
								lowHPBuckets[m].Add(_opponents[k]);
							}
						}
						// A counter above 1 means element advantage and goes to advantaged. Exactly 1
						// means neutral.
						float counter = CreatureConfigurations.Instance.getElement(_current.Element).getCounter(creature.Element);
						if (counter > 1f)
						{
							advantaged.Add(_opponents[k]);
						}
						else if (counter == 1f)
						{
							neutral.Add(_opponents[k]);
						}
					}
				}
				// Bucket 0 is tried before bucket 1, so the threshold array needs at least two
				// entries. A roll below the configured probability prefers element-advantaged
				// opponents when any exist; for example, probability 0.3 and roll 0.2 choose
				// advantaged. With no low-life opponents, advantaged ones are still preferred when
				// present.
				if (lowHPBuckets[0].Count > 0)
				{
					float counterElement1stThresholdAttack = AIManager.Instance.getCounterElement1stThresholdAttack(_who);
					bool preferAdvantaged = Random.Range(0f, 1f) < counterElement1stThresholdAttack;
					if (!preferAdvantaged || (advantaged.Count == 0))
					{
						candidates = lowHPBuckets[0];
					}
					else
					{
						candidates = advantaged;
					}
				}
				else if (lowHPBuckets[1].Count > 0)
				{
					float probabilityPercentageCounterElement2ndThresholdAttack = AIManager.Instance.getCounterElement2ndThresholdAttack(_who);
					bool preferAdvantaged = Random.Range(0f, 1f) < probabilityPercentageCounterElement2ndThresholdAttack;
					if (!preferAdvantaged || (advantaged.Count == 0))
					{
						candidates = lowHPBuckets[1];
					}
					else
					{
						candidates = advantaged;
					}
				}
				else if (advantaged.Count > 0)
				{
					candidates = advantaged;
				}
			}
			// candidates holds every living opponent unless narrowed above. It is empty, and the index
			// fails, when all opponents are dead.
			return candidates[Random.Range(0, candidates.Count)];
		}
		// In special dungeons, every spell that does not target opponents goes to the boss
		// creature when one exists, before the revive, debuff and heal rules.
		if (_scene.IsSpecialDungeon)
		{
			Creature bossCreature = _scene.GetBossCreature();
			if (bossCreature != null)
			{
				return bossCreature.gameObject;
			}
		}
		if (revives)
		{
			List<GameObject> dead = new List<GameObject>();
			foreach (GameObject friend in _friends)
			{
				Creature creature = friend.GetComponent<Creature>();
				if (creature.IsDead)
				{
					dead.Add(friend);
				}
			}
			// getSpellsToUse keeps revive only when a dead friend exists, so dead is expected to
			// be non-empty.
			return dead[Random.Range(0, dead.Count)];
		}
		// Picks uniformly among living friends that carry debuffs.
		if (removesDebuffs)
		{
			List<GameObject> debuffed = new List<GameObject>();
			foreach (GameObject friend in _friends)
			{
				Creature creature = friend.GetComponent<Creature>();
				if (!creature.IsDead && creature.hasDebuffs(string.Empty))
				{
					debuffed.Add(friend);
				}
			}
			return debuffed[Random.Range(0, debuffed.Count)];
		}
		if (heals)
		{
			float[] healThresholds = AIManager.Instance.getHealThresholdPercentages(_who);
			List<GameObject>[] lowHPBuckets = new List<GameObject>[healThresholds.Length];
			List<GameObject> healCandidates = new List<GameObject>();
			for (int n = 0; n < lowHPBuckets.Length; n++)
			{
				lowHPBuckets[n] = new List<GameObject>();
			}
			for (int k = 0; k < _friends.Count; k++)
			{
				Creature creature = _friends[k].GetComponent<Creature>();
				if (!creature.IsDead)
				{
					healCandidates.Add(_friends[k]);
					float lifeFraction = creature.Life / creature.TotalLife;
					// Unlike the attack buckets, this loop stops at the first matching threshold,
					// so each friend sits in one bucket. Buckets are then scanned in array order.
					// Example: with thresholds 0.3 and 0.6, a friend at 0.2 lands in the first and
					// one at 0.5 in the second. A friend above every threshold is only reached
					// through the fallback to any living friend.
					for (int m = 0; m < healThresholds.Length; m++)
					{
						if (lifeFraction <= healThresholds[m])
						{
							lowHPBuckets[m].Add(_friends[k]);
							break;
						}
					}
				}
			}
			foreach (List<GameObject> bucket in lowHPBuckets)
			{
				if (bucket.Count > 0)
				{
					return bucket[Random.Range(0, bucket.Count)];
				}
			}
			return healCandidates[Random.Range(0, healCandidates.Count)];
		}
		// Spells of any other kind go to a random living friend.
		List<GameObject> aliveFriends = new List<GameObject>();
		for (int k = 0; k < _friends.Count; k++)
		{
			Creature creature = _friends[k].GetComponent<Creature>();
			if (!creature.IsDead)
			{
				aliveFriends.Add(_friends[k]);
			}
		}
		return aliveFriends[Random.Range(0, aliveFriends.Count)];
	}
}
