/*
 * Defines a mission to reach a given level of a normal or special dungeon region. The target is
 * fixed at one, so progress is either unset or 1. Text looks the region up in LevelManager or
 * SpecialDungeonManager, depending on mDungeonType, to get its display name. checkGranted treats
 * level mLevel as reached once the level before it has been played, and level 0 as reached as soon
 * as the region qualifies. Progress comes from the managers' level state, not from the JSON node
 * passed in.
 */
using SimpleJSON;
using UnityEngine;

public class MissionReachDungeon : IMission
{
    /// <summary>
    /// Selects which manager resolves mRegion in both Text and checkGranted. Values other than
    /// normal and special are not handled by either switch, so the text is empty and checkGranted
    /// does nothing.
    /// </summary>
    private IMission.eReachDungeonType mDungeonType;
    private string mRegion;
    /// <summary>
    /// Zero-based index of the level to reach. checkGranted acts only when it lies between 0 and
    /// the region's level count minus one.
    /// </summary>
    private int mLevel;

    // Constructors
    private MissionReachDungeon()
    {
    }

    public MissionReachDungeon(bool _isTutorial, IMission.eShortcut _shortcut, IMission.eMissionType _missionType,
                               string _sku, string _group, int _order, IMission.eReachDungeonType _dungeonType,
                               string _region, int _level, string _rewards)
    {
        mLevel = _level;
        mDungeonType = _dungeonType;
        mRegion = _region;
        mRewards = _rewards;
        mSku = _sku;
        mGroup = _group;
        mOrder = _order;
        // A reach mission is a single yes/no goal, so the target is 1 whatever the configuration
        // says, and mCurrent is set to 1 when the goal is met.
        mTotal = 1;
        mMissionType = _missionType;
        mShortcut = _shortcut;
        mIsTutorial = _isTutorial;
    } //MissionReachDungeon()

    // Interface IMission
    public override IMission.eType Type
    {
        get
        {
            return IMission.eType.E_MISSION_REACH_DUNGEON;
        }
    } //Type
    public override string Text
    {
        get
        {
            switch (mDungeonType)
            {
                case IMission.eReachDungeonType.E_NORMAL:

                    // A null region lookup breaks out of the switch to the empty string.
                    LevelManager.TRegion _l = LevelManager.Instance.getRegion(mRegion);

                    if (_l != null)
                    {
                        return TranslationsManager.Instance.get("TID_MISSION_REACH_DUNGEON_X",
                                                                TranslationsManager.Instance.
                                                                    get(_l.Name, string.Empty, string.Empty, string.Empty), string.Empty, string.Empty);
                    } //if
                    break;

                case IMission.eReachDungeonType.E_SPECIAL:

                    // The special dungeon lookup follows the same null rule as the normal one.
                    SpecialDungeonManager.TRegion _s = SpecialDungeonManager.Instance.getRegion(mRegion);

                    if (_s != null)
                    {
                        return TranslationsManager.Instance.get("TID_MISSION_REACH_SPECIAL_DUNGEON_X",
                                                                TranslationsManager.Instance.
                                                                    get(_s.Name, string.Empty, string.Empty, string.Empty), string.Empty, string.Empty);
                    } //if
                    break;
            } //switch
            return string.Empty;
        } //get
    } //Text
    public override void checkGranted(JSONNode _progress, bool _track)
    {
        switch (mDungeonType)
        {
            case IMission.eReachDungeonType.E_NORMAL:

                LevelManager.TRegion _l = LevelManager.Instance.getRegion(mRegion);

                // Normal regions must also be playable. An out-of-range mLevel, such as 10 in a
                // region of 10 levels, leaves mCurrent and the status unchanged.
                if ((_l != null) && (_l.CanBePlayed == true) && (mLevel >= 0) && (mLevel < _l.CountLevels))
                {
                    // Level 0 is the first level, so being in a qualifying region is enough.
                    if (mLevel == 0)
                    {
                        mCurrent = 1;
                        mCompleted = IMission.eStatus.E_CAN_BE_GRANTED;

                        if (_track == true)
                        {
                            MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
                            track();
                        } //if
                    } //if
                    else
                    {
                        // Level n counts as reached once level n-1 is played. For example, mLevel
                        // 3 checks the level at index 2.
                        LevelManager.TLevel _level = _l.getLevelAt(mLevel - 1);

                        if ((_level != null) && (_level.Played == true))
                        {
                            mCurrent = 1;
                            mCompleted = IMission.eStatus.E_CAN_BE_GRANTED;

                            if (_track == true)
                            {
                                MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
                                track();
                            } //if
                        } //if
                    } //else
                } //if
                break;

            case IMission.eReachDungeonType.E_SPECIAL:

                SpecialDungeonManager.TRegion _s = SpecialDungeonManager.Instance.getRegion(mRegion);

                // Special regions only need to exist and have mLevel in range; no CanBePlayed
                // check is made on this path.
                if ((_s != null) && (mLevel >= 0) && (mLevel < _s.CountLevels))
                {
                    if (mLevel == 0)
                    {
                        mCurrent = 1;
                        mCompleted = IMission.eStatus.E_CAN_BE_GRANTED;

                        if (_track == true)
                        {
                            MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
                            track();
                        } //if
                    } //if
                    else
                    {
                        // Same previous-level rule as normal regions.
                        SpecialDungeonManager.TLevel _level = _s.getLevelAt(mLevel - 1);

                        if ((_level != null) && (_level.Played == true))
                        {
                            mCurrent = 1;
                            mCompleted = IMission.eStatus.E_CAN_BE_GRANTED;

                            if (_track == true)
                            {
                                MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
                                track();
                            } //if
                        } //if
                    } //else
                } //if
                break;
        } //switch
    } //CheckGranted()
} //MissionReachDungeon
