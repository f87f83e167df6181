/*
 * Holds three string-keyed tables of CreatureData: base templates and bosses built from the
 * definitions, and obtained creatures keyed by instance id and filled from JSON. Obtained
 * creatures are always clones of a base or boss template, made by cloneFromBase. Lookups through
 * get search obtained, then base, then bosses. The static comparers and max-stat helpers reach the
 * data through the lazily created Instance. A static table of maximum stats is rebuilt on the next
 * getMaxStat call after any add, swap or remove sets sIsDirty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class CreatureManager : IContentManager
{
	/// <summary>
	/// Base templates keyed by definition key; only definitions whose "status" is "enabled" are
	/// included.
	/// </summary>
	private Dictionary<string, CreatureData> mCreatures = null;
	/// <summary>
	/// Boss templates, taken from every definition in the boss category with no status filter.
	/// </summary>
	private Dictionary<string, CreatureData> mBossCreatures = null;
	/// <summary>
	/// Obtained creatures keyed by instance id, not by sku. Null until addCreatures or
	/// loadPersistence runs; reloadContent does not touch it, and while it is null addCreature
	/// returns an empty string.
	/// </summary>
	private Dictionary<string, CreatureData> mObtainedCreatures = null;	
	private static CreatureManager sInstance = null;
	/// <summary>
	/// Starts true so the first getMaxStat call fills the table; addCreature, swapCreature and
	/// removeCreature set it again, and __recalculateValues clears it.
	/// </summary>
	private static bool sIsDirty = true;
	/// <summary>
	/// Maximum value per stat type, with a second key choosing the value with runes (true) or
	/// without (false); it has no entry for unknown.
	/// </summary>
	private static Dictionary<CreatureData.eStatType, Dictionary<bool, float>> sLUTMaxValues = null;

	/// <summary>
	/// Private, so the only instance comes from Instance; it builds the base and boss tables at
	/// once.
	/// </summary>
	private CreatureManager()
	{
		reloadContent();
	}


	/// <summary>
	/// Sort order: null keys first, then keys that resolve to no creature, then favourites, higher
	/// rank, higher level, element in ascending enum order, and finally descending key order.
	/// Example: two non-favourites of rank 5 and rank 3 give -1 for (5, 3), so rank 5 sorts first.
	/// Keys are resolved through get, so obtained ids and base skus both work.
	/// </summary>
	static int skuCompare(string _lhs, string _rhs)
	{
		if(_lhs == null)
		{
			if(_rhs == null)
				return 0;
			else
				return -1;	
		}
		else
		{
			if(_rhs == null)
				return 1;
		}

		// Static, so the data is reached through the singleton.
		CreatureData lhs = CreatureManager.Instance.get(_lhs);
		CreatureData rhs = CreatureManager.Instance.get(_rhs);

		// Check this twice (lib PVP can exchange lhs and rhs)
		if(lhs == null)
		{
			if(rhs == null)
				return 0;
			else
				return -1;	
		}
		else
		{
			if(rhs == null)
				return 1;
		}

		// bool.CompareTo ranks true above false; negating it puts favourites first. Example: lhs
		// favourite, rhs not gives CompareTo 1 and a result of -1.
		int res = lhs.IsFavorite.CompareTo(rhs.IsFavorite);	
		if(res !=  0)
			return -res;

		if(lhs.Rank > rhs.Rank)
			return -1;
		else if(lhs.Rank < rhs.Rank)
			return 1;

		if(lhs.Level > rhs.Level)
			return -1;
		else if(lhs.Level < rhs.Level)
			return 1;
		
		// Elements are compared as enum values, so this key follows the enum's declaration order
		// and, unlike rank and level, sorts ascending.
		IMission.eElement lhseval = IMission.CategoryElementStrToEnum(lhs.Element);
		IMission.eElement rhseval = IMission.CategoryElementStrToEnum(rhs.Element);
		
		if(lhseval > rhseval)
			return 1;
		else if(lhseval < rhseval)
			return -1;

		// Last tie-break, descending by string.Compare. It returns 0 only when both Sku values
		// match, e.g. two obtained copies of one template at equal rank and level. List.Sort is
		// unstable, so such entries may come back in any order.
		if (string.Compare(lhs.Sku, rhs.Sku) > 0)
		{
						return -1;
		}
        else if (string.Compare(lhs.Sku, rhs.Sku) < 0)
    		return 1;
    	else
    	    return 0;
	}
	
	/// <summary>
	/// Same order as skuCompare without the level and element keys: favourite, higher rank, then
	/// descending key.
	/// </summary>
	static int skuCompareRankAndSku(string _lhs, string _rhs)
	{
		if(_lhs == null)
		{
			if(_rhs == null)
				return 0;
			else
				return -1;	
		}
		else
		{
			if(_rhs == null)
				return 1;
		}
	
		CreatureData lhs = CreatureManager.Instance.get(_lhs);
		CreatureData rhs = CreatureManager.Instance.get(_rhs);

		// Check this twice (lib PVP can exchange lhs and rhs)
		if(lhs == null)
		{
			if(rhs == null)
				return 0;
			else
				return -1;	
		}
		else
		{
			if(rhs == null)
				return 1;
		}
	
		int res = lhs.IsFavorite.CompareTo(rhs.IsFavorite);	
		if(res !=  0)
			return -res;

		if(lhs.Rank > rhs.Rank)
			return -1;
		else if(lhs.Rank < rhs.Rank)
			return 1;

		if (string.Compare(lhs.Sku, rhs.Sku) > 0)
		{
						return -1;
		}
        else if (string.Compare(lhs.Sku, rhs.Sku) < 0)
    		return 1;
    	else
    	    return 0;
	}

	/// <summary>
	/// Maps each stat type to its scan helper; unknown and any type not listed give 0.
	/// </summary>
	private static float __getMaxStat(CreatureData.eStatType _type, bool _withRunes)
	{
		switch(_type)
		{
			case CreatureData.eStatType.hp:
				return __getMaxLife(_withRunes);
			case CreatureData.eStatType.attack:
				return __getMaxAttack(_withRunes);
			case CreatureData.eStatType.defense:
				return __getMaxDefense(_withRunes);
			case CreatureData.eStatType.criticalDamage:
				return __getMaxCritical(_withRunes);
			case CreatureData.eStatType.criticalChance:
				return __getMaxCriticalProbability(_withRunes);
			case CreatureData.eStatType.speed:
				return __getMaxSpeed(_withRunes);
			case CreatureData.eStatType.resistance:
				return __getMaxResistance(_withRunes);
			case CreatureData.eStatType.accuracy:
				return __getMaxAccuracy(_withRunes);
		}
		
		return 0.0f;
	}

	/// <summary>
	/// Rebuilds the whole table on first use or after any change, then reads it. unknown returns 0
	/// before the lookup because the table has no entry for it.
	/// </summary>
	public static float getMaxStat(CreatureData.eStatType _type, bool _withRunes)
	{
		if(sLUTMaxValues == null || sIsDirty)
			__recalculateValues();

		if(_type == CreatureData.eStatType.unknown)
			return 0;

		return sLUTMaxValues[_type][_withRunes];
	}

	/// <summary>
	/// Scans every obtained creature for the highest attack, starting from 0, so an empty
	/// collection or only negative values yield 0. With runes, the result is the largest flat
	/// attack rune plus the largest "attack%" rune applied to that maximum. Example: max 200, flat
	/// 30, percent 10 gives 30 + 10 * 200 * 0.01 = 50.
	/// </summary>
	private static float __getMaxAttack(bool _withRunes)
	{
		float maxAttack = 0.0f;
		int numOwnedCreatures = CreatureManager.Instance.CountObtained;
		for(int i = 0; i < numOwnedCreatures; i++)
		{
			CreatureData data = CreatureManager.Instance.getObtainedCreatureAt(i);				
			if(data != null  && data.getStat(CreatureData.eStatType.attack) > maxAttack)
				maxAttack = data.getStat (CreatureData.eStatType.attack);
		}
		
		if(_withRunes)
			maxAttack = RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.attack.ToString()) + RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.attack.ToString() + "%") * maxAttack * 0.01f;
		
		return maxAttack;
	}
	
	/// <summary>
	/// Same scan and rune formula as __getMaxAttack, applied to hp.
	/// </summary>
	private static float __getMaxLife(bool _withRunes)
	{
		float maxLife = 0.0f;
		int numOwnedCreatures = CreatureManager.Instance.CountObtained;
		for(int i = 0; i < numOwnedCreatures; i++)
		{
			CreatureData data = CreatureManager.Instance.getObtainedCreatureAt(i);				
			if(data != null && data.getStat (CreatureData.eStatType.hp) > maxLife)
				maxLife = data.getStat (CreatureData.eStatType.hp);
		}   
		
		if(_withRunes)
			maxLife = RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.hp.ToString()) + RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.hp.ToString() + "%") * maxLife * 0.01f;
		
		return maxLife;
	}
	
	/// <summary>
	/// Same scan and rune formula as __getMaxAttack, applied to speed.
	/// </summary>
	private static float __getMaxSpeed(bool _withRunes)
	{
		float maxSpeed = 0.0f;
		int numOwnedCreatures = CreatureManager.Instance.CountObtained;
		for(int i = 0; i < numOwnedCreatures; i++)
		{
			CreatureData data = CreatureManager.Instance.getObtainedCreatureAt(i);				
			if(data != null && data.getStat (CreatureData.eStatType.speed) > maxSpeed)
				maxSpeed = data.getStat (CreatureData.eStatType.speed);
		}

		if(_withRunes)
			maxSpeed = RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.speed.ToString()) + RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.speed.ToString() + "%") * maxSpeed * 0.01f;
		
		return maxSpeed;
	}
	
	/// <summary>
	/// Same scan and rune formula as __getMaxAttack, applied to criticalDamage.
	/// </summary>
	private static float __getMaxCritical(bool _withRunes)
	{
		float maxCritical = 0.0f;
		int numOwnedCreatures = CreatureManager.Instance.CountObtained;
		for(int i = 0; i < numOwnedCreatures; i++)
		{
			CreatureData data = CreatureManager.Instance.getObtainedCreatureAt(i);				
			if(data != null && data.getStat (CreatureData.eStatType.criticalDamage) > maxCritical)
				maxCritical = data.getStat (CreatureData.eStatType.criticalDamage);
		}

		if(_withRunes)
			maxCritical = RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.criticalDamage.ToString()) + RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.criticalDamage.ToString() + "%") * maxCritical * 0.01f;
		
		return maxCritical;
	}
	
	/// <summary>
	/// Same scan and rune formula as __getMaxAttack, applied to criticalChance.
	/// </summary>
	private static float __getMaxCriticalProbability(bool _withRunes)
	{
		float critProb = 0.0f;
		int numOwnedCreatures = CreatureManager.Instance.CountObtained;
		for(int i = 0; i < numOwnedCreatures; i++)
		{
			CreatureData data = CreatureManager.Instance.getObtainedCreatureAt(i);				
			if(data != null && data.getStat (CreatureData.eStatType.criticalChance) > critProb)
				critProb = data.getStat (CreatureData.eStatType.criticalChance);
		}
		
		if(_withRunes)
			critProb = RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.criticalChance.ToString()) + RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.criticalChance.ToString() + "%") * critProb* 0.01f;
		
		return critProb;
	}
	
	/// <summary>
	/// Same scan and rune formula as __getMaxAttack, applied to defense.
	/// </summary>
	private static float __getMaxDefense(bool _withRunes)
	{
		float maxDef = 0.0f;
		int numOwnedCreatures = CreatureManager.Instance.CountObtained;
		for(int i = 0; i < numOwnedCreatures; i++)
		{
			CreatureData data = CreatureManager.Instance.getObtainedCreatureAt(i);				
			if(data != null && data.getStat (CreatureData.eStatType.defense) > maxDef)
				maxDef = data.getStat (CreatureData.eStatType.defense);
		}

		if(_withRunes)
			maxDef = RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.defense.ToString()) + RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.defense.ToString() + "%") * maxDef * 0.01f;

		return maxDef;
	}

	/// <summary>
	/// Same scan and rune formula as __getMaxAttack, applied to resistance.
	/// </summary>
	private static float __getMaxResistance(bool _withRunes)
	{
		float resistance = 0.0f;
		int numOwnedCreatures = CreatureManager.Instance.CountObtained;
		for(int i = 0; i < numOwnedCreatures; i++)
		{
			CreatureData data = CreatureManager.Instance.getObtainedCreatureAt(i);				
			if(data != null && data.getStat (CreatureData.eStatType.resistance) > resistance)
				resistance = data.getStat (CreatureData.eStatType.resistance);
		}
		
		if(_withRunes)
			resistance = RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.resistance.ToString()) + RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.resistance.ToString() + "%") * resistance * 0.01f;
		
		return resistance;
	}

	/// <summary>
	/// Same scan and rune formula as __getMaxAttack, applied to accuracy.
	/// </summary>
	private static float __getMaxAccuracy(bool _withRunes)
	{
		float accuracy = 0.0f;
		int numOwnedCreatures = CreatureManager.Instance.CountObtained;
		for(int i = 0; i < numOwnedCreatures; i++)
		{
			CreatureData data = CreatureManager.Instance.getObtainedCreatureAt(i);				
			if(data != null && data.getStat (CreatureData.eStatType.accuracy) > accuracy)
				accuracy = data.getStat (CreatureData.eStatType.accuracy);
		}
		
		if(_withRunes)
			accuracy = RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.accuracy.ToString()) + RuneManager.Instance.getMaxStatByName (CreatureData.eStatType.accuracy.ToString() + "%") * accuracy * 0.01f;
		
		return accuracy;
	}

	/// <summary>
	/// Creates the table once with zeroed entries for every stat type except unknown, so the
	/// indexing below never misses a key. It then recomputes both rune variants of every stat and
	/// clears the dirty flag.
	/// </summary>
	private static void __recalculateValues()
	{
		if(sLUTMaxValues == null)
		{
			sLUTMaxValues = new Dictionary<CreatureData.eStatType, Dictionary<bool, float>>();
			
			foreach(CreatureData.eStatType t in Enum.GetValues(typeof(CreatureData.eStatType)))
			{
				if(t == CreatureData.eStatType.unknown)
					continue;
				
				sLUTMaxValues[t] = new Dictionary<bool, float>();
				sLUTMaxValues[t][true] = 0.0f;
				sLUTMaxValues[t][false] = 0.0f;
			}
		}
		
		
		foreach(CreatureData.eStatType t in Enum.GetValues(typeof(CreatureData.eStatType)))
		{
			if(t == CreatureData.eStatType.unknown)
				continue;
			
			sLUTMaxValues[t][true] = __getMaxStat(t, true);
			sLUTMaxValues[t][false] = __getMaxStat(t, false);
		}
		
		sIsDirty = false;
	}
	
	public int Count
	{
		get
		{
			return (mCreatures != null ? mCreatures.Count : 0);
		}
	}
	
	public int CountBosses
	{
		get
		{
			return (mBossCreatures != null ? mBossCreatures.Count : 0);
		}
	}

	public int CountObtained
	{
		get
		{
			return (mObtainedCreatures != null ? mObtainedCreatures.Count : 0);
		}
	}

	/// <summary>
	/// Obtained ids, copied into a new list; null if nothing has been loaded.
	/// </summary>
	public List<string> ObtainedSkus
	{
		get
		{
			return (mObtainedCreatures != null ? mObtainedCreatures.Keys.ToList() : null);
		}
	}

	public List<string> Skus
	{
		get
		{
			return (mCreatures != null ? mCreatures.Keys.ToList() : null);
		}
	}

	/// <summary>
	/// New list of all base keys in skuCompare order; null when the base table is not built.
	/// </summary>
	public List<string> SorteredSkus
	{
		get
		{
			if(mCreatures != null)
			{
				List<string> lSortedSkus = mCreatures.Keys.ToList();
				
				lSortedSkus.Sort(skuCompare);	
				
				return lSortedSkus;
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Leaves out base keys ending in "b", then sorts with skuCompare.
	/// </summary>
	public List<string> SorteredBasicSkus
	{
		get
		{
			if(mCreatures != null)
			{
				List<string> lSortedSkus = new List<string>();
				foreach(string sku in mCreatures.Keys)
				{
					if(!sku.EndsWith("b"))
						lSortedSkus.Add(sku);
				}
				lSortedSkus.Sort(skuCompare);	
				
				return lSortedSkus;
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// All base keys in skuCompareRankAndSku order.
	/// </summary>
	public List<string> SorteredSkusByRankAndSku
	{
		get
		{
			if(mCreatures != null)
			{
				List<string> lSortedSkus = mCreatures.Keys.ToList();
				
				lSortedSkus.Sort(skuCompareRankAndSku);	
				
				return lSortedSkus;
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Obtained ids in skuCompare order; the comparer resolves each id through get.
	/// </summary>
	public List<string> SorteredObtainedSkus
	{
		get
		{
			if(mObtainedCreatures != null)
			{
				List<string> lSortedSkus = mObtainedCreatures.Keys.ToList();

				lSortedSkus.Sort(skuCompare);	
				
				return lSortedSkus;
			}
			else
			{
				return null;
			}
		}
	}
	
	/// <summary>
	/// Obtained ids in skuCompareRankAndSku order.
	/// </summary>
	public List<string> SorteredObtainedSkusByRankAndSku
	{
		get
		{
			if(mObtainedCreatures != null)
			{
				List<string> lSortedSkus = mObtainedCreatures.Keys.ToList();
				
				lSortedSkus.Sort(skuCompareRankAndSku);	
				
				return lSortedSkus;
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Base keys not ending in "b", in skuCompareRankAndSku order.
	/// </summary>
	public List<string> SorteredBasicSkusByRankAndSku
	{
		get
		{
			if(mCreatures != null)
			{
				List<string> lSortedSkus = new List<string>();
				foreach(string sku in mCreatures.Keys)
				{
					if(!sku.EndsWith("b"))
						lSortedSkus.Add(sku);
				}
				lSortedSkus.Sort(skuCompareRankAndSku);	
				
				return lSortedSkus;
			}
			else
			{
				return null;
			}
		}
	}
	
	/// <summary>
	/// Counts obtained creatures flagged favourite, resolving each id through get and skipping null
	/// or empty ids.
	/// </summary>
	public int CountFavs
	{
		get
		{
			int favs = 0;
			
			List<string> lSkus = ObtainedSkus;
			if (lSkus!= null && lSkus.Count > 0)
			{			
				foreach(string lSku in lSkus)
				{
					if (lSku != null && lSku != string.Empty)
					{				
						CreatureData lCreature = get(lSku);
						
						if (lCreature!=null && lCreature.IsFavorite)
						{
							favs ++;
						}				
					}
				}			
			}
			
			return favs;			
		}
	}

	/// <summary>
	/// Number of distinct Sku values among obtained creatures, so several copies of one template
	/// count once.
	/// </summary>
	public int CountObtainedUnique
	{
		get
		{
			List<string> uniqueSkus = new List<string>();
			for(int i = 0, maxI = CountObtained; i < maxI; ++i)
			{
				CreatureData creature = getObtainedCreatureAt(i);
				if(creature != null && !uniqueSkus.Contains(creature.Sku))
					uniqueSkus.Add(creature.Sku);
			}
			
			return uniqueSkus.Count;
		}
	}

	/// <summary>
	/// Counts base templates, not obtained creatures, whose MagicHouseSku equals the argument.
	/// </summary>
	public int countOfMagicHouse(string _magicHouseSku)
	{
		int count = 0;
		
		if(mCreatures != null)
		{
			foreach(KeyValuePair<string, CreatureData> pair in mCreatures)
			{
				if(pair.Value == null)
					continue;
				
				if(pair.Value.MagicHouseSku == _magicHouseSku)
					count++;
			}
		}
		
		return count;
	}
	
	/// <summary>
	/// Returns the key of the first base template with the given element in dictionary enumeration
	/// order, or "" when none matches.
	/// </summary>
	private string __autoSelectFromBase(string _type)
	{
		if(mCreatures != null)
		{
			foreach(KeyValuePair<string, CreatureData> pair in mCreatures)
			{
				if(pair.Value == null)
					continue;
				if(pair.Value.Element == _type)
				{
					return pair.Key;
				}
			}
		}
		return "";
	}
	
	/// <summary>
	/// Cycles through the configured elements by index. Example: 5 allies and 3 elements pick
	/// elements 0, 1, 2, 0, 1. The same element always yields the same key, so entries can repeat.
	/// A CountElements of 0 makes the modulo throw DivideByZeroException.
	/// </summary>
	public List<string> autoSelectFromBase(int _numAllies)
	{
		List<string> retVal = new List<string>();
		
		for(int i = 0; i < _numAllies; ++i)
		{
			retVal.Add(__autoSelectFromBase( CreatureConfigurations.Instance.getElementNameAt(i % CreatureConfigurations.Instance.CountElements )));
		}
		return retVal;
	}
	
	/// <summary>
	/// Draws a fresh creature id from IDManager and adds under it.
	/// </summary>
	public string addCreature(string _sku)
	{
		string retVal = addCreature(IDManager.Instance.generateNewID(IDManager.eKeyType.E_CREATURES).ToString(), _sku);
		return retVal;
	}
	
	/// <summary>
	/// Clones the base or boss template for _sku and stores it under _id. Returns _id, or an empty
	/// string when obtained creatures are not loaded or the sku is unknown. Dictionary.Add throws
	/// on an id already present.
	/// </summary>
	public string addCreature(string _id, string _sku)
	{
		if(mObtainedCreatures != null)
		{
			CreatureData data = cloneFromBase(_sku);
			if(data != null)
			{							
				// A new creature can raise any maximum stat, so the cached table must be
				// recomputed.
				sIsDirty = true;
				
				mObtainedCreatures.Add(_id, data);
				PersistenceManager.Instance.NewCreatures = true;
				
				return _id;
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Replaces the creature stored under _oldID with a fresh clone of _sku while keeping the id.
	/// Rank, XP, level, favourite flag, spell levels and rune slots are carried over from the old
	/// entry. It does not set PersistenceManager's NewCreatures flag.
	/// </summary>
	public string swapCreature(string _sku, string _oldID)
	{
		if(mObtainedCreatures != null)
		{
			CreatureData data = cloneFromBase(_sku);
			data.Rank = mObtainedCreatures[_oldID].Rank;
			data.XP = mObtainedCreatures[_oldID].XP;
			data.Level = mObtainedCreatures[_oldID].Level;
			data.IsFavorite = mObtainedCreatures[_oldID].IsFavorite;

			// Copies spell levels index by index, bounded by the new clone's spell count; an index
			// missing on either side is skipped.
			for(int spell = 0; spell < data.CountSpells; ++spell)
			{
				CreatureData.TCreatureSpell oldSpell = data.getSpellAt(spell);
				CreatureData.TCreatureSpell newSpell = mObtainedCreatures[_oldID].getSpellAt(spell);
				if(oldSpell != null && newSpell != null)
					oldSpell.Level = newSpell.Level;
				
			}

			// Appends clones of the old rune slots, so the old and new entries share no slot
			// objects.
			foreach(CreatureData.TRuneSlot slot in mObtainedCreatures[_oldID].RuneHoles)
				data.RuneHoles.Add(slot.clone());

			if(data != null)
			{							
				sIsDirty = true;
				mObtainedCreatures[_oldID] = data;
				return _oldID;
			}
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// The argument is an obtained id. Runes equipped on that creature are removed through
	/// RuneManager before the entry itself is dropped.
	/// </summary>
	public void removeCreature(string _sku)
	{
		if(mObtainedCreatures != null && mObtainedCreatures.ContainsKey(_sku))
		{
			CreatureData cData = mObtainedCreatures[_sku];
			if(cData != null)
			{
				List<string> cRuneSkus = cData.getRunes();
				if(cRuneSkus != null)
				{
					foreach(string runeData in cRuneSkus)
					{
						RuneManager.Instance.removeRune(runeData);
					}
				}
			}
		
			sIsDirty = true;

			mObtainedCreatures.Remove(_sku);
		}
	}

	public bool isObtained(string _sku)
	{
		if(mObtainedCreatures != null && mObtainedCreatures.ContainsKey(_sku))
			return true;

		return false;
	}

	/// <summary>
	/// Unlike isObtained, this matches the template Sku of each obtained creature rather than its
	/// id.
	/// </summary>
	public bool isBaseObtained(string _sku)
	{
		if(mObtainedCreatures != null )
			foreach(KeyValuePair<string, CreatureData> pair in mObtainedCreatures)
			{
				if(pair.Value.Sku == _sku)
					return true;
			}
			
		return false;
	}

	/// <summary>
	/// Indexes the obtained ids in dictionary enumeration order, copying the key list on each call;
	/// an out-of-range index gives null.
	/// </summary>
	public CreatureData getObtainedCreatureAt(int _idx)
	{
		if(mObtainedCreatures != null)
		{
			List<string> lSkus = mObtainedCreatures.Keys.ToList();
			
			if(lSkus != null && _idx >= 0 && _idx < lSkus.Count)
			{
				return mObtainedCreatures[lSkus[_idx]];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Same lookup as getObtainedCreatureAt, but returns a clone, so edits do not reach the stored
	/// creature.
	/// </summary>
	public CreatureData getClonedObtainedCreatureAt(int _idx)
	{
		if(mObtainedCreatures != null)
		{
			List<string> lSkus = mObtainedCreatures.Keys.ToList();
			
			if(lSkus != null && _idx >= 0 && _idx < lSkus.Count)
			{
				return mObtainedCreatures[lSkus[_idx]].clone();
			}
		}
		return null;
	}

	/// <summary>
	/// Checks obtained ids first, then base keys, then boss keys, and returns the first hit; a null
	/// or empty key gives null. A key present in more than one table resolves to the obtained
	/// creature.
	/// </summary>
	public CreatureData get(string _sku)
	{
		if(_sku != null && _sku != string.Empty)
		{
			if(mObtainedCreatures != null)
			{	
				CreatureData aux = null;
				mObtainedCreatures.TryGetValue(_sku, out aux);
	
				if(aux != null)
					return aux;
			}
			
			if(mCreatures != null)
			{
				CreatureData aux = null;
				mCreatures.TryGetValue(_sku, out aux);

				if(aux != null)
					return aux;
			}

			if(mBossCreatures != null)
			{
				CreatureData aux = null;
				mBossCreatures.TryGetValue(_sku, out aux);
				
				if(aux != null)
					return aux;
			}
		}
		
        return null;
	}

	/// <summary>
	/// Returns a clone of whatever get finds, so the stored entry stays unchanged.
	/// </summary>
	public CreatureData getCloned(string _sku)
	{
		CreatureData data = get(_sku);
		
		if (data != null)
			return data.clone();

        return null;
	}

	/// <summary>
	/// Positional access to base templates in dictionary enumeration order; __findBaseSku walks
	/// them this way.
	/// </summary>
	public CreatureData getBaseCreatureAt(int _idx)
	{
		if(mCreatures != null)
		{
			List<string> lSkus = mCreatures.Keys.ToList();
		
			if(lSkus != null && _idx >= 0 && _idx < lSkus.Count)
			{
				return mCreatures[lSkus[_idx]];
			}
		}
		return null;
	}

	public CreatureData getBossCreatureAt(int _idx)
	{
		if(mBossCreatures != null)
		{
			List<string> lSkus = mBossCreatures.Keys.ToList();
		
			if(lSkus != null && _idx >= 0 && _idx < lSkus.Count)
			{
				return mBossCreatures[lSkus[_idx]];
			}
		}
		return null;
	}

	/// <summary>
	/// Replaces the base table with a new one built from the definitions, keeping only entries
	/// whose status is "enabled".
	/// </summary>
	private void __createBase()
	{
		mCreatures = new Dictionary<string, CreatureData>();

		Dictionary<string, DefinitionNode> lCreaturesDef = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_CREATURES);
		if(lCreaturesDef != null)
		{
			foreach(KeyValuePair<string, DefinitionNode> lItem in lCreaturesDef)
			{
				if(lItem.Value.Has("status") && lItem.Value.Get("status") == "enabled")
					mCreatures.Add(lItem.Key, new CreatureData(lItem.Value));
			}
		}
	}

	/// <summary>
	/// Rebuilds the boss table from its definition category with no status filter.
	/// </summary>
	private void __createBosses()
	{
		mBossCreatures = new Dictionary<string, CreatureData>();

		Dictionary<string, DefinitionNode> lCreaturesDef = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_BOSS_CREATURES);
		if(lCreaturesDef != null)
		{
			foreach(KeyValuePair<string, DefinitionNode> lItem in lCreaturesDef)
			{
				mBossCreatures.Add(lItem.Key, new CreatureData(lItem.Value));
			}
		}
	}

	/// <summary>
	/// Rebuilds templates only; obtained creatures stay as they are.
	/// </summary>
	public override void reloadContent()
	{
		__createBase();
		__createBosses();
	}

	/// <summary>
	/// Drops only the base table. The singleton stays, so later calls to Instance return this same
	/// object with no base templates.
	/// </summary>
	public void destroy()
	{
		if(mCreatures != null)
		{
			mCreatures.Clear();
			mCreatures = null;
		}
	}

	/// <summary>
	/// Creates the manager on first access and registers it with SingletonManager once.
	/// </summary>
	public static CreatureManager Instance
	{
		get
		{
			if(CreatureManager.sInstance == null)
			{
				CreatureManager.sInstance = new CreatureManager();

				SingletonManager.Instance.addSingleton(CreatureManager.sInstance);
			}
			
			return CreatureManager.sInstance;
		}
	}

	/// <summary>
	/// Looks only at base templates, not bosses.
	/// </summary>
	public bool existsInBase(string _sku)
	{
		CreatureData aux = null;
		return mCreatures.TryGetValue(_sku, out aux);
	}

	/// <summary>
	/// Prefers a base template over a boss with the same key and returns a clone, so the template
	/// is never handed out for editing.
	/// </summary>
	public CreatureData cloneFromBase(string _sku)
	{
		CreatureData aux = null;
		if(mCreatures != null && mCreatures.TryGetValue(_sku, out aux))
			return aux.clone();
		
		if(mBossCreatures != null && mBossCreatures.TryGetValue(_sku, out aux))
			return aux.clone();

		return null;
	}

	/// <summary>
	/// True if any obtained creature has this rune equipped.
	/// </summary>
	public bool isRuneEngraved(string _runeSku)
	{
		if(mObtainedCreatures != null)
		{
			foreach(KeyValuePair<string, CreatureData> pair in mObtainedCreatures)
				if(pair.Value.hasRune(_runeSku))
					return true;
		}

		return false;
	}
	
	/// <summary>
	/// Id of the first obtained creature with at least one equipped rune, or an empty string.
	/// </summary>
	public string getCreatureWithRune()
	{
		if(mObtainedCreatures != null)
		{
			foreach(KeyValuePair<string, CreatureData> pair in mObtainedCreatures)
			{
				if(pair.Value.CountEquippedRunes > 0)
				{
					return pair.Key;
				}
			}
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Returns the obtained id, not the template sku, of the first creature holding this rune.
	/// </summary>
	public string getCreatureSkuWithRune(string _runeSku)
	{
		if(mObtainedCreatures != null)
		{
			foreach(KeyValuePair<string, CreatureData> pair in mObtainedCreatures)
			{
				if(pair.Value.hasRune(_runeSku))
				{
					return pair.Key;
				}
			}
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Merges a JSON array into the obtained table, creating the table if needed; existing entries
	/// are kept.
	/// </summary>
	public void addCreatures(SimpleJSON.JSONNode _obtainedCreatures)
	{
		if(_obtainedCreatures != null)
		{
			if(mObtainedCreatures == null)
			{
				mObtainedCreatures = new Dictionary<string, CreatureData>();
			}
			
			SimpleJSON.JSONArray creaturesArray = _obtainedCreatures.AsArray;
			for (int i = 0; i < creaturesArray.Count; i++) 
			{
				__addCreature(creaturesArray[i]);
			}
		}
	}
	
	/// <summary>
	/// Builds one creature from JSON. It needs both "id" and "sku"; an unknown sku is skipped
	/// without error. Optional fields override the cloned template. With no target dictionary, the
	/// id is reserved in IDManager and the creature goes into mObtainedCreatures. Otherwise it goes
	/// only into the given dictionary and no id is reserved. Either way the dictionary used is
	/// returned.
	/// </summary>
	private Dictionary<string, CreatureData> __addCreature(SimpleJSON.JSONNode _creature, Dictionary<string, CreatureData> _obtainedCreatures = null)
	{
		if(_creature["id"] != null && _creature["sku"] != null)
		{
			string lCreatureSku = _creature["sku"].ToString();
			// Removes the double quotes that ToString leaves around a JSON string value.
			lCreatureSku = lCreatureSku.Replace("\"", string.Empty);
			CreatureData lCreature = CreatureManager.Instance.cloneFromBase(lCreatureSku);
			if (lCreature != null)
			{
				if (_creature["favourite"] != null && _creature["favourite"].AsBool) {
					lCreature.IsFavorite = true;
				}
				
				if (_creature["rank"] != null) {
					lCreature.Rank = _creature["rank"].AsInt;
				}
				
				if (_creature["level"] != null) {
					lCreature.Level = _creature["level"].AsInt;
				}
				
				if (_creature["xp"] != null) {
					lCreature.XP = _creature["xp"].AsFloat;
				}
				
				if (_creature["spells"] != null) {
					SimpleJSON.JSONArray spellsArray = _creature["spells"].AsArray;
					// Spell levels are applied by position; values beyond the template's spell
					// count are ignored.
					for (int j = 0; j < spellsArray.Count; ++j) {
						CreatureData.TCreatureSpell lSpell = lCreature.getSpellAt(j);
						if(lSpell !=null)
							lSpell.Level = spellsArray[j].AsInt;
					}
				}
				
				string lID = _creature["id"].ToString().Replace("\"", string.Empty);
				if(_obtainedCreatures == null)
				{
					// int.Parse throws on a non-numeric id, and Add throws on an id already
					// present.
					IDManager.Instance.useIDFromContent(IDManager.eKeyType.E_CREATURES, int.Parse(lID));
					mObtainedCreatures.Add(lID, lCreature);
				}
				else
				{
					_obtainedCreatures.Add(lID, lCreature);
					return _obtainedCreatures;
				}
			}
		}

		if(_obtainedCreatures == null)
			return mObtainedCreatures;
		return _obtainedCreatures;
	}
		
	/// <summary>
	/// Fills the caller's dictionary. If that dictionary is null, __addCreature falls back to
	/// mObtainedCreatures, and the ref argument then points to the manager's own table.
	/// </summary>
	public void addCreatureFromJSON(SimpleJSON.JSONNode _obtainedCreatures, ref Dictionary<string, CreatureData> _obtainedCreaturesDict)
	{	
		if(_obtainedCreatures != null)
		{
			SimpleJSON.JSONArray creaturesArray = _obtainedCreatures.AsArray;
			for (int i = 0; i < creaturesArray.Count; i++) 
			{
				_obtainedCreaturesDict = __addCreature(creaturesArray[i], _obtainedCreaturesDict);
			}
		}
	}

	/// <summary>
	/// Rebuilds templates first because every loaded creature is cloned from them. It then replaces
	/// the obtained table as a whole; a null argument leaves the previous obtained table in place.
	/// </summary>
	public void loadPersistence(SimpleJSON.JSONNode _obtainedCreatures)
	{
		__createBase();
		__createBosses();
		
		if(_obtainedCreatures != null)
		{
			mObtainedCreatures = new Dictionary<string, CreatureData>();
			SimpleJSON.JSONArray creaturesArray = _obtainedCreatures.AsArray;
			for (int i = 0; i < creaturesArray.Count; i++) 
			{
				__addCreature(creaturesArray[i]);
			}
		}
	}

	/// <summary>
	/// Clones of base templates of the given rank that are flagged GetInGatcha.
	/// </summary>
	public List<CreatureData> getBaseCreaturesOfRankAndGetInGatcha(int _rank)
	{
		List<CreatureData> creatures = new List<CreatureData>();
		
		if(mCreatures != null)
		{			
			foreach(KeyValuePair<string, CreatureData> pair in mCreatures)
			{
				if(pair.Value.Rank == _rank && pair.Value.GetInGatcha)
				{
					creatures.Add(pair.Value.clone());
				}
			}		
		}	
		return creatures;
	}

	public int numCreaturesByRank(int _rank)
	{
		int count = 0;
		if(mObtainedCreatures != null)
		{			
			foreach(KeyValuePair<string, CreatureData> pair in mObtainedCreatures)
			{
				if(pair.Value.Rank == _rank)
				{
					count++;
				}
			}		
		}	
		return count;
	}

	public int numCreaturesByElement(string _element)
	{
		int count = 0;
		if(mObtainedCreatures != null)
		{			
			foreach(KeyValuePair<string, CreatureData> pair in mObtainedCreatures)
			{
				if(pair.Value.Element == _element)
				{
					count++;
				}
			}		
		}	
		return count;
	}

	/// <summary>
	/// True once more than _rank obtained creatures share that rank; for example, rank 3 needs 4.
	/// It stops scanning as soon as the count is reached.
	/// </summary>
	public bool enoughForRankUp(int _rank)
	{
		if(mObtainedCreatures != null)
		{	
			int sameRankCount = 0;
			foreach(KeyValuePair<string, CreatureData> pair in mObtainedCreatures)
			{
				if(pair.Value.Rank == _rank)
				{
					sameRankCount++;
				}
				if(sameRankCount > _rank)
				{
					return true;
				}
			}		
		}	
		
		return false;
	}

	/// <summary>
	/// True as soon as four obtained creatures share the element.
	/// </summary>
	public bool enoughForSkillUp(string _element)
	{
		if(mObtainedCreatures != null)
		{	
			int sameElementCount = 0;
			foreach(KeyValuePair<string, CreatureData> pair in mObtainedCreatures)
			{
				if(pair.Value.Element == _element)
				{
					sameElementCount++;
				}
				if(sameElementCount == 4)
				{
					return true;
				}
			}		
		}	
		
		return false;
	}
	
	public string FindBaseEvolution(string _sku)
	{
		return __findBaseSku(_sku);
	}

	/// <summary>
	/// Walks up the evolution chain: if some base template lists _sku among its EvolutionSkus, it
	/// recurses on that template's sku. A sku that no template lists is returned as the base.
	/// </summary>
	private string __findBaseSku(string _sku)
	{
		for(int i = 0; i < Instance.Count; ++i)
		{
			CreatureData brother = Instance.getBaseCreatureAt(i);
			
			List<string> evsku = brother.EvolutionSkus;
			
			if(evsku.Contains(_sku))
			{
				return __findBaseSku(brother.Sku);
			}
		}
		
		return _sku;
	}

	/// <summary>
	/// Follows FirstEvolutionSku at most two steps, giving up to three skus. Example: base A
	/// evolving to B, and B to C, gives [A, B, C].
	/// </summary>
	private List<string> __findEvolutionSkus(string _baseSku)
	{
		List<string> skus = new List<string>();
		
		if(_baseSku != null && _baseSku != string.Empty)
		{
			skus.Add(_baseSku);
		
			CreatureData baseData = Instance.get(_baseSku);
			
			if(baseData != null)
			{
				if(baseData.FirstEvolutionSku != null && baseData.FirstEvolutionSku != string.Empty)
				{
					skus.Add(baseData.FirstEvolutionSku);
					_baseSku = baseData.FirstEvolutionSku;
				}
			}
			
			// Uses the updated _baseSku, so this reads the first evolution's data; if there was no
			// first evolution it reads the base again and adds nothing.
			baseData = Instance.get(_baseSku);
			
			if(baseData != null)
			{
				if(baseData.FirstEvolutionSku != null && baseData.FirstEvolutionSku != string.Empty)
				{
					skus.Add(baseData.FirstEvolutionSku);
				}
			}
		}
		
		return skus;		
	}

	/// <summary>
	/// Resolves _sku through get, so an obtained id also works. It builds the chain from the
	/// creature's base and replaces the first entry equal to its Sku, or to its Sku without a
	/// trailing "b", with the original argument. An unresolved _sku is treated as a plain sku.
	/// </summary>
	public List<string> findEvolutionSkus(string _sku)
	{
		CreatureData data = Instance.get(_sku);
		if(data != null)
		{			
			string baseSku = __findBaseSku(data.Sku);
			
			List <string> skus = __findEvolutionSkus(baseSku);
			
			for(int i = 0; i < skus.Count; ++i)
			{
				if(skus[i] == data.Sku || skus[i] + "b" == data.Sku)
				{
					skus[i] = _sku;
					break;
				}
			}
			
			return skus;
		}
		
		string bSku = __findBaseSku(_sku);
		
		return __findEvolutionSkus(bSku);
	}
	
	/// <summary>
	/// Removes "creature_" from the sku, then builds the prefix "creature_" plus the leading digits
	/// that remain. Example: "creature_12b" gives the prefix "creature_12", which matches
	/// "creature_12" and "creature_12b". With no leading digits the prefix is "creature_" alone.
	/// </summary>
	public List<string> getBaseBrotherSkus(string _sku)
	{
		List<string> baseBrotherSKUs = new List<string>();
		
		string auxSKU = _sku;
		string cleanBaseSku = "creature_";
		
		auxSKU = auxSKU.Replace(cleanBaseSku, string.Empty);
		
		while(auxSKU.Length > 0 && (auxSKU[0]  >= '0' && auxSKU[0] <= '9'))
		{
		 	cleanBaseSku += auxSKU[0];
			auxSKU = auxSKU.Remove(0, 1);		
		}
		
		if(mCreatures != null)
		{
			List<string> creatureSkus = mCreatures.Keys.ToList();
			foreach(string  creatureSKU in creatureSkus)
			{
				if(creatureSKU.StartsWith(cleanBaseSku))
				{
					baseBrotherSKUs.Add(creatureSKU);
				}
			}
		}
		
		return baseBrotherSKUs;
	}
}
