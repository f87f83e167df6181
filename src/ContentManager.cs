/*
 * Builds the table that tells the definitions loader which content resource belongs to each named
 * category of game data, and declares the category key strings that other code uses to read that
 * data back. InitDefinitions pairs every key declared in the class with one path under "Content/"
 * and hands the whole table to DefinitionsManager.SharedInstance.Initialise in a single call.
 * Readers such as ConversationManager later ask DefinitionsManager for a category by passing one
 * of these same constants. Those reads therefore rely on InitDefinitions having run first. Adding
 * a category takes two edits: a key declaration and a matching entry in the table.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every member is static, so the table builder and the keys are reached through the class name,
/// and no instance of this component is needed on a GameObject to use them.
/// </summary>
public class ContentManager : MonoBehaviour
{
	//=====================================================================================
	// PUBLIC STATIC FUNCTIONS
	//=====================================================================================
	public static void InitDefinitions()
	{
		// Keys are the category strings declared further down; values are arrays of resource
		// paths. Each array here holds exactly one path, although the array type allows several
		// files per category. Dictionary.Add throws ArgumentException on a repeated key. If two
		// constants ever held the same string, the Add for the second one would throw, and the
		// Initialise call at the end of the method would never be reached.
		Dictionary<string, string[]> definitionsFilePaths = new Dictionary<string, string[]>();
		// Static readonly fields get their values during the class's static initialisation, before
		// this method body runs. Every constant used in these calls therefore already holds its
		// literal string. None of them is null, which matters because a null key would make Add
		// throw ArgumentNullException.
		definitionsFilePaths.Add(CATEGORY_CREATURES, new string[]{"Content/creaturesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_BOSS_CREATURES, new string[]{"Content/bossCreaturesDefinitions"});
		// This key points at its own defaultObtained file, separate from the creaturesDefinitions
		// file above, so the two categories never share data even though both concern creatures.
		definitionsFilePaths.Add(CATEGORY_OBTAINED_CREATURES, new string[]{"Content/defaultObtainedCreaturesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AVATARS, new string[]{"Content/avatarsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AVATAR_HEADS, new string[]{"Content/avatarHeadsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AVATAR_HAIRS, new string[]{"Content/avatarHairsDefinitions"});
		// Entries are matched to categories by key, not by position. The order of these Add calls
		// therefore has no effect on which file a key reads. For example, skin colours are added
		// before secondary colours here, which is the reverse of the declaration order below.
		definitionsFilePaths.Add(CATEGORY_AVATAR_SKIN_COLORS, new string[]{"Content/avatarSkinColorsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AVATAR_SECONDARIES_COLORS, new string[]{"Content/avatarSecondaryColorsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AVATAR_HAIR_COLORS, new string[]{"Content/avatarHairColorsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AVATAR_EYES_COLORS, new string[]{"Content/avatarEyesColorsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AVATAR_PROGRESSION, new string[]{"Content/avatarProgressionDefinitions"});
		// Keys and file names are paired only by these lines. AVATAR_PROGRESSION_SPELLS, for
		// example, reads avatarBasicSpellDefinitions, so renaming a content file means changing
		// only its path string here.
		definitionsFilePaths.Add(CATEGORY_AVATAR_PROGRESSION_SPELLS, new string[]{"Content/avatarBasicSpellDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AVATAR_PROGRESSION_NODES, new string[]{"Content/avatarNodesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AVATAR_PROGRESSION_PRICES, new string[]{"Content/avatarProgressionPricesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AVATAR_PROGRESSION_MAIN_NODES, new string[]{"Content/avatarMainNodesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AVATAR_SKILL_BUTTON_UNLOCK, new string[]{"Content/skillButtonUnlockLevelDefinitions"});
		definitionsFilePaths.Add(CATEGORY_SPELLS, new string[]{"Content/creatureSpellsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_PASSIVE_SPELLS, new string[]{"Content/creaturePassiveSpellsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RANDOM_SPELLS, new string[]{"Content/creatureCastRandomSpellsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_SPELLS_INGREDIENTS_UPGRADES, new string[]{"Content/creatureSpellIngredientUpgradesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_REGIONS, new string[]{"Content/regionsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_LEVELS, new string[]{"Content/levelsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_DIFFICULTY_LEVELS, new string[]{"Content/difficultyLevelsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_WAVES, new string[]{"Content/wavesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_TUTORIAL_DIFFICULTY_LEVELS, new string[]{"Content/tutorialDifficultyLevelsDefinitions"});
		// The SD_ keys repeat the regions, levels, difficulty levels and waves entries above, each
		// with its own specialDungeon file. The two sets of data stay apart under different keys
		// and can be edited independently.
		definitionsFilePaths.Add(CATEGORY_SD_REGIONS, new string[]{"Content/specialDungeonRegionsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_SD_LEVELS, new string[]{"Content/specialDungeonLevelsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_SD_DIFFICULTY_LEVELS, new string[]{"Content/specialDungeonDifficultyLevelsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_SD_WAVES, new string[]{"Content/specialDungeonWavesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_ELEMENTS, new string[]{"Content/elementsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_MAGIC_HOUSES, new string[]{"Content/magicHousesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_MAGIC_HOUSES_UPGRADES, new string[]{"Content/magicHousesSpellUpgradesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_CLASSES, new string[]{"Content/classesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_TYPES, new string[]{"Content/typesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_SPELL_ICONS, new string[]{"Content/spellIconsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_COUNTER_ICONS, new string[]{"Content/counterIconsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_SPEED_MULTIPLIER, new string[]{"Content/speedMultiplierDefinitions"});
		definitionsFilePaths.Add(CATEGORY_FRIENDS_REWARDS, new string[]{"Content/friendsRewardsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RUNES, new string[]{"Content/runeDefinitions"});
		definitionsFilePaths.Add(CATEGORY_OBTAINED_RUNES, new string[]{"Content/defaultObtainedRunesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RUNE_MAIN_STATS, new string[]{"Content/runeMainStatDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RUNE_RARITIES, new string[]{"Content/runeRaritiesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RUNE_SEC_STATS, new string[]{"Content/runeSecondaryStatDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RUNE_SHAPES, new string[]{"Content/runeShapesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RUNE_TYPES, new string[]{"Content/runeTypesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RUNE_STATS, new string[]{"Content/runeStatDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RUNE_UPGRADES, new string[]{"Content/runeUpgradeDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RUNE_LEVEL_UP_SUCCESS, new string[]{"Content/runeLevelUpSuccessDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RUNE_SELL, new string[]{"Content/sellRunesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RUNE_UNGRAVE, new string[]{"Content/ungraveRunesPriceDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RUNE_MAIN_STAT_PROGRESSION, new string[]{"Content/mainRuneStatProgressionDefinitions"});
		// The path string need not resemble the key. OBJECTS reads the animatedObjects file, and
		// RANKS further down reads rankUpConstantsDefinitions.
		definitionsFilePaths.Add(CATEGORY_OBJECTS, new string[]{"Content/animatedObjectsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_PROFILE, new string[]{"Content/defaultPlayerProfileDefinitions"});
		definitionsFilePaths.Add(CATEGORY_SHOP, new string[]{"Content/shopItemsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_DAILY_REWARDS, new string[]{"Content/dailyRewardsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_LOTTERY_REWARDS, new string[]{"Content/dailyLotteryDefinitions"});
		definitionsFilePaths.Add(CATEGORY_QUEST_MISSIONS, new string[]{"Content/questMissionsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_SC_BUILDING, new string[]{"Content/softCurrencyRateDefinitions"});
		definitionsFilePaths.Add(CATEGORY_HC_BUILDING, new string[]{"Content/hardCurrencyRateDefinitions"});
		definitionsFilePaths.Add(CATEGORY_ENERGY_BUILDING, new string[]{"Content/energyCurrencyRateDefinitions"});
		definitionsFilePaths.Add(CATEGORY_PVP_ENERGY_BUILDING, new string[]{"Content/pvpEnergyCurrencyRateDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RANKS, new string[]{"Content/rankUpConstantsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_XL_LEVEL_UP, new string[]{"Content/xpNeededDefinitions"});
		definitionsFilePaths.Add(CATEGORY_SKILL_UP_PRICES, new string[]{"Content/skillUpRankUpPricesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_SLOT_UPGRADES, new string[]{"Content/slotsUpgradesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_EVOLVING_ITEMS, new string[]{"Content/evolveItemsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_EVOLVING_ITEMS_PATTERNS, new string[]{"Content/evolveItemsPatternsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_EVOLVING_ITEMS_DEFAULT, new string[]{"Content/defaultObtainedEvolveItemsDefinitions"});
		// This path lacks the "Definitions" ending the other entries use. The string is stored in
		// the table exactly as written, so the content file has to carry this exact name.
		definitionsFilePaths.Add(CATEGORY_RESISTANCE_ACCURACY, new string[]{"Content/resistanceAccuracyValue"});
		definitionsFilePaths.Add(CATEGORY_PRICES, new string[]{"Content/pricesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_GAME_CREDITS, new string[]{"Content/gameCreditsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_GATCHA_CREATURE, new string[]{"Content/gatchaCreatureDefinitions"});
		definitionsFilePaths.Add(CATEGORY_GATCHA_ITEM, new string[]{"Content/gatchaItemDefinitions"});
		// The key string registered on this line is "GATCHA_ITEM_PART", the value of
		// CATEGORY_GATCHA_CREATURE_PART. The path, however, names the gatchaCreaturePart file.
		definitionsFilePaths.Add(CATEGORY_GATCHA_CREATURE_PART, new string[]{"Content/gatchaCreaturePartDefinitions"});
		definitionsFilePaths.Add(CATEGORY_GATCHA_REWARD_ITEM, new string[]{"Content/gatchaRewardItemDefinitions"});
		definitionsFilePaths.Add(CATEGORY_GATCHA_CHEST_PRICES, new string[]{"Content/gatchaChestPricesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_GATCHA_BIG_EVOLUTION_ITEM_PROBABILITIES, new string[]{"Content/gatchaBigEvolutionItemProbabilitiesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_GATCHA_SMALL_EVOLUTION_ITEM_PROBABILITIES, new string[]{"Content/gatchaSmallEvolutionItemProbabilitiesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_GATCHA_BOOK_EVOLUTION_ITEM_PROBABILITIES, new string[]{"Content/gatchaBookProbabilitiesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_GATCHA_RUNE_PROBABILITIES, new string[]{"Content/gatchaRuneProbabilitiesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_GATCHA_ENERGY_PROBABILITIES, new string[]{"Content/gatchaEnergyProbabilitiesDefinitions"});
		// The four probability keys from here through the instant-ticket one are registered under
		// values without the GATCHA prefix their constant names carry, for example
		// "BIG_POTION_PROBABILITIES".
		definitionsFilePaths.Add(CATEGORY_GATCHA_BIG_POTION_PROBABILITIES, new string[]{"Content/gatchaBigPotionsProbabilitiesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_GATCHA_MEDIUM_POTION_PROBABILITIES, new string[]{"Content/gatchaMediumPotionsProbabilitiesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_GATCHA_SMALL_POTION_PROBABILITIES, new string[]{"Content/gatchaSmallPotionsProbabilitiesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_GATCHA_INSTANT_TICKET_PROBABILITIES, new string[]{"Content/gatchaInstantTicketsProbabilitiesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_POTIONS, new string[]{"Content/xpPotionsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_PATTERN_REWARD_POTIONS, new string[]{"Content/patternRewardPotionsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_PATTERN_REWARD_RUNES, new string[]{"Content/patternRewardRunesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_PATTERN_REWARD_EVOLUTION_ITEMS, new string[]{"Content/patternRewardEvolutionItemsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_PATTERN_REWARD_CREATURES, new string[]{"Content/patternRewardCreaturesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AI_ALLIES, new string[]{"Content/aiAlliesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AI_ENEMIES, new string[]{"Content/aiEnemiesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_AI_BOSSES, new string[]{"Content/aiBossesDefinitions"});
		definitionsFilePaths.Add(CATEGORY_RUNE_UI_STATS, new string[]{"Content/statsUIDataDefinitions"});
		definitionsFilePaths.Add(CATEGORY_CREATURE_UI_STATS, new string[]{"Content/creatureStatsUIDataDefinitions"});
		// IN_GAME_ACHIEVEMENTS and ACHIEVEMENTS are distinct keys with distinct files. The same
		// holds for IN_GAME_MISSIONS and QUEST_MISSIONS, so changing one of each pair leaves the
		// other untouched.
		definitionsFilePaths.Add(CATEGORY_IN_GAME_ACHIEVEMENTS, new string[]{"Content/achievementsGameDefinitions"});
		definitionsFilePaths.Add(CATEGORY_IN_GAME_MISSIONS, new string[]{"Content/dailyMissionsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_LIFE_BAR_SPLITS, new string[]{"Content/lifebarSplitsDefinitions"});
		definitionsFilePaths.Add(CATEGORY_PVP_REWARDS, new string[]{"Content/pvpBattleRewardDefinitions"});
		definitionsFilePaths.Add(CATEGORY_PVP_ENERGY, new string[]{"Content/pvpEnergyDefinitions"});
		definitionsFilePaths.Add(CATEGORY_LIMITATIONS_INSTANT_TICKETS, new string[]{"Content/instantTicketLimitationDefinitions"});
		definitionsFilePaths.Add(CATEGORY_ACHIEVEMENTS, new string[]{"Content/achievementDefinitions"});
		definitionsFilePaths.Add(CATEGORY_LEADEBOARDS, new string[]{"Content/platformLeaderboardDefinitions"});
		definitionsFilePaths.Add(CATEGORY_TUTORIAL, new string[]{"Content/tutorialDefinitions"});
		definitionsFilePaths.Add(CATEGORY_TUTORIAL_INTERLOCUTORS, new string[]{"Content/tutorialInterlocutorsDefinitions"});
		// ConversationManager.reloadContent requests this category when it builds its
		// conversations, so dropping or re-keying this entry breaks that lookup.
		definitionsFilePaths.Add(CATEGORY_CONVERSATIONS, new string[] { "Content/conversationsDefinitions" });
		// The table is passed by ref, so Initialise may replace the local reference. Nothing here
		// reads definitionsFilePaths afterwards, so such a replacement has no effect on this
		// method. This is the only point where the table leaves the method: a category with no Add
		// line above is never handed to the loader.
		DefinitionsManager.SharedInstance.Initialise(ref definitionsFilePaths, false);
	}
	//=====================================================================================
	// STATIC CONSTANTS
	//=====================================================================================
	public static readonly string CATEGORY_CREATURES = "CREATURES";
	/// <summary>
	/// These strings are the keys under which each category is registered in InitDefinitions and
	/// later requested from DefinitionsManager. Every constant declared in this list has exactly
	/// one Add line above, and no two share a value, which the Dictionary.Add calls require.
	/// Because the fields are static readonly rather than const, code compiled against this class
	/// reads each value at run time instead of embedding a copy.
	/// </summary>
	public static readonly string CATEGORY_BOSS_CREATURES = "BOSS_CREATURES";
	public static readonly string CATEGORY_OBTAINED_CREATURES = "OBTAINED_CREATURES";
	public static readonly string CATEGORY_AVATARS = "AVATARS";
	public static readonly string CATEGORY_AVATAR_HEADS = "AVATAR_HEADS";
	public static readonly string CATEGORY_AVATAR_HAIRS = "AVATAR_HAIRS";
	public static readonly string CATEGORY_AVATAR_SECONDARIES_COLORS = "AVATAR_SECONDARIES_COLORS";
	public static readonly string CATEGORY_AVATAR_SKIN_COLORS = "AVATAR_SKIN_COLORS";
	public static readonly string CATEGORY_AVATAR_HAIR_COLORS = "AVATAR_HAIR_COLORS";
	public static readonly string CATEGORY_AVATAR_EYES_COLORS = "AVATAR_EYES_COLORS";
	public static readonly string CATEGORY_AVATAR_PROGRESSION = "AVATAR_PROGRESSION";
	public static readonly string CATEGORY_AVATAR_PROGRESSION_SPELLS = "AVATAR_PROGRESSION_SPELLS";
	public static readonly string CATEGORY_AVATAR_PROGRESSION_NODES = "AVATAR_PROGRESSION_NODES";
	public static readonly string CATEGORY_AVATAR_PROGRESSION_PRICES = "AVATAR_PROGRESSION_PRICES";
	public static readonly string CATEGORY_AVATAR_PROGRESSION_MAIN_NODES = "AVATAR_PROGRESSION_MAIN_NODES";
	public static readonly string CATEGORY_AVATAR_SKILL_BUTTON_UNLOCK = "AVATAR_SKILL_BUTTON_UNLOCK";
	public static readonly string CATEGORY_SPELLS = "SPELLS";
	/// <summary>
	/// The registered value is "SPELLS_PASSIVE", in the reverse word order of the constant name.
	/// Any lookup by literal string rather than through the constant has to use the value;
	/// CATEGORY_RANDOM_SPELLS below works the same way with "SPELLS_RANDOM".
	/// </summary>
	public static readonly string CATEGORY_PASSIVE_SPELLS = "SPELLS_PASSIVE";
	public static readonly string CATEGORY_RANDOM_SPELLS = "SPELLS_RANDOM";
	public static readonly string CATEGORY_SPELLS_INGREDIENTS_UPGRADES = "SPELLS_INGREDIENTS_UPGRADES";
	public static readonly string CATEGORY_REGIONS = "REGIONS";
	public static readonly string CATEGORY_LEVELS = "LEVELS";
	public static readonly string CATEGORY_DIFFICULTY_LEVELS = "DIFFICULTY_LEVELS";
	public static readonly string CATEGORY_WAVES = "WAVES";
	public static readonly string CATEGORY_TUTORIAL_DIFFICULTY_LEVELS = "TUTORIAL_DIFFICULTY_LEVELS";
	public static readonly string CATEGORY_SD_REGIONS = "SD_REGIONS";
	public static readonly string CATEGORY_SD_LEVELS = "SD_LEVELS";
	public static readonly string CATEGORY_SD_DIFFICULTY_LEVELS = "SD_DIFFICULTY_LEVELS";
	public static readonly string CATEGORY_SD_WAVES = "SD_WAVES";
	public static readonly string CATEGORY_ELEMENTS = "ELEMENTS";
	public static readonly string CATEGORY_MAGIC_HOUSES = "MAGIC_HOUSES";
	public static readonly string CATEGORY_MAGIC_HOUSES_UPGRADES = "MAGIC_HOUSES_UPGRADES";
	public static readonly string CATEGORY_CLASSES = "CLASSES";
	public static readonly string CATEGORY_TYPES = "TYPES";
	public static readonly string CATEGORY_SPELL_ICONS = "SPELL_ICONS";
	public static readonly string CATEGORY_COUNTER_ICONS = "COUNTER_ICONS";
	public static readonly string CATEGORY_SPEED_MULTIPLIER = "SPEED_MULTIPLIER";
	public static readonly string CATEGORY_FRIENDS_REWARDS = "FRIENDS_REWARDS";
	public static readonly string CATEGORY_RUNES = "RUNES";
	public static readonly string CATEGORY_OBTAINED_RUNES = "OBTAINED_RUNES";
	public static readonly string CATEGORY_RUNE_MAIN_STATS = "RUNE_MAIN_STATS";
	public static readonly string CATEGORY_RUNE_RARITIES = "RUNE_RARITIES";
	public static readonly string CATEGORY_RUNE_SEC_STATS = "RUNE_SEC_STATS";
	public static readonly string CATEGORY_RUNE_SHAPES = "RUNE_SHAPES";
	public static readonly string CATEGORY_RUNE_TYPES = "RUNE_TYPES";
	public static readonly string CATEGORY_RUNE_STATS = "RUNE_STATS";
	public static readonly string CATEGORY_RUNE_UPGRADES = "RUNE_UPGRADES";
	public static readonly string CATEGORY_RUNE_LEVEL_UP_SUCCESS = "RUNE_LEVEL_UP_SUCCESS";
	public static readonly string CATEGORY_RUNE_SELL = "RUNE_SELL";
	public static readonly string CATEGORY_RUNE_UNGRAVE = "RUNE_UNGRAVE";
	public static readonly string CATEGORY_RUNE_MAIN_STAT_PROGRESSION = "RUNE_MAIN_STAT_PROGRESSION";
	public static readonly string CATEGORY_OBJECTS = "OBJECTS";
	public static readonly string CATEGORY_PROFILE = "PROFILE";
	public static readonly string CATEGORY_SHOP = "SHOP";
	public static readonly string CATEGORY_DAILY_REWARDS = "DAILY_REWARDS";
	public static readonly string CATEGORY_LOTTERY_REWARDS = "LOTTERY_REWARDS";
	public static readonly string CATEGORY_QUEST_MISSIONS = "QUEST_MISSIONS";
	public static readonly string CATEGORY_SC_BUILDING = "SC_BUILDING";
	public static readonly string CATEGORY_HC_BUILDING = "HC_BUILDING";
	public static readonly string CATEGORY_ENERGY_BUILDING = "ENERGY_BUILDING";
	public static readonly string CATEGORY_PVP_ENERGY_BUILDING = "PVP_ENERGY_BUILDING";
	public static readonly string CATEGORY_RANKS = "RANKS";
	public static readonly string CATEGORY_XL_LEVEL_UP = "XL_LEVEL_UP";
	public static readonly string CATEGORY_SKILL_UP_PRICES = "SKILL_UP_PRICES";
	public static readonly string CATEGORY_SLOT_UPGRADES = "SLOT_UPGRADES";
	public static readonly string CATEGORY_EVOLVING_ITEMS = "EVOLVING_ITEMS";
	public static readonly string CATEGORY_EVOLVING_ITEMS_PATTERNS = "EVOLVING_ITEMS_PATTERNS";
	public static readonly string CATEGORY_EVOLVING_ITEMS_DEFAULT = "EVOLVING_ITEMS_DEFAULT";
	public static readonly string CATEGORY_RESISTANCE_ACCURACY = "RESISTANCE_ACCURACY";
	public static readonly string CATEGORY_PRICES = "PRICES";
	public static readonly string CATEGORY_GAME_CREDITS = "GAME_CREDITS";
	public static readonly string CATEGORY_GATCHA_CREATURE = "GATCHA_CREATURE";
	public static readonly string CATEGORY_GATCHA_ITEM = "GATCHA_ITEM";
	/// <summary>
	/// The value here says ITEM_PART, while the constant name says CREATURE_PART. Callers using the
	/// constant are unaffected, but anything matching the key text must use "GATCHA_ITEM_PART".
	/// </summary>
	public static readonly string CATEGORY_GATCHA_CREATURE_PART = "GATCHA_ITEM_PART";
	public static readonly string CATEGORY_GATCHA_REWARD_ITEM = "GATCHA_REWARD_ITEM";
	public static readonly string CATEGORY_GATCHA_CHEST_PRICES = "GATCHA_CHEST_PRICES";
	public static readonly string CATEGORY_GATCHA_BIG_EVOLUTION_ITEM_PROBABILITIES = "GATCHA_BIG_EVOLUTION_ITEM_PROBABILITIES";
	public static readonly string CATEGORY_GATCHA_SMALL_EVOLUTION_ITEM_PROBABILITIES = "GATCHA_SMALL_EVOLUTION_ITEM_PROBABILITIES";
	public static readonly string CATEGORY_GATCHA_BOOK_EVOLUTION_ITEM_PROBABILITIES = "GATCHA_BOOK_EVOLUTION_ITEM_PROBABILITIES";
	public static readonly string CATEGORY_GATCHA_RUNE_PROBABILITIES = "GATCHA_RUNE_PROBABILITIES";
	public static readonly string CATEGORY_GATCHA_ENERGY_PROBABILITIES = "GATCHA_ENERGY_PROBABILITIES";
	/// <summary>
	/// This and the next three keys drop the GATCHA prefix of their constant names. Their values
	/// are the strings that actually appear in the registered table.
	/// </summary>
	public static readonly string CATEGORY_GATCHA_BIG_POTION_PROBABILITIES = "BIG_POTION_PROBABILITIES";
	public static readonly string CATEGORY_GATCHA_MEDIUM_POTION_PROBABILITIES = "MEDIUM_POTION_PROBABILITIES";
	public static readonly string CATEGORY_GATCHA_SMALL_POTION_PROBABILITIES = "SMALL_POTION_PROBABILITIES";
	public static readonly string CATEGORY_GATCHA_INSTANT_TICKET_PROBABILITIES = "INSTANT_TICKET_PROBABILITIES";
	public static readonly string CATEGORY_POTIONS = "POTIONS";
	public static readonly string CATEGORY_PATTERN_REWARD_POTIONS = "PATTERN_REWARD_POTIONS";
	public static readonly string CATEGORY_PATTERN_REWARD_RUNES = "PATTERN_REWARD_RUNES";
	public static readonly string CATEGORY_PATTERN_REWARD_EVOLUTION_ITEMS = "PATTERN_REWARD_EVOLUTION_ITEMS";
	public static readonly string CATEGORY_PATTERN_REWARD_CREATURES = "PATTERN_REWARD_CREATURES";
	public static readonly string CATEGORY_AI_ALLIES = "AI_ALLIES";
	public static readonly string CATEGORY_AI_ENEMIES = "AI_ENEMIES";
	public static readonly string CATEGORY_AI_BOSSES = "AI_BOSSES";
	public static readonly string CATEGORY_TUTORIAL = "TUTORIAL";
	public static readonly string CATEGORY_TUTORIAL_INTERLOCUTORS = "TUTORIAL_INTERLOCUTORS";
	public static readonly string CATEGORY_CONVERSATIONS = "CONVERSATIONS";
	public static readonly string CATEGORY_RUNE_UI_STATS = "RUNE_UI_STATS";
	public static readonly string CATEGORY_CREATURE_UI_STATS = "CREATURE_UI_STATS";
	public static readonly string CATEGORY_IN_GAME_ACHIEVEMENTS = "IN_GAME_ACHIEVEMENTS";
	public static readonly string CATEGORY_IN_GAME_MISSIONS = "IN_GAME_MISSIONS";
	public static readonly string CATEGORY_LIFE_BAR_SPLITS = "LIFE_BAR_SPLITS";
	public static readonly string CATEGORY_PVP_REWARDS = "PVP_REWARDS";
	public static readonly string CATEGORY_PVP_ENERGY = "PVP_ENERGY";
	public static readonly string CATEGORY_LIMITATIONS_INSTANT_TICKETS = "LIMITATIONS_INSTANT_TICKETS";
	public static readonly string CATEGORY_ACHIEVEMENTS = "ACHIEVEMENTS";
	/// <summary>
	/// The constant name is spelled LEADEBOARDS, while its value is "LEADERBOARDS". Code refers to
	/// the category through the name exactly as spelled here.
	/// </summary>
	public static readonly string CATEGORY_LEADEBOARDS = "LEADERBOARDS";
}
