/*
 * Defines missions to reach a level of the avatar or of a rune. An abstract base holds which item
 * is being levelled, and each concrete class fixes that item in its constructor. checkGranted
 * converts the item into the sub-key under "reachLevel" in the progress node, and compares the
 * amount read there with mTotal. Here mTotal is the level to reach, not a count.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Re-declares the IMission members as abstract, so each subclass must supply its own Type, Text
/// and checkGranted.
/// </summary>
public abstract class MissionReachLevel : IMission
{
    /// <summary>
    /// Set by each concrete constructor rather than taken from the caller. It is converted to the
    /// progress sub-key in checkGranted.
    /// </summary>
    protected IMission.eReachLevelOf mItem;

    // Interface IMission
    public abstract override IMission.eType Type { get; }
    public abstract override string Text { get; }
    public abstract override void checkGranted(JSONNode _progress, bool _track);
} //MissionReachLevel

public class MissionReachLevel_Avatar : MissionReachLevel
{
    // Constructors
    private MissionReachLevel_Avatar()
    {
    }

    public MissionReachLevel_Avatar(bool _isTutorial, IMission.eShortcut _shortcut, IMission.eMissionType _missionType,
                                    string _sku, string _group, int _order, int _amount, string _rewards)
    {
        // For this mission _amount is the avatar level to reach, and Text shows it directly.
        mTotal = _amount;
        mItem = IMission.eReachLevelOf.E_AVATAR;
        mRewards = _rewards;
        mSku = _sku;
        mGroup = _group;
        mOrder = _order;
        mMissionType = _missionType;
        mShortcut = _shortcut;
        mIsTutorial = _isTutorial;
    } //MissionReachLevel_Avatar()

    // Interface IMission
    public override IMission.eType Type
    {
        get
        {
            return IMission.eType.E_MISSION_REACH_LEVEL_AVATAR;
        }
    } //Type
    public override string Text
    {
        get
        {
            return TranslationsManager.Instance.get("TID_MISSION_REACH_AVATAR_LEVEL_X", mTotal.ToString(), string.Empty, string.Empty);
        } //get
    } //Text
    public override void checkGranted(JSONNode _progress, bool _track)
    {
        // The stored amount is read from "reachLevel" under the avatar's sub-key. For example, a
        // stored 7 with mTotal 5 makes the mission grantable.
        mCurrent = MissionsManager.getAmount(_progress, "reachLevel", IMission.CategoryLevelOfEnumToStr(mItem));

        if (mCurrent >= mTotal)
        {
            mCompleted = IMission.eStatus.E_CAN_BE_GRANTED;

            // The notification and track() run only for tracked checks.
            if (_track == true)
            {
                MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
                track();
            } //if
        } //if
    } //CheckGranted()
} //MissionReachLevel_Avatar

public class MissionReachLevel_Rune : MissionReachLevel
{
    // Constructors
    private MissionReachLevel_Rune()
    {
    }

    public MissionReachLevel_Rune(bool _isTutorial, IMission.eShortcut _shortcut, IMission.eMissionType _missionType,
                                  string _sku, string _group, int _order, int _amount, string _rewards)
    {
        // For this mission _amount is the rune level to reach.
        mTotal = _amount;
        mItem = IMission.eReachLevelOf.E_RUNE;
        mRewards = _rewards;
        mSku = _sku;
        mGroup = _group;
        mOrder = _order;
        mMissionType = _missionType;
        mShortcut = _shortcut;
        mIsTutorial = _isTutorial;
    } //MissionReachLevel_Rune()

    // Interface IMission
    public override IMission.eType Type
    {
        get
        {
            return IMission.eType.E_MISSION_REACH_LEVEL_RUNE;
        }
    } //Type
    public override string Text
    {
        get
        {
            return TranslationsManager.Instance.get("TID_MISSION_REACH_RUNE_LEVEL_X", mTotal.ToString(), string.Empty, string.Empty);
        } //get
    } //Text
    public override void checkGranted(JSONNode _progress, bool _track)
    {
        // Same rule as the avatar mission, but under the rune sub-key, so the two are tracked
        // independently.
        mCurrent = MissionsManager.getAmount(_progress, "reachLevel", IMission.CategoryLevelOfEnumToStr(mItem));

        if (mCurrent >= mTotal)
        {
            mCompleted = IMission.eStatus.E_CAN_BE_GRANTED;

            if (_track == true)
            {
                MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
                track();
            } //if
        } //if
    } //CheckGranted()
} //MissionReachLevel_Rune
