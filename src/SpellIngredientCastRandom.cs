/*
 * Base for ingredients that pick one of several sub-spells at random. __configure reads the
 * random-spell definition named by "spell" and builds one slot per numbered entry, each holding a
 * probability and its configured ingredients; configuration fails if any of those ingredients
 * fails. getRandomIngredients rolls a number between 0 and 1 and walks the cumulative
 * probabilities to choose a slot. Its own receivers, execution and action are empty, and
 * subclasses supply Team, Type and Name.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class contains all the recipe for the random hit ability.
/// </summary>
public abstract class SpellIngredientCastRandom : ISpellIngredient
{
	/// <summary>
	/// Filled by __configure in definition order and cleared when configuration fails.
	/// </summary>
	protected List<RandomSpellSlot> mSpellSlots;

	/// <summary>
	/// One weighted choice: its probability share and the ingredients to run when it is picked.
	/// </summary>
	protected struct RandomSpellSlot
	{
		public float probability;
		public List<ISpellIngredient> ingredients;
	};

	protected SpellIngredientCastRandom()
	{
	}

	public override eUpdateType UpdateType { get { return eUpdateType.E_INSTANT; } }
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override eFamily Family { get { return eFamily.E_INSTANT; } }

	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
		string spell = FileUtils.getParam(_params, "spell");
		if(string.IsNullOrEmpty(spell))
		{
			return false;
		}

		DefinitionNode def = DefinitionsManager.SharedInstance.GetDefinition(ContentManager.CATEGORY_RANDOM_SPELLS, spell);

		// Starts true and is ANDed with every sub-ingredient's Configured, so a single failure
		// fails the whole ingredient.
		mConfigured = true;
		mSpellSlots = new List<RandomSpellSlot>();

		int idx = 0;
		float totalProbability = 0f;
		// Keys run spell0, spell1 and so on, and stop at the first empty name, so a gap in the
		// numbering ends the list.
		while(!string.IsNullOrEmpty(def.GetAsString("spell" + idx, string.Empty)))
		{
			string spellName = def.GetAsString("spell" + idx, string.Empty);
			// A missing probability counts as 1.
			float probability = def.GetAsFloat("spell" + idx + "Prob", 1f);
			totalProbability += probability;
			string spellParams = def.GetAsString("spell" + idx + "Params", string.Empty);
			
			// Parameters are split on ';' and the i-th piece goes to the i-th ingredient; for
			// "a;b" with three ingredients, the third gets an empty string.
			string[] paramsSpell = spellParams.Split(';');
			DefinitionNode spellDef = DefinitionsManager.SharedInstance.GetDefinition(spellName);
			List<ISpellIngredient> ingredients = new List<ISpellIngredient>();
			// A missing definition is logged, and the slot is still added with no ingredients.
			if(spellDef == null)
			{
				Debug.LogError("CastRandom: Definition for " + spellName + " not found");
			}
			else
			{
				addIngredients(false, ref ingredients, spellDef);
			}

			for (int i = 0; i < ingredients.Count; ++i)
			{
				ingredients[i].configure(i < paramsSpell.Length ? paramsSpell[i] : string.Empty, _skillUps);
				mConfigured &= ingredients[i].Configured;
			}

			RandomSpellSlot slot;
			slot.probability = probability;
			slot.ingredients = ingredients;
			mSpellSlots.Add(slot);

			++idx;
		}

		// This is only logged; configuration continues with the lower total.
		if(totalProbability < 1f)
		{
			Debug.LogError("CastRandom: Accumulated probability is less than 1");
		}

		if(!Configured)
		{
			mSpellSlots.Clear();
			return false;
		}

		return true;
	}

	public List<ISpellIngredient> getRandomIngredients()
	{
		if(mSpellSlots != null && mSpellSlots.Count > 0)
		{
			// The roll can be 0 or 1 itself. Example: with slots of 0.3 and 0.7 and a roll of 0.5,
			// 0.5 > 0.3 moves on to slot 1, then 0.5 > 1.0 fails, so slot 1 is picked; a roll of
			// exactly 0.3 stays on slot 0.
			float prob = UnityEngine.Random.Range(0f, 1f);
			int idx = 0;
			float acc = 0;
			while(idx < mSpellSlots.Count && prob > acc + mSpellSlots[idx].probability)
			{
				acc += mSpellSlots[idx].probability;
				++idx;
			}

			// If the probabilities sum to less than 1 and the roll falls past the total, the walk
			// runs off the end and null is returned.
			if(idx < mSpellSlots.Count)
			{
				// Returns the slot's stored list itself, not a copy.
				return mSpellSlots[idx].ingredients;
			}
		}

		return null;
	}

    protected override void __getReceivers(ref Dictionary<UnityEngine.GameObject, List<IReceiver>> _receivers)
    {
    }

    protected override void __executeIngredient()
    {
    }

	public override string getAction()
	{
		return string.Empty;
	}

    protected override bool __canExecute()
    {
        return true;
    }
    public override bool canUse( CharacterActions _character )
    {
        return true;
    }

    public override List<string> getBuffIcons()
    {
		// Collects the icons of every ingredient in every slot, in order; the list is empty when
		// no slots exist.
		List<string> ret = new List<string>();
		if (mSpellSlots != null)
		{
			foreach (RandomSpellSlot spellSlot in mSpellSlots)
			{
				if (spellSlot.ingredients != null)
				{
					foreach (ISpellIngredient ingredient in spellSlot.ingredients)
					{
						ret.AddRange(ingredient.getBuffIcons());
					}
				}
			}
		}

		return ret;
    }
};
