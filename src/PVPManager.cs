/*
 * Holds the player's PvP state: the defender creature IDs restored from persistence, the current
 * opponent built from a JSON node, and the victory and defeat reward strings read from the PvP
 * rewards definitions. A single instance is created lazily, registered with SingletonManager, and
 * loads its rewards in the constructor; reloadContent can run that load again later. setEnemyData
 * checks a node with TPVPEnemyInfo.isValidData before building a TPVPEnemyInfo. That constructor
 * loads the opponent's creatures, runes and avatar through the CreatureManager, RuneManager and
 * AvatarManager instances.
 */
using System.Collections.Generic;
using SimpleJSON;

public class PVPManager : IContentManager
{
    public static string DIFFICULTY_LEVEL_SKU = "difficulty_level_pvp";
    public static string LEVEL_SKU = "level_pvp";

    /// <summary>
    /// Holds two reward strings and the definition sku they came from, stored as given without
    /// parsing and never changed after construction.
    /// </summary>
    public class TPVPRewards
    {
        private string mVictoryRewards;
        private string mDefeatRewards;
        private string mRewardsSku;

        private TPVPRewards() { }
        public TPVPRewards(string _sku, string _victoryRewards, string _defeatRewards)
        {
            mRewardsSku = _sku;
            mVictoryRewards = _victoryRewards;
            mDefeatRewards = _defeatRewards;
        }

        public string VictoryRewards
        {
            get { return mVictoryRewards; }
        }

        public string DefeatRewards
        {
            get { return mDefeatRewards; }
        }

        public string RewardsSku
        {
            get { return mRewardsSku; }
        }
    }

    /// <summary>
    /// Snapshot of one opponent, built once from a JSON node; the constructor reads name, pvpData,
    /// profile, creatures, runes and avatar, which isValidData requires to be present.
    /// </summary>
    public class TPVPEnemyInfo
    {
        private Dictionary<string, CreatureData> mEnemyCreatures;
        private List<string> mEnemyDefenseCreatureIDs;
        private Dictionary<string, RuneManager.TRune> mEnemyRunes;

        private AvatarManager.TAvatarData mEnemyAvatar;

        private string mEnemyName;
        private TPVPEnemyInfo() { }
        public TPVPEnemyInfo(JSONNode _enemyData)
        {
            mEnemyCreatures = new Dictionary<string, CreatureData>();
            mEnemyRunes = new Dictionary<string, RuneManager.TRune>();
            mEnemyAvatar = new AvatarManager.TAvatarData();

            mEnemyName = _enemyData["name"];
            JSONNode _pvpData = _enemyData["pvpData"];
            if(_pvpData["defenders"] != null)
            {
                setDefenseData(_pvpData["defenders"]);
            }

            // Defaults used when the profile lacks xp or level: the avatar starts at 0 XP and
            // level 1.
            float _avatarXP = 0;
            int _avatarLevel = 1;

            JSONNode _profileData = _enemyData["profile"];
            if(_profileData != null)
            {
                if(_profileData["xp"] != null)
                {
                    _avatarXP = _profileData["xp"].AsFloat;
                }
                if(_profileData["level"] != null)
                {
                  _avatarLevel = _profileData["level"].AsInt;
                }
            }

            // Creatures are loaded before runes because the rune loader is handed the filled
            // creature dictionary.
            CreatureManager.Instance.addCreatureFromJSON(_enemyData["creatures"], ref mEnemyCreatures);
            RuneManager.Instance.addRunesFromJSON(_enemyData["runes"], ref mEnemyRunes, mEnemyCreatures);
            // Replaces the placeholder avatar created above with the one built from the avatar
            // node and the profile's level and XP.
            mEnemyAvatar = AvatarManager.Instance.loadAvatarData(_enemyData["avatar"], _avatarLevel, _avatarXP);
        }

        public Dictionary<string, CreatureData> Enemies {
            get{ return mEnemyCreatures; }
        }

        public AvatarManager.TAvatarData Avatar {
            get{ return mEnemyAvatar; }
        }

        public void setDefenseData(JSONNode _ids)
        {
            mEnemyDefenseCreatureIDs = new List<string>();
            JSONArray _array = _ids.AsArray;
            for (int i = 0; i < _array.Count; ++i)
            {
                // ToString renders a string node with its JSON quotes, and Replace strips them, so
                // an element printed as "a1" is stored as a1; any quote inside the value is
                // removed as well.
                mEnemyDefenseCreatureIDs.Add(_array[i].ToString().Replace("\"", string.Empty));
            }
        }

        public static bool isValidData(JSONNode _enemyData)
        {
            //Not the best way but yeah...
            if (_enemyData != null &&
                _enemyData["creatures"] != null &&
                _enemyData["runes"] != null &&
                _enemyData["avatar"] != null &&
                _enemyData["profile"] != null &&
                _enemyData["name"] != null &&
                _enemyData["pvpData"] != null)
            {
                return true;
            }

            return false;
        }
    }

    private List<string> mDefenseCreatureIDs;
    private TPVPEnemyInfo mEnemyInfo;
    private TPVPRewards mRewards;

    private PVPManager()
    {
        mDefenseCreatureIDs = new List<string>();

        reloadContent();
    }

    public List<string> DefenseCreatures {
        get { return mDefenseCreatureIDs; }
    }

    public TPVPRewards Rewards
    {
        get { return mRewards; }
    }

    public TPVPEnemyInfo EnemyInfo
    {
        get { return mEnemyInfo; }
    }

    public override void reloadContent()
    {
        Dictionary<string, DefinitionNode> mDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_PVP_REWARDS);
        // Takes the first definition, in enumeration order, that has both reward keys. If none has
        // them, mRewards keeps its previous value, which is null before the first match.
        foreach (KeyValuePair<string, DefinitionNode> _pair in mDefinitions) //we are not doing a proper mix of keys
        {
            if(_pair.Value.Has("rewardVictory") && _pair.Value.Has("rewardDefeat"))
            {
                mRewards = new TPVPRewards(_pair.Key, _pair.Value.Get("rewardVictory"), _pair.Value.Get("rewardDefeat"));
                break;
            }
        }
    }

    private static PVPManager sInstance;
    public static PVPManager Instance
    {
        get {
            // On first access the private constructor runs reloadContent, and then the instance is
            // registered with SingletonManager.
            if(sInstance == null)
            {
                sInstance = new PVPManager();
                SingletonManager.Instance.addSingleton(sInstance);
            }
            return sInstance;
        }
    }

    public void setDefenseData(JSONNode _ids)
    {
        // Each call replaces the whole list rather than appending, and quotes are stripped as in
        // TPVPEnemyInfo.setDefenseData.
        mDefenseCreatureIDs = new List<string>();
        JSONArray _array = _ids.AsArray;
        for (int i = 0; i < _array.Count; ++i)
        {
            mDefenseCreatureIDs.Add(_array[i].ToString().Replace("\"", string.Empty));
        }
    }

    public void setEnemyData(JSONNode _enemy)
    {
        // A node that fails validation is ignored, so EnemyInfo keeps the previous opponent, or
        // null if none was set.
        if(TPVPEnemyInfo.isValidData(_enemy))
        {
            mEnemyInfo = new TPVPEnemyInfo(_enemy);
        }
    }

    public void loadPersistence(JSONNode _data)
    {
        // Persisted PvP state keeps the player's defender ID list under the defenders key.
        setDefenseData(_data["defenders"]);
    }
}
