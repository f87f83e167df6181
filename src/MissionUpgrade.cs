/*
 * Defines missions to upgrade runes or spells a number of times. An abstract base holds which kind
 * of item is upgraded, and each concrete class fixes that kind in its constructor. checkGranted
 * converts the kind into the sub-key under "upgrade" in the progress node, and compares the amount
 * read there with mTotal, the number of upgrades required.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Re-declares the IMission members as abstract, so each subclass must supply its own Type, Text
/// and checkGranted.
/// </summary>
public abstract class MissionUpgrade : IMission
{
    /// <summary>
    /// Set by each concrete constructor rather than by the caller. It selects the progress sub-key
    /// in checkGranted.
    /// </summary>
    protected IMission.eUpgradeType mItem;

    // Interface IMission
    public abstract override IMission.eType Type { get; }
    public abstract override string Text { get; }
    public abstract override void checkGranted(JSONNode _progress, bool _track);
} //MissionUpgrade

public class MissionUpgrade_Rune : MissionUpgrade
{
    // Constructors
    private MissionUpgrade_Rune()
    {
    }

    public MissionUpgrade_Rune(bool _isTutorial, IMission.eShortcut _shortcut, IMission.eMissionType _missionType,
                               string _sku, string _group, int _order, int _amount, string _rewards)
    {
        mTotal = _amount;
        // Fixes this mission to rune upgrades; _amount is the number of upgrades to perform.
        mItem = IMission.eUpgradeType.E_RUNE;
        mRewards = _rewards;
        mSku = _sku;
        mGroup = _group;
        mOrder = _order;
        mMissionType = _missionType;
        mShortcut = _shortcut;
        mIsTutorial = _isTutorial;
    } //MissionUpgrade_Rune()

    // Interface IMission
    public override IMission.eType Type
    {
        get
        {
            return IMission.eType.E_MISSION_UPGRADE_RUNE;
        }
    } //Type
    public override string Text
    {
        get
        {
            // mTotal 1 picks the singular key. For example, mTotal 4 uses the plural key with "4".
            return TranslationsManager.Instance.get((mTotal == 1)
                                                        ? "TID_MISSION_UPGRADE_A_RUNE_X_TIME"
                                                        : "TID_MISSION_UPGRADE_A_RUNE_X_TIMES",
                                                    mTotal.ToString(), string.Empty, string.Empty);
        } //get
    } //Text
    public override void checkGranted(JSONNode _progress, bool _track)
    {
        // The amount under the rune sub-key of "upgrade" replaces mCurrent on every call. For
        // example, a stored 4 with mTotal 4 makes the mission grantable.
        mCurrent = MissionsManager.getAmount(_progress, "upgrade", IMission.CategoryUpgradeEnumToStr(mItem));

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
} //MissionUpgrade_Rune

public class MissionUpgrade_Spell : MissionUpgrade
{
    // Constructors
    private MissionUpgrade_Spell()
    {
    }

    public MissionUpgrade_Spell(bool _isTutorial, IMission.eShortcut _shortcut, IMission.eMissionType _missionType,
                                string _sku, string _group, int _order, int _amount, string _rewards)
    {
        mTotal = _amount;
        // Fixes this mission to spell upgrades, counted separately from rune upgrades.
        mItem = IMission.eUpgradeType.E_SPELL;
        mRewards = _rewards;
        mSku = _sku;
        mGroup = _group;
        mOrder = _order;
        mMissionType = _missionType;
        mShortcut = _shortcut;
        mIsTutorial = _isTutorial;
    } //MissionUpgrade_Spell()

    // Interface IMission
    public override IMission.eType Type
    {
        get
        {
            return IMission.eType.E_MISSION_UPGRADE_SPELL;
        }
    } //Type
    public override string Text
    {
        get
        {
            // Singular key for mTotal 1 and plural otherwise; the count is the only argument.
            return TranslationsManager.Instance.get((mTotal == 1)
                                                        ? "TID_MISSION_UPGRADE_AN_SPELL_X_TIME"
                                                        : "TID_MISSION_UPGRADE_AN_SPELL_X_TIMES",
                                                    mTotal.ToString(), string.Empty, string.Empty);
        } //get
    } //Text
    public override void checkGranted(JSONNode _progress, bool _track)
    {
        // Same threshold rule as the rune mission, but read from the spell sub-key.
        mCurrent = MissionsManager.getAmount(_progress, "upgrade", IMission.CategoryUpgradeEnumToStr(mItem));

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
} //MissionUpgrade_Spell
