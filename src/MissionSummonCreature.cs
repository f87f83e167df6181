/*
 * Defines a mission that asks the player to summon a number of creatures, either of any element or
 * of one element. The constructor stores the configuration in the inherited IMission fields and
 * parses the element string. Text chooses the singular or plural summon wording and inserts the
 * translated element name. checkGranted recounts progress from the "summonCreature" node of the
 * progress data and raises the status to E_CAN_BE_GRANTED once the target is met. Notification and
 * track() run only when _track is true.
 */
using SimpleJSON;
using UnityEngine;

public class MissionSummonCreature : IMission
{
    /// <summary>
    /// Parsed element filter. It selects the wording in Text and the element handed to the progress
    /// count, and E_ANY lets every element count.
    /// </summary>
    private IMission.eElement mElement;

    // Constructors
    private MissionSummonCreature()
    {
    }

    /// <summary>
    /// The public way to build this mission. _amount becomes mTotal, the number of summons
    /// required.
    /// </summary>
    public MissionSummonCreature(bool _isTutorial, IMission.eShortcut _shortcut, IMission.eMissionType _missionType,
                                 string _sku, string _group, int _order, int _amount, string _rewards,
                                 string _element)
    {
        mTotal = _amount;
        mRewards = _rewards;
        mSku = _sku;
        mGroup = _group;
        mOrder = _order;
        // Only the parsed enum is kept. An element outside the five cases in Text makes the
        // description an empty string.
        mElement = IMission.CategoryElementStrToEnum(_element);
        mMissionType = _missionType;
        mShortcut = _shortcut;
        mIsTutorial = _isTutorial;
    } //MissionSummonCreature()

    // Interface IMission
    public override IMission.eType Type
    {
        get
        {
            return IMission.eType.E_MISSION_SUMMON_CREATURE;
        }
    } //Type
    public override string Text
    {
        get
        {
            // mTotal exactly 1 picks the singular key and anything else the plural one. For
            // example, mTotal 2 with E_WATER uses the plural TYPE_Y key with "2" and the
            // translated water name.
            switch (mElement)
            {
                // No element name is needed for any element, so only the count slot is filled.
                case IMission.eElement.E_ANY:
                    return TranslationsManager.Instance.get(
                                                            (mTotal == 1)
                                                                ? "TID_MISSION_SUMMON_X_CREATURE_OF_ANY_TYPE"
                                                                : "TID_MISSION_SUMMON_X_CREATURES_OF_ANY_TYPE",
                                                            mTotal.ToString(), string.Empty, string.Empty);

                case IMission.eElement.E_AIR:
                    // CreatureData turns the element string into a text id, and that id is
                    // translated before it is inserted as the second argument.
                    return TranslationsManager.Instance.get(
                                                            (mTotal == 1)
                                                                ? "TID_MISSION_SUMMON_X_CREATURE_OF_TYPE_Y"
                                                                : "TID_MISSION_SUMMON_X_CREATURES_OF_TYPE_Y",
                                                            mTotal.ToString(),
                                                            TranslationsManager.Instance.get(
                                                                                             CreatureData.
                                                                                                 getTIDElementName("air"), string.Empty, string.Empty, string.Empty),
                                                            string.Empty);

                case IMission.eElement.E_EARTH:
                    return TranslationsManager.Instance.get(
                                                            (mTotal == 1)
                                                                ? "TID_MISSION_SUMMON_X_CREATURE_OF_TYPE_Y"
                                                                : "TID_MISSION_SUMMON_X_CREATURES_OF_TYPE_Y",
                                                            mTotal.ToString(),
                                                            TranslationsManager.Instance.get(
                                                                                             CreatureData.
                                                                                                 getTIDElementName("earth"), string.Empty, string.Empty, string.Empty),
                                                            string.Empty);

                case IMission.eElement.E_FIRE:
                    return TranslationsManager.Instance.get(
                                                            (mTotal == 1)
                                                                ? "TID_MISSION_SUMMON_X_CREATURE_OF_TYPE_Y"
                                                                : "TID_MISSION_SUMMON_X_CREATURES_OF_TYPE_Y",
                                                            mTotal.ToString(),
                                                            TranslationsManager.Instance.get(
                                                                                             CreatureData.
                                                                                                 getTIDElementName("fire"), string.Empty, string.Empty, string.Empty),
                                                            string.Empty);

                case IMission.eElement.E_WATER:
                    return TranslationsManager.Instance.get(
                                                            (mTotal == 1)
                                                                ? "TID_MISSION_SUMMON_X_CREATURE_OF_TYPE_Y"
                                                                : "TID_MISSION_SUMMON_X_CREATURES_OF_TYPE_Y",
                                                            mTotal.ToString(),
                                                            TranslationsManager.Instance.get(
                                                                                             CreatureData.
                                                                                                 getTIDElementName("water"), string.Empty, string.Empty, string.Empty),
                                                            string.Empty);
            } //switch
            // Reached only when mElement matches none of the cases; callers get an empty string.
            return string.Empty;
        } //get
    } //Text
    public override void checkGranted(JSONNode _progress, bool _track)
    {
        // The count is recomputed on every call and overwrites mCurrent. The class filter is fixed
        // to E_ANY, so only the element narrows what is counted.
        mCurrent = MissionsManager.countElementClassNode(_progress, "summonCreature", mElement, IMission.eClass.E_ANY);

        // Reaching the target makes the mission grantable. Below it the status set by an earlier
        // call is left as it was.
        if (mCurrent >= mTotal)
        {
            mCompleted = IMission.eStatus.E_CAN_BE_GRANTED;

            // Each tracked call that finds the target met calls the notification and track()
            // again; untracked calls only update the status.
            if (_track == true)
            {
                MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
                track();
            } //if
        } //if
    } //CheckGranted()
} //MissionSummonCreature
