/*
 * Packs the choice of which scrolling list to show, and the options that list needs, into one
 * immutable object. Every field is set only by a private constructor. The static id* factories
 * compute a long code from fixed family and sub-kind bits, a one-hot index and the blocking flag,
 * then hand the extra data to the matching constructor. The is* tests read that code, by bit mask
 * for the creature, rune and spells families and by exact equality for the rest. The get* decoders
 * recover an index as the position of the highest set bit. getUpFilter runs those tests in a fixed
 * order and builds the concrete IUIScrollListFilterType from the stored values, or returns null
 * when nothing matches.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Describes one scrolling list as a single long code plus the extra data that list needs. Bits 24
/// to 39 pick the list family. Bits 16 to 23 pick a sub-kind within a family. Bits 8 to 15 hold a
/// one-hot element, class, rank or house index. Bit 0 is the blocking-on-mission flag.
/// </summary>
public class UIScrollListFilterClass
{
    /// <summary>
    /// Compare and every is* test read only this code, so two filters with the same code count as
    /// equal even when their other fields differ.
    /// </summary>
    private long mID;
    /// <summary>
    /// Kept outside the code, so it changes neither Compare nor any is* test. getUpFilter forwards
    /// it to most lists, but not to the avatar hair and head lists, the gatcha, map rewards,
    /// lottery and instant loot lists, or the shop, achievements, missions and inbox lists.
    /// </summary>
    private bool mInverse;
    /// <summary>
    /// Stays E_NONE for filters built by factories that take no mode, such as the rune, avatar,
    /// settings and shop ones.
    /// </summary>
    private CreatureStats.eMode mCreatureStatsMode = CreatureStats.eMode.E_NONE;
    /// <summary>
    /// Set only by the plain idMapEnemies and idMapLoot overloads. getUpFilter checks it against
    /// null before it looks at mSDDifficultyLevel.
    /// </summary>
    private LevelManager.TDifficultyLevel mDifficultyLevel;
    /// <summary>
    /// Set only by the special-dungeon idMapEnemies and idMapLoot overloads.
    /// </summary>
    private SpecialDungeonManager.TDifficultyLevel mSDDifficultyLevel;
    /// <summary>
    /// Set only through the nine-argument constructor. idObtainedCreatureElement and
    /// idObtainedCreatureRank always pass false for it, so only idObtainedAll and idAll can turn it
    /// on.
    /// </summary>
    private bool mFillCreaturesWithEmptySlots;
    /// <summary>
    /// Holds the evolution sku from idEvolution or the mission sku from idMissions, and stays empty
    /// for every other filter.
    /// </summary>
    private string mString = string.Empty;
    private Creature mCreature;
    private Avatar mAvatar;
    private CreatureData mCreatureData;
    /// <summary>
    /// Overwritten only by idCreatureSpells, which is also the only path that forwards it to a
    /// list.
    /// </summary>
    private float mScale = 1f;
    /// <summary>
    /// Set only by idCreatureSpells.
    /// </summary>
    private bool mInBackground;
    /// <summary>
    /// Set only by idGatchaRewards and passed unchanged to the gatcha rewards list.
    /// </summary>
    private JSONArray mJSONArray;
    /// <summary>
    /// Set by idMapRewards and passed to the map rewards list.
    /// </summary>
    private List<IProcessedReward> mProcessedRewards;
    /// <summary>
    /// Set by idAvatarHair and idAvatarHead, the two avatar lists that take a genre in place of the
    /// inverse flag.
    /// </summary>
    private AvatarManager.eGenre mGenre;
    /// <summary>
    /// Defaults to true. Settings filters store their in-battle flag here instead.
    /// </summary>
    private bool mNormal = true;
    /// <summary>
    /// Only the plain idMapLoot overload overwrites this default, and only the plain map loot
    /// branch reads it.
    /// </summary>
    private bool mInstant = true;
    /// <summary>
    /// This flag and the next three are set only through the nine-argument constructor. They reach
    /// the lists built by the all, owned-all, element, class and rank branches. Class and magic
    /// house filters always leave them false.
    /// </summary>
    private bool mBlockDefenders;
    private bool mBlockFavourites;
    private bool mShowSocial;
    private bool mShowLocked;
    /// <summary>
    /// Defaults to 1 for filters not built through idShop.
    /// </summary>
    private int mShopTab = 1;
    /// <summary>
    /// Stays E_UNKNOWN unless the filter is built through idInbox.
    /// </summary>
    private InboxManager.eInboxCategory mInboxCategory = InboxManager.eInboxCategory.E_UNKNOWN;
    /// <summary>
    /// Set only by idSettings and handed to the settings list.
    /// </summary>
    private System.Action mOnResetSettingsCallback;
    /// <summary>
    /// May be null, because idObtainedAll defaults it to null and idAll always passes null.
    /// </summary>
    private List<string> mExcludedSkus;
    /// <summary>
    /// Set by idCreatureSpells and idMapRewards and read by several branches of getUpFilter.
    /// </summary>
    private GameObject mGOTooltipAnchor;
    /// <summary>
    /// Set only by idCreatureElement, and read only by the element and class branches of
    /// getUpFilter.
    /// </summary>
    private bool mOnlyBasic;
    /// <summary>
    /// Null unless idRuneType receives a shape sku. It is forwarded to the rune list next to the
    /// decoded type.
    /// </summary>
    private string mRuneShapeSku;
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id)
    {
        // Used by the factories that need nothing but the code: gatcha chests and stones, instant
        // loot, lottery loot, shop currencies, achievements and missions. All other fields keep
        // their defaults.
        mID = _id;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse)
    {
        // Used by idMapRuneReward, the avatar reward item, colour and genre lists, and the
        // settings language, about and battle info lists.
        mID = _id;
        mInverse = _inverse;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, string _runeShapeSku, bool _inverse)
    {
        // Used by idRuneType. The creature stats mode stays E_NONE.
        mID = _id;
        mInverse = _inverse;
        mRuneShapeSku = _runeShapeSku;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, bool _bool)
    {
        mID = _id;
        mInverse = _inverse;
        mNormal = _bool;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, bool _bool, System.Action __onResetSettingsCallback)
    {
        // Used by idSettings.
        mID = _id;
        mInverse = _inverse;
        mNormal = _bool;
        mOnResetSettingsCallback = __onResetSettingsCallback;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, string _str)
    {
        // Used by idMissions to carry the mission sku.
        mID = _id;
        mString = _str;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, AvatarManager.eGenre _genre)
    {
        // Used by idAvatarHair and idAvatarHead. mInverse stays false.
        mID = _id;
        mGenre = _genre;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, CreatureStats.eMode _mode)
    {
        // Shared by the class, magic house and favourites factories, idCreatureRank and
        // idMapCreatureReward. The defender, favourite, social and locked flags stay false and the
        // sku list stays null.
        mID = _id;
        mInverse = _inverse;
        mCreatureStatsMode = _mode;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, CreatureStats.eMode _mode, bool _onlyBasic)
    {
        // Used by idCreatureElement, the only factory that sets mOnlyBasic.
        mID = _id;
        mInverse = _inverse;
        mCreatureStatsMode = _mode;
        mOnlyBasic = _onlyBasic;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, LevelManager.TDifficultyLevel _level, CreatureStats.eMode _mode)
    {
        // Used by the plain idMapEnemies overload, which leaves mSDDifficultyLevel unset.
        mID = _id;
        mInverse = _inverse;
        mDifficultyLevel = _level;
        mCreatureStatsMode = _mode;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, SpecialDungeonManager.TDifficultyLevel _level, CreatureStats.eMode _mode)
    {
        // Used by the special-dungeon idMapEnemies overload, which leaves mDifficultyLevel unset.
        mID = _id;
        mInverse = _inverse;
        mSDDifficultyLevel = _level;
        mCreatureStatsMode = _mode;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, CreatureStats.eMode _mode, bool _fillCreaturesWithEmptySlots, bool _blockDefenders, bool _blockFavourites, bool _showSocial, bool _showLocked, List<string> _excluded)
    {
        // Used by idObtainedCreatureElement, idObtainedCreatureRank, idObtainedAll and idAll, the
        // factories that carry the full set of creature list options. The sku list reference is
        // stored as given.
        mID = _id;
        mInverse = _inverse;
        mCreatureStatsMode = _mode;
        mFillCreaturesWithEmptySlots = _fillCreaturesWithEmptySlots;
        mBlockDefenders = _blockDefenders;
        mBlockFavourites = _blockFavourites;
        mShowSocial = _showSocial;
        mShowLocked = _showLocked;
        mExcludedSkus = _excluded;

    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, LevelManager.TDifficultyLevel _level, bool _normal, bool _instant)
    {
        // Used by the plain idMapLoot overload.
        mID = _id;
        mInverse = _inverse;
        mDifficultyLevel = _level;
        mNormal = _normal;
        mInstant = _instant;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, SpecialDungeonManager.TDifficultyLevel _level)
    {
        // Used by the special-dungeon idMapLoot overload. mNormal and mInstant keep their true
        // defaults.
        mID = _id;
        mInverse = _inverse;
        mSDDifficultyLevel = _level;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, CreatureStats.eMode _mode, string _sku)
    {
        // Used by idEvolution. The sku goes into mString.
        mID = _id;
        mInverse = _inverse;
        mCreatureStatsMode = _mode;
        mString = _sku;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, Creature _creature)
    {
        mID = _id;
        mInverse = _inverse;
        mCreature = _creature;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, Avatar _avatar)
    {
        mID = _id;
        mInverse = _inverse;
        mAvatar = _avatar;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, CreatureData _cd)
    {
        mID = _id;
        mInverse = _inverse;
        mCreatureData = _cd;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, bool _inverse, CreatureData _cd, float _scale, bool _inBackground, GameObject _goTooltipAnchor)
    {
        // Used by idCreatureSpells.
        mID = _id;
        mInverse = _inverse;
        mCreatureData = _cd;
        mScale = _scale;
        mInBackground = _inBackground;
        mGOTooltipAnchor = _goTooltipAnchor;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, JSONArray _jsonArray)
    {
        // Used by idGatchaRewards.
        mID = _id;
        mJSONArray = _jsonArray;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, List<IProcessedReward> _processedRewards)
    {
        mID = _id;
        mProcessedRewards = _processedRewards;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, List<IProcessedReward> _processedRewards, GameObject _goTooltipAnchor)
    {
        // Used by idMapRewards.
        mID = _id;
        mProcessedRewards = _processedRewards;
        mGOTooltipAnchor = _goTooltipAnchor;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, int _shopTab)
    {
        // Used by idShop.
        mID = _id;
        mShopTab = _shopTab;
    }
    //------------------------------------------------------------------------//
    private UIScrollListFilterClass(long _id, InboxManager.eInboxCategory _inboxCategory)
    {
        // Used by idInbox.
        mID = _id;
        mInboxCategory = _inboxCategory;
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idObtainedCreatureElement(string _element, bool _blockingOnMission, bool _inverse, CreatureStats.eMode _mode, bool _blockDefenders, bool _blockFavourites, bool _showSocial, bool _showLocked, List<string> _excluded)
    {
        // 16842752 is 2^24 (owned creatures) plus 2^16 (element). The element index becomes a
        // one-hot bit in bits 8 to 15. For example, index 2 gives (1 << 2) << 8 = 1024, so the
        // code is 16843776, or 16843777 when blocking.
        long _id = 16842752L;
        // The index must lie between 0 and 7. An index of 8 or more spills into the sub-kind bits
        // and changes which filter is built. The shift runs on int before it is widened to long.
        _id += (1 << CreatureData.getElementIdxFromName(_element)) << 8;
        // Bit 0 is free in this family because the index sits from bit 8 upward.
        _id += _blockingOnMission ? 1 : 0;
        // Element lists built here always have mFillCreaturesWithEmptySlots false and mOnlyBasic
        // false.
        return new UIScrollListFilterClass(_id, _inverse, _mode, false, _blockDefenders, _blockFavourites, _showSocial, _showLocked, _excluded);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idCreatureElement(string _element, bool _inverse, CreatureStats.eMode _mode, bool _onlyBasic)
    {
        // 1073807360 is 2^30 (all creatures) plus 2^16 (element). This family has no blocking bit.
        long _id = 1073807360L;
        // For index 2 the code becomes 1073807360 + 1024 = 1073808384.
        _id += (1 << CreatureData.getElementIdxFromName(_element)) << 8;
        // This constructor sets mOnlyBasic. The defender, favourite, social and locked flags stay
        // false and the sku list stays null.
        return new UIScrollListFilterClass(_id, _inverse, _mode, _onlyBasic);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idObtainedCreatureClass(string _class, bool _blockingOnMission, bool _inverse, CreatureStats.eMode _mode)
    {
        // 16908288 is 2^24 plus 2^17 (class). The class index is one-hot in bits 8 to 15, so it
        // must lie between 0 and 7.
        long _id = 16908288L;
        // For example, class index 1 adds 512, giving 16908800, or 16908801 when blocking.
        _id += (1 << CreatureData.getClassIdxFromName(_class)) << 8;
        // getUpFilter forwards this bit as the blocking flag of the element list that also serves
        // classes.
        _id += _blockingOnMission ? 1 : 0;
        return new UIScrollListFilterClass(_id, _inverse, _mode);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idCreatureClass(string _class, bool _inverse, CreatureStats.eMode _mode)
    {
        // 1073872896 is 2^30 plus 2^17 (class).
        long _id = 1073872896L;
        // Class index 1 gives 1073872896 + 512 = 1073873408.
        _id += (1 << CreatureData.getClassIdxFromName(_class)) << 8;
        return new UIScrollListFilterClass(_id, _inverse, _mode);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idObtainedCreatureRank(int _rank, bool _blockingOnMission, bool _inverse, CreatureStats.eMode _mode, bool _blockDefenders, bool _blockFavourites, bool _showSocial, bool _showLocked, List<string> _excludedSkus)
    {
        // 17039360 is 2^24 plus 2^18 (rank). The rank must lie between 0 and 7, or it overwrites
        // the sub-kind bits.
        long _id = 17039360L;
        // The shift runs on int, so rank 23 yields a negative value and ranks from 24 wrap to zero
        // before the sum is widened.
        _id += (1 << _rank) << 8;
        _id += _blockingOnMission ? 1 : 0;
        // Unlike the class and magic house factories, this one keeps the defender, favourite,
        // social, locked and sku options.
        return new UIScrollListFilterClass(_id, _inverse, _mode, false, _blockDefenders, _blockFavourites, _showSocial, _showLocked, _excludedSkus);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idCreatureRank(int _rank, bool _inverse, CreatureStats.eMode _mode)
    {
        // 1074003968 is 2^30 plus 2^18 (rank).
        long _id = 1074003968L;
        // Rank 0 adds 256, giving 1074004224.
        _id += (1 << _rank) << 8;
        return new UIScrollListFilterClass(_id, _inverse, _mode);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idObtainedCreatureMagicHouse(int _magicHouse, bool _blockingOnMission, bool _inverse, CreatureStats.eMode _mode)
    {
        // 17301504 is 2^24 plus 2^19 (magic house). The house index must lie between 0 and 7.
        long _id = 17301504L;
        // House 4 adds 4096, giving 17305600, or 17305601 when blocking.
        _id += (1 << _magicHouse) << 8;
        _id += _blockingOnMission ? 1 : 0;
        // This constructor leaves the defender, favourite, social and locked flags false, and
        // getUpFilter does not pass them to the magic house list anyway.
        return new UIScrollListFilterClass(_id, _inverse, _mode);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idCreatureMagicHouse(int _magicHouse, bool _inverse, CreatureStats.eMode _mode)
    {
        // 1074266112 is 2^30 plus 2^19 (magic house).
        long _id = 1074266112L;
        // House 4 gives 1074266112 + 4096 = 1074270208.
        _id += (1 << _magicHouse) << 8;
        return new UIScrollListFilterClass(_id, _inverse, _mode);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idObtainedCreatureFavs(bool _blockingOnMission, bool _inverse, CreatureStats.eMode _mode)
    {
        // 17825792 is 2^24 plus 2^20 (favourites). No index is stored.
        long _id = 17825792L;
        // With blocking the code is 17825793. getUpFilter tests favourites before the generic
        // creature branch.
        _id += _blockingOnMission ? 1 : 0;
        return new UIScrollListFilterClass(_id, _inverse, _mode);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idEvolution(bool _inverse, CreatureStats.eMode _mode, string _sku)
    {
        // 1075838976 is 2^30 plus 2^21 (evolution). The sku travels in mString, not in the code.
        long _id = 1075838976L;
        // No blocking bit is added, so isBlockingOnMission is always false for evolution filters.
        return new UIScrollListFilterClass(_id, _inverse, _mode, _sku);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idObtainedAll(bool _blockingOnMission, bool _inverse, CreatureStats.eMode _mode, bool _fillCreaturesWithEmptySlots = false, bool _blockDefenders = false, bool _blockFavourites = false, bool _showSocial = false, bool _showLocked = false, List<string> _excluded = null)
    {
        // 536870912 is 2^29, the owned-all family. Only bit 0 (blocking) is added to it.
        long _id = 536870912L;
        // For example, blocking gives 536870913.
        _id += _blockingOnMission ? 1 : 0;
        return new UIScrollListFilterClass(_id, _inverse, _mode, _fillCreaturesWithEmptySlots, _blockDefenders, _blockFavourites, _showSocial, _showLocked, _excluded);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idAll(bool _inverse, CreatureStats.eMode _mode, bool _fillCreaturesWithEmptySlots)
    {
        // 33554432 is 2^25, the all-creatures family. The defender, favourite, social and locked
        // flags are fixed to false, and no skus are excluded.
        return new UIScrollListFilterClass(33554432L, _inverse, _mode, _fillCreaturesWithEmptySlots, false, false, false, false, null);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idGatchaChest()
    {
        // 67108864 is 2^26. The chest, stone and reward lists differ only in the low bits, as +0,
        // +1 and +2, and are matched by exact equality.
        return new UIScrollListFilterClass(67108864L);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idGatchaStones()
    {
        // Bit 0 is set, so isBlockingOnMission reads true, but the gatcha stones branch does not
        // use it.
        return new UIScrollListFilterClass(67108865L);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idGatchaRewards(JSONArray _rewards)
    {
        // The reward array is stored in mJSONArray and passed on as it is.
        return new UIScrollListFilterClass(67108866L, _rewards);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idMapRewards(List<IProcessedReward> _rewards, GameObject _goTooltipAnchor)
    {
        // 134217728 is 2^27, the map-rewards list.
        return new UIScrollListFilterClass(134217728L, _rewards, _goTooltipAnchor);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idRuneType(int _type, string _runeShapeSku = null, bool _inverse = false)
    {
        // 268435456 is 2^28. The rune type is stored one-hot in bits 0 to 15 with no shift. For
        // example, type 3 gives 268435464. A type above 15 reaches the sub-kind bits.
        long _id = 268435456L;
        // The shift is done on int. Type 0 adds 1 and gives 268435457, which also makes
        // isBlockingOnMission true.
        _id += (1 << _type);
        // The rune shape sku defaults to null when the caller omits it.
        return new UIScrollListFilterClass(_id, _runeShapeSku, _inverse);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idMapEnemies(bool _inverse, LevelManager.TDifficultyLevel _level, CreatureStats.eMode _mode)
    {
        // 2147549184 is 2^31 plus 2^16. Both idMapEnemies overloads share this code. Which
        // difficulty field was filled decides the branch in getUpFilter.
        return new UIScrollListFilterClass(2147549184L, _inverse, _level, _mode);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idMapLoot(bool _inverse, LevelManager.TDifficultyLevel _level, bool _normal, bool _instant)
    {
        // 2147614720 is 2^31 plus 2^17. The plain and special-dungeon loot lists share this code.
        return new UIScrollListFilterClass(2147614720L, _inverse, _level, _normal, _instant);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idInstantLoot()
    {
        // 2148532224 is 2^31 plus 2^20.
        return new UIScrollListFilterClass(2148532224L);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idMapEnemies(bool _inverse, SpecialDungeonManager.TDifficultyLevel _level, CreatureStats.eMode _mode)
    {
        // Sets only mSDDifficultyLevel, so this filter is steered to the special-dungeon enemies
        // branch.
        return new UIScrollListFilterClass(2147549184L, _inverse, _level, _mode);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idMapLoot(bool _inverse, SpecialDungeonManager.TDifficultyLevel _level)
    {
        // This overload takes no normal or instant flags, and none are forwarded for it.
        return new UIScrollListFilterClass(2147614720L, _inverse, _level);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idMapCreatureReward(bool _inverse, CreatureStats.eMode _mode)
    {
        // 2147745792 is 2^31 plus 2^18.
        return new UIScrollListFilterClass(2147745792L, _inverse, _mode);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idMapRuneReward(bool _inverse)
    {
        // 2148007936 is 2^31 plus 2^19.
        return new UIScrollListFilterClass(2148007936L, _inverse);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idCreatureSpells(bool _inverse, CreatureData _cd, float _scale, bool _inBackground, GameObject _goTooltipAnchor)
    {
        // 17179869184 is 2^34. The spells test is a bit test, so it does not depend on the low
        // bits.
        return new UIScrollListFilterClass(17179869184L, _inverse, _cd, _scale, _inBackground, _goTooltipAnchor);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idAvatarRewardItems(bool _inverse)
    {
        // The avatar lists are 2^35 plus one sub-kind bit, from 2^16 here through 2^23 for the
        // secondary colour. Each is matched by exact equality.
        return new UIScrollListFilterClass(34359803904L, _inverse);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idAvatarSkinColor(bool _inverse)
    {
        // 2^35 plus 2^17.
        return new UIScrollListFilterClass(34359869440L, _inverse);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idAvatarEyesColor(bool _inverse)
    {
        // 2^35 plus 2^18.
        return new UIScrollListFilterClass(34360000512L, _inverse);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idAvatarHairColor(bool _inverse)
    {
        // 2^35 plus 2^19.
        return new UIScrollListFilterClass(34360262656L, _inverse);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idAvatarGenre(bool _inverse)
    {
        // 2^35 plus 2^20.
        return new UIScrollListFilterClass(34360786944L, _inverse);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idAvatarHair(AvatarManager.eGenre _genre)
    {
        // 2^35 plus 2^21. Only the genre is stored.
        return new UIScrollListFilterClass(34361835520L, _genre);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idAvatarHead(AvatarManager.eGenre _genre)
    {
        // 2^35 plus 2^22. Only the genre is stored.
        return new UIScrollListFilterClass(34363932672L, _genre);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idAvatarSecondaryColor(bool _inverse)
    {
        // 2^35 plus 2^23.
        return new UIScrollListFilterClass(34368126976L, _inverse);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idSettings(bool _inverse, bool _inBattle, System.Action __onResetSettingsCallback)
    {
        // _inBattle is stored as mNormal and later passed to the settings list as its second
        // argument.
        return new UIScrollListFilterClass(68719476736L, _inverse, _inBattle, __onResetSettingsCallback);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idSettingsLanguage(bool _inverse)
    {
        // The settings lists are 2^36 plus 0 to 3 in the low bits and are matched by exact
        // equality.
        return new UIScrollListFilterClass(68719476737L, _inverse);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idSettingsAbout(bool _inverse)
    {
        // 2^36 plus 2.
        return new UIScrollListFilterClass(68719476738L, _inverse);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idSettingsBattleInfo(bool _inverse)
    {
        // 2^36 plus 3.
        return new UIScrollListFilterClass(68719476739L, _inverse);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idLotteryLoot()
    {
        // 137438953472 is 2^37.
        return new UIScrollListFilterClass(137438953472L);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idShop(int _shopTab)
    {
        // 274877906944 is 2^38. The shop currencies list is the same code plus 1.
        return new UIScrollListFilterClass(274877906944L, _shopTab);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idShopCurrencies()
    {
        // mShopTab keeps its default of 1 here.
        return new UIScrollListFilterClass(274877906945L);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idAchievementsMissions(bool _isMissions)
    {
        // 4294967296 is 2^32. Missions is the same code plus 1 and achievements is plus 0; each is
        // matched exactly.
        if (_isMissions)
            return new UIScrollListFilterClass(4294967297L);
        else
            return new UIScrollListFilterClass(4294967296L);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idMissions(string _sku)
    {
        // 8589934592 is 2^33. The mission sku is kept in mString.
        return new UIScrollListFilterClass(8589934592L, _sku);
    }
    //------------------------------------------------------------------------//
    public static UIScrollListFilterClass idInbox(InboxManager.eInboxCategory _inboxCategory)
    {
        // 549755813888 is 2^39.
        return new UIScrollListFilterClass(549755813888L, _inboxCategory);
    }
    //------------------------------------------------------------------------//	
    public bool isObtainedCreature()
    {
        // Bit 24 marks the owned-creature families.
        return ((mID & 16777216L) != 0L);
    }
    //------------------------------------------------------------------------//
    public bool isAllCreatures()
    {
        // Bit 25 is set only by idAll. That code carries neither bit 24 nor bit 30, so the
        // element, class, rank and other sub-kind tests stay false for it.
        return ((mID & 33554432L) != 0L);
    }
    //------------------------------------------------------------------------//
    public bool isRune()
    {
        // A bit test, so every rune type code passes it whatever one-hot bit was added.
        return ((mID & 268435456L) != 0L);
    }
    //------------------------------------------------------------------------//
    public bool isObtainedAllCreatures()
    {
        // Bit 29 is the owned-all family, and only bit 0 can sit beside it.
        return ((mID & 536870912L) != 0L);
    }
    //------------------------------------------------------------------------//
    public bool isCreature()
    {
        // Bit 30 marks the all-creature families, as opposed to owned ones.
        return ((mID & 1073741824L) != 0L);
    }
    //------------------------------------------------------------------------//	
    public bool isCreatureDataSpells()
    {
        return ((mID & 17179869184L) != 0L);
    }
    //------------------------------------------------------------------------//
    public bool isAchievements()
    {
        // Exact equality means the missions code, one higher, fails this test and passes
        // isMissions instead.
        return (mID == 4294967296L);
    }
    //------------------------------------------------------------------------//
    public bool isMissions()
    {
        return (mID == 4294967297L);
    }
    //------------------------------------------------------------------------//
    public bool isDetailedMissions()
    {
        return (mID == 8589934592L);
    }
    //------------------------------------------------------------------------//
    public bool isElement()
    {
        // The sub-kind bits 16 to 21 only carry this meaning inside the two creature families. The
        // map and avatar codes reuse the same bits for other lists.
        return (isObtainedCreature() || isCreature()) && ((mID & 65536L) != 0L);
    }
    //------------------------------------------------------------------------//
    public bool isClass()
    {
        // For example, the map loot code 2147614720 has bit 17 set, yet this returns false because
        // it lacks bits 24 and 30.
        return (isObtainedCreature() || isCreature()) && ((mID & 131072L) != 0L);
    }
    //------------------------------------------------------------------------//
    public bool isRank()
    {
        // Bit 18 also marks the map creature reward and avatar eyes colour codes, and the family
        // check keeps them out.
        return (isObtainedCreature() || isCreature()) && ((mID & 262144L) != 0L);
    }
    //------------------------------------------------------------------------//
    public bool isMagicHouse()
    {
        // Bit 19 is shared in the same way with the map rune reward and avatar hair colour codes.
        return (isObtainedCreature() || isCreature()) && ((mID & 524288L) != 0L);
    }
    //------------------------------------------------------------------------//
    public bool isEvolution()
    {
        // Bit 21 also appears in the avatar hair code, which the family check excludes.
        return (isObtainedCreature() || isCreature()) && ((mID & 2097152L) != 0L);
    }
    //------------------------------------------------------------------------//
    public bool isFavs()
    {
        // Bit 20 also appears in the instant loot and avatar genre codes, which lack the creature
        // family bits.
        return (isObtainedCreature() || isCreature()) && ((mID & 1048576L) != 0L);
    }
    //------------------------------------------------------------------------//
    public bool isGatchaChests()
    {
        return (mID == 67108864L);
    }
    //------------------------------------------------------------------------//
    public bool isGatchaStones()
    {
        return (mID == 67108865L);
    }
    //------------------------------------------------------------------------//
    public bool isGatchaRewards()
    {
        return (mID == 67108866L);
    }
    //------------------------------------------------------------------------//
    public bool isMapRewards()
    {
        return (mID == 134217728L);
    }
    //------------------------------------------------------------------------//
    public bool isMapEnemies()
    {
        // Both idMapEnemies overloads produce this code, so this test alone cannot tell them
        // apart.
        return (mID == 2147549184L);
    }
    //------------------------------------------------------------------------//
    public bool isMapLoot()
    {
        // Both idMapLoot overloads produce this code. getUpFilter separates them by their
        // difficulty fields.
        return (mID == 2147614720L);
    }
    //------------------------------------------------------------------------//	
    public bool isMapCreatureReward()
    {
        return (mID == 2147745792L);
    }
    //------------------------------------------------------------------------//
    public bool isMapRuneReward()
    {
        return (mID == 2148007936L);
    }
    //------------------------------------------------------------------------//
    public bool isInstantLoot()
    {
        return (mID == 2148532224L);
    }
    //------------------------------------------------------------------------//
    public bool isAvatarRewardItems()
    {
        return (mID == 34359803904L);
    }
    //------------------------------------------------------------------------//
    public bool isAvatarSkinColor()
    {
        return (mID == 34359869440L);
    }
    //------------------------------------------------------------------------//
    public bool isAvatarEyesColor()
    {
        return (mID == 34360000512L);
    }
    //------------------------------------------------------------------------//
    public bool isAvatarHairColor()
    {
        return (mID == 34360262656L);
    }
    //------------------------------------------------------------------------//
    public bool isAvatarGenre()
    {
        return (mID == 34360786944L);
    }
    //------------------------------------------------------------------------//
    public bool isAvatarHair()
    {
        return (mID == 34361835520L);
    }
    //------------------------------------------------------------------------//
    public bool isAvatarHead()
    {
        return (mID == 34363932672L);
    }
    //------------------------------------------------------------------------//
    public bool isAvatarSecondaryColor()
    {
        return (mID == 34368126976L);
    }
    //------------------------------------------------------------------------//
    public bool isSettings()
    {
        // Exact equality keeps the language, about and battle info codes, which are 1 to 3 higher,
        // from matching here.
        return (mID == 68719476736L);
    }
    //------------------------------------------------------------------------//
    public bool isSettingsLanguage()
    {
        return (mID == 68719476737L);
    }
    //------------------------------------------------------------------------//
    public bool isSettingsAbout()
    {
        return (mID == 68719476738L);
    }
    //------------------------------------------------------------------------//
    public bool isSettingsBattleInfo()
    {
        return (mID == 68719476739L);
    }
    //------------------------------------------------------------------------//
    public bool isLotteryLoot()
    {
        return (mID == 137438953472L);
    }
    //------------------------------------------------------------------------//
    public bool isShop()
    {
        // Only the base code matches. The tab is kept in mShopTab, not in the code.
        return (mID == 274877906944L);
    }
    //------------------------------------------------------------------------//
    public bool isShopCurrencies()
    {
        return (mID == 274877906945L);
    }
    //------------------------------------------------------------------------//
    public bool isInbox()
    {
        return (mID == 549755813888L);
    }
    //------------------------------------------------------------------------//
    public bool isBlockingOnMission()
    {
        // Reads bit 0. Any code that ends in an odd value returns true here, including the +1
        // variants in the gatcha, settings, shop and missions lists.
        return ((mID & 1L) == 1L);
    }
    //------------------------------------------------------------------------//
    public bool isInverse()
    {
        return mInverse;
    }
    //------------------------------------------------------------------------//
    public CreatureStats.eMode getCreatureStatsMode()
    {
        return mCreatureStatsMode;
    }
    //------------------------------------------------------------------------//
    public LevelManager.TDifficultyLevel getDifficultyLevel()
    {
        return mDifficultyLevel;
    }
    //------------------------------------------------------------------------//
    public SpecialDungeonManager.TDifficultyLevel getSDDifficultyLevel()
    {
        return mSDDifficultyLevel;
    }
    //------------------------------------------------------------------------//
    public bool getFillCreaturesWithEmptySlots()
    {
        return mFillCreaturesWithEmptySlots;
    }
    //------------------------------------------------------------------------//
    public bool getBlockDefenders()
    {
        return mBlockDefenders;
    }
    //------------------------------------------------------------------------//
    public bool getBlockFavourites()
    {
        return mBlockFavourites;
    }
    //------------------------------------------------------------------------//
    public bool getShowSocial()
    {
        return mShowSocial;
    }
    //------------------------------------------------------------------------//
    public bool getShowLocked()
    {
        return mShowLocked;
    }
    //------------------------------------------------------------------------//
    public string getString()
    {
        return mString;
    }
    //------------------------------------------------------------------------//
    public Creature getCreature()
    {
        return mCreature;
    }
    //------------------------------------------------------------------------//
    public Avatar getAvatar()
    {
        return mAvatar;
    }
    //------------------------------------------------------------------------//
    public CreatureData getCreatureData()
    {
        return mCreatureData;
    }
    //------------------------------------------------------------------------//
    public float getScale()
    {
        return mScale;
    }
    //------------------------------------------------------------------------//
    public bool getInBackground()
    {
        return mInBackground;
    }
    //------------------------------------------------------------------------//
    public JSONArray getJSONArray()
    {
        return mJSONArray;
    }
    //------------------------------------------------------------------------//
    public List<IProcessedReward> getProcessedRewards()
    {
        return mProcessedRewards;
    }
    //------------------------------------------------------------------------//
    public AvatarManager.eGenre getGenre()
    {
        return mGenre;
    }
    //------------------------------------------------------------------------//
    public bool getNormal()
    {
        // Settings filters read this as the in-battle flag, and plain map loot reads it as the
        // normal flag. Every other filter returns the default true.
        return mNormal;
    }
    //------------------------------------------------------------------------//
    public bool getInstant()
    {
        return mInstant;
    }
    //------------------------------------------------------------------------//
    public int getShopTab()
    {
        return mShopTab;
    }
    //------------------------------------------------------------------------//
    public InboxManager.eInboxCategory getTray()
    {
        // Returns the inbox category, which is E_UNKNOWN for any filter not built by idInbox.
        return mInboxCategory;
    }
    //------------------------------------------------------------------------//
    public System.Action getOnResetSettingsCallback()
    {
        return mOnResetSettingsCallback;
    }
    //------------------------------------------------------------------------//
    public List<string> getExcludedSkus()
    {
        return mExcludedSkus;
    }
    //------------------------------------------------------------------------//
    public GameObject getTooltipAnchor()
    {
        return mGOTooltipAnchor;
    }
    //------------------------------------------------------------------------//
    public bool getOnlyBasic()
    {
        return mOnlyBasic;
    }
    //------------------------------------------------------------------------//
    public string getRuneShapeSku()
    {
        return mRuneShapeSku;
    }
    //------------------------------------------------------------------------//
    /**
     * Get the element value that given the filter is related.
     */
    public int getElement()
    {
        // Keeps bits 8 to 15 and returns the position of the highest set bit. For example, 1024 >>
        // 8 = 4 takes three shifts to reach zero, so it returns 2. With no bit set, it returns -1.
        long _idElement = 65280L & mID;
        _idElement = _idElement >> 8;
        int i = 0;
        while (_idElement != 0)
        {
            _idElement = _idElement >> 1;
            i++;
        }
        // If more than one bit were set in the field, only the highest would count.
        return (i - 1);
    }
    //------------------------------------------------------------------------//
    public int getClass()
    {
        // Same decoding as getElement. The class index shares bits 8 to 15.
        long _idClass = 65280L & mID;
        _idClass = _idClass >> 8;
        int i = 0;
        while (_idClass != 0)
        {
            _idClass = _idClass >> 1;
            i++;
        }
        // Example: class index 1 was stored as 512, and >> 8 gives 2. Two shifts reach zero, so 1
        // is returned.
        return (i - 1);
    }
    //------------------------------------------------------------------------//
    public int getRank()
    {
        // Same decoding as getElement, applied to the rank.
        long _idRank = 65280L & mID;
        // Example: rank 3 was stored as 2048, and >> 8 gives 8. Four shifts reach zero, so 3 is
        // returned.
        _idRank = _idRank >> 8;
        int i = 0;
        while (_idRank != 0)
        {
            _idRank = _idRank >> 1;
            i++;
        }
        return (i - 1);
    }
    //------------------------------------------------------------------------//
    public int getMagicHouse()
    {
        // Same decoding as getElement, applied to the magic house.
        long _idMagic = 65280L & mID;
        // Example: house 4 was stored as 4096, and >> 8 gives 16. Five shifts reach zero, so 4 is
        // returned.
        _idMagic = _idMagic >> 8;
        int i = 0;
        while (_idMagic != 0)
        {
            _idMagic = _idMagic >> 1;
            i++;
        }
        return (i - 1);
    }
    //------------------------------------------------------------------------//
    public int getRune()
    {
        // Runes have no << 8, so this scans bits 0 to 15 directly. Bit 0 here is also the blocking
        // flag.
        long _idRune = 65535L & mID;
        // Example: type 3 added 8, four shifts reach zero, and 3 is returned. Type 0 sets bit 0
        // and returns 0.
        int i = 0;
        while (_idRune != 0)
        {
            _idRune = _idRune >> 1;
            i++;
        }
        return (i - 1);
    }
    //------------------------------------------------------------------------//
    public bool Compare(UIScrollListFilterClass _filter)
    {
        // A null argument never matches.
        if (_filter != null)
        {
            // Example: idObtainedAll(true, ...) yields 536870913 and idObtainedAll(false, ...)
            // yields 536870912, so those two differ. Two idObtainedAll(false, ...) filters with
            // different modes or flags still match.
            return (mID == _filter.mID);
        }

        return false;
    }
    //------------------------------------------------------------------------//
    //------------------------------------------------------------------------//
    //------------------------------------------------------------------------//
    public static IUIScrollListFilterType getUpFilter(UIScrollListFilterClass _type)
    {
        // Turns the code into the concrete list filter. It returns null for a null argument or an
        // unmatched code. Favourites and evolution must be tested before the generic creature
        // branch at the end. Otherwise their codes, which also carry bit 24 or bit 30, would fall
        // into that branch and match none of its sub-kinds.
        if (_type != null)
        {
            // idAll never sets bit 0, so this list always receives false as its blocking flag.
            if (_type.isAllCreatures())
            {
                // The third argument tells the list whether it shows only owned creatures. It is
                // false for the all-creatures family and true for the owned-all family.
                return new UIScrollListFilterTypeCreatureAll(_type.isBlockingOnMission(), _type.isInverse(), false,_type.getCreatureStatsMode(), _type.getFillCreaturesWithEmptySlots(), _type.getBlockDefenders(), _type.getBlockFavourites(), _type.getShowSocial(), _type.getShowLocked(), _type.getExcludedSkus());
            }
            else if (_type.isObtainedAllCreatures())
            {
                // Owned-all codes land here, and the blocking bit from idObtainedAll is passed on
                // as the first argument.
                return new UIScrollListFilterTypeCreatureAll(_type.isBlockingOnMission(), _type.isInverse(), true, _type.getCreatureStatsMode(), _type.getFillCreaturesWithEmptySlots(), _type.getBlockDefenders(), _type.getBlockFavourites(), _type.getShowSocial(), _type.getShowLocked(), _type.getExcludedSkus());
            }
            else if (_type.isFavs())
            {
                // Favourites lists receive only the blocking flag, the inverse flag and the mode.
                return new UIScrollListFilterTypeCreatureObtainedFavs(_type.isBlockingOnMission(), _type.isInverse(), _type.getCreatureStatsMode());
            }
            else if (_type.isEvolution())
            {
                // The evolution sku comes back out of mString.
                return new UIScrollListFilterTypeCreatureEvolution(_type.getString(), _type.isInverse(), _type.getCreatureStatsMode());
            }
            else if (_type.isRune())
            {
                // getRune decodes the one-hot type from bits 0 to 15.
                return new UIScrollListFilterTypeRuneObtainedType(_type.getRune(), _type.getRuneShapeSku(), _type.isInverse());
            }
            else if (_type.isMapCreatureReward())
            {
                return new UIScrollListFilterTypeMapCreatureReward(_type.isInverse(), _type.getCreatureStatsMode());
            }
            else if (_type.isMapRuneReward())
            {
                return new UIScrollListFilterTypeMapRuneReward(_type.isInverse());
            }
            else if (_type.isCreatureDataSpells())
            {
                // The spells list receives the creature data, scale, background flag and anchor
                // stored by idCreatureSpells.
                return new UIScrollListFilterTypeCreatureDataSpells(_type.isInverse(), _type.getCreatureData(), _type.getScale(), _type.getInBackground(), _type.getTooltipAnchor());
            }
            else if (_type.isAvatarRewardItems())
            {
                return new UIScrollListFilterTypeAvatarRewardItems(_type.isInverse());
            }
            else if (_type.isAvatarHairColor())
            {
                return new UIScrollListFilterTypeAvatarHairColor(_type.isInverse());
            }
            else if (_type.isAvatarEyesColor())
            {
                return new UIScrollListFilterTypeAvatarEyesColor(_type.isInverse());
            }
            else if (_type.isAvatarSkinColor())
            {
                return new UIScrollListFilterTypeAvatarSkinColor(_type.isInverse());
            }
            else if (_type.isAvatarGenre())
            {
                return new UIScrollListFilterTypeAvatarGenre(_type.isInverse());
            }
            else if (_type.isAvatarHair())
            {
                // Hair and head lists get only the genre, and no inverse flag is passed.
                return new UIScrollListFilterTypeAvatarHair(_type.getGenre());
            }
            else if (_type.isAvatarHead())
            {
                return new UIScrollListFilterTypeAvatarHead(_type.getGenre());
            }
            else if (_type.isAvatarSecondaryColor())
            {
                return new UIScrollListFilterTypeAvatarSecondaryColor(_type.isInverse());
            }
            else if (_type.isSettings())
            {
                // getNormal here carries the in-battle flag given to idSettings.
                return new UIScrollListFilterTypeSettings(_type.isInverse(), _type.getNormal(), _type.getOnResetSettingsCallback());
            }
            else if (_type.isSettingsLanguage())
            {
                return new UIScrollListFilterTypeLanguages(_type.isInverse());
            }
            else if (_type.isSettingsAbout())
            {
                return new UIScrollListFilterTypeAbout(_type.isInverse());
            }
            else if (_type.isSettingsBattleInfo())
            {
                return new UIScrollListFilterTypeBattleInfo(_type.isInverse());
            }
            else if (_type.isGatchaChests())
            {
                return new UIScrollListFilterTypeGatchaChests();
            }
            else if (_type.isGatchaStones())
            {
                return new UIScrollListFilterTypeGatchaStones();
            }
            else if (_type.isGatchaRewards())
            {
                // The JSON array from idGatchaRewards is passed on unchanged.
                return new UIScrollListFilterTypeGatchaRewards(_type.getJSONArray(), _type.getTooltipAnchor());
            }
            else if (_type.isMapRewards())
            {
                return new UIScrollListFilterTypeMapRewards(_type.getProcessedRewards(), _type.getTooltipAnchor());
            }
            else if (_type.isLotteryLoot())
            {
                return new UIScrollListFilterTypeLotteryLoot(_type.getTooltipAnchor());
            }
            else if (_type.isInstantLoot())
            {
                return new UIScrollListFilterTypeInstantLoot(_type.getTooltipAnchor());
            }
            else if (_type.isShop())
            {
                return new UIScrollListFilterTypeShop(_type.getShopTab());
            }
            else if (_type.isShopCurrencies())
            {
                return new UIScrollListFilterTypeShopCurrencies();
            }
            else if (_type.isAchievements())
            {
                // Achievements and missions share one list type, told apart by this bool.
                return new UIScrollListFilterTypeAchievementsMissions(false);
            }
            else if (_type.isMissions())
            {
                return new UIScrollListFilterTypeAchievementsMissions(true);
            }
            else if (_type.isDetailedMissions())
            {
                // The detailed missions list takes the sku stored by idMissions.
                return new UIScrollListFilterTypeMissions(_type.getString());
            }
            else if (_type.isInbox())
            {
                // getTray returns the inbox category stored by idInbox.
                return new UIScrollListFilterTypeInbox(_type.getTray());
            }
            else if (_type.isMapEnemies() && _type.getDifficultyLevel() != null)
            {
                // A plain idMapEnemies filter with a non-null level stops here. The
                // special-dungeon form leaves this field unset and moves on to the later check.
                return new UIScrollListFilterTypeMapEnemies(_type.isInverse(), _type.getDifficultyLevel(), _type.getCreatureStatsMode());
            }
            else if (_type.isMapLoot() && _type.getDifficultyLevel() != null)
            {
                // The plain loot list also receives the normal and instant flags from idMapLoot.
                return new UIScrollListFilterTypeMapLoot(_type.isInverse(), _type.getDifficultyLevel(), _type.getNormal(), _type.getInstant(), _type.getTooltipAnchor());
            }
            else if (_type.isMapEnemies() && _type.getSDDifficultyLevel() != null)
            {
                return new UIScrollListFilterTypeMapEnemies(_type.isInverse(), _type.getSDDifficultyLevel(), _type.getCreatureStatsMode());
            }
            else if (_type.isMapLoot() && _type.getSDDifficultyLevel() != null)
            {
                // The special-dungeon loot list takes no normal or instant flags.
                return new UIScrollListFilterTypeMapLoot(_type.isInverse(), _type.getSDDifficultyLevel(), _type.getTooltipAnchor());
            }
            else if (_type.isObtainedCreature() || _type.isCreature())
            {
                // Each creature factory sets at most one of these sub-kind bits, so the order of
                // the four tests below does not change the result. A code with bit 24 or 30 and
                // none of them falls through to null.
                if (_type.isElement())
                {
                    // The owned or all distinction is passed on as isObtainedCreature(). The
                    // element index is turned back into a name here.
                    return new UIScrollListFilterTypeCreatureElement(
                    CreatureData.getElementNameFromInt(_type.getElement()),
                     _type.isBlockingOnMission()
                    , _type.isInverse()
                    , _type.isObtainedCreature()
                    , _type.getCreatureStatsMode(), _type.getBlockDefenders(),
                            _type.getBlockFavourites(), _type.getShowSocial(), _type.getShowLocked(), _type.getExcludedSkus(), _type.getOnlyBasic());
                }
                else if (_type.isClass())
                {
                    // Classes reuse the element list filter, given the class name in place of an
                    // element name.
                    return new UIScrollListFilterTypeCreatureElement(
                    CreatureData.getClassNameFromInt(_type.getClass()),
                    _type.isBlockingOnMission(),
                     _type.isInverse(),
                    _type.isObtainedCreature(),
                    _type.getCreatureStatsMode(), _type.getBlockDefenders(),
                            _type.getBlockFavourites(), _type.getShowSocial(), _type.getShowLocked(), _type.getExcludedSkus(), _type.getOnlyBasic());
                }
                else if (_type.isMagicHouse())
                {
                    // Magic house lists take no defender, favourite, social, locked or sku
                    // options.
                    return new UIScrollListFilterTypeCreatureMagicHouse(
                        _type.getMagicHouse(),
                        _type.isBlockingOnMission(),
                        _type.isInverse(),
                        _type.isObtainedCreature(),
                        _type.getCreatureStatsMode());
                }
                else if (_type.isRank())
                {
                    // Example: idObtainedCreatureRank(3, true, ...) gives 17041409. It skips every
                    // earlier test, fails the element, class and magic house bits, and matches bit
                    // 18 here, and getRank decodes 3.
                    return new UIScrollListFilterTypeCreatureRank(_type.getRank(),
                        _type.isBlockingOnMission(),
                        _type.isInverse(),
                        _type.isObtainedCreature(),
                        _type.getCreatureStatsMode(),
                        _type.getBlockDefenders(),
                        _type.getBlockFavourites(),
                        _type.getShowSocial(),
                        _type.getShowLocked(),
                        _type.getExcludedSkus());
                }
            }
        }

        // Reached for a null filter, for a code that no test matches, or for a map enemy or loot
        // filter whose two difficulty fields are both null.
        return null;
    }
    //------------------------------------------------------------------------//
}
