using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Creature spells (SPELLS: active, SPELLS_PASSIVE: passive) and the skill-up lists their levels
/// apply (SPELLS_INGREDIENTS_UPGRADES). Spell keys: image, turns (active only), skillUps (sku of an
/// upgrade definition), ingredientN…, and launch (passive only).
/// </summary>
public class SpellManager : IContentManager
{
	private static SpellManager sInstance = null;

	private Dictionary<string, CreatureSpell> mCreatureSpells = new Dictionary<string, CreatureSpell>();
	private Dictionary<string, SpellIngredientSkillUp> mIngredientUpgrades = new Dictionary<string, SpellIngredientSkillUp>();

	private SpellManager()
	{
	}

	/// <summary>
	/// Content loads after the instance is stored, since building a spell asks this manager for its
	/// skill-ups.
	/// </summary>
	public static SpellManager Instance
	{
		get
		{
			if(sInstance == null)
			{
				sInstance = new SpellManager();
				sInstance.reloadContent();
				SingletonManager.Instance.addSingleton(sInstance);
			}
			return sInstance;
		}
	}

	public override void reloadContent()
	{
		mIngredientUpgrades = new Dictionary<string, SpellIngredientSkillUp>();
		Dictionary<string, DefinitionNode> upgrades = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_SPELLS_INGREDIENTS_UPGRADES);
		if(upgrades != null)
		{
			foreach(KeyValuePair<string, DefinitionNode> pair in upgrades)
			{
				mIngredientUpgrades[pair.Key] = new SpellIngredientSkillUp(pair.Value);
			}
		}

		mCreatureSpells = new Dictionary<string, CreatureSpell>();
		Dictionary<string, DefinitionNode> spells = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_SPELLS);
		if(spells != null)
		{
			foreach(KeyValuePair<string, DefinitionNode> pair in spells)
			{
				mCreatureSpells[pair.Key] = new CreatureActiveSpell(pair.Value.GetAsString("image", string.Empty), pair.Value.GetAsInt("turns", 0), pair.Value, pair.Value.GetAsString("skillUps", string.Empty));
			}
		}
		Dictionary<string, DefinitionNode> passives = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_PASSIVE_SPELLS);
		if(passives != null)
		{
			foreach(KeyValuePair<string, DefinitionNode> pair in passives)
			{
				mCreatureSpells[pair.Key] = new CreaturePassiveSpell(pair.Value.GetAsString("image", string.Empty), pair.Value, pair.Value.GetAsString("skillUps", string.Empty));
			}
		}
	}

	public bool existsCreatureSpell(string _sku)
	{
		return _sku != null && mCreatureSpells.ContainsKey(_sku);
	}

	/// <summary>
	/// A copy the caller may configure; null for an unknown sku.
	/// </summary>
	public CreatureSpell getCreatureSpellCloned(string _sku)
	{
		CreatureSpell spell = null;
		if(_sku == null || !mCreatureSpells.TryGetValue(_sku, out spell))
		{
			return null;
		}
		if(spell is CreatureActiveSpell)
		{
			return ((CreatureActiveSpell)spell).clone();
		}
		return ((CreaturePassiveSpell)spell).clone();
	}

	/// <summary>
	/// Creature and avatar spells share the upgrade definitions.
	/// </summary>
	public SpellIngredientSkillUp getSpellIngredientUpgrade(bool _creature, string _sku)
	{
		SpellIngredientSkillUp upgrade = null;
		if(_sku != null)
		{
			mIngredientUpgrades.TryGetValue(_sku, out upgrade);
		}
		return upgrade;
	}
}
