/*
 * Defines a mission to rank up mTotal creatures of any element to rank mRank, with singular or
 * plural wording and progress counted from the "rankUpCreature" node of the progress data.
 */
using SimpleJSON;
using UnityEngine;

public class MissionRankUpCreature : IMission
{
    /// <summary>
    /// Target rank. It is both the second argument of the text and the rank filter of the progress
    /// count.
    /// </summary>
    private int mRank;

    // Constructors
    private MissionRankUpCreature()
    {
    }

    public MissionRankUpCreature(bool _isTutorial, IMission.eShortcut _shortcut, IMission.eMissionType _missionType,
                                 string _sku, string _group, int _order, int _amount, int _rank,
                                 string _rewards)
    {
        mTotal = _amount;
        mRank = _rank;
        mRewards = _rewards;
        mSku = _sku;
        mGroup = _group;
        mOrder = _order;
        mMissionType = _missionType;
        mShortcut = _shortcut;
        mIsTutorial = _isTutorial;
    } //MissionRankUpCreature()

    // Interface IMission
    public override IMission.eType Type
    {
        get
        {
            return IMission.eType.E_MISSION_RANK_UP_CREATURE;
        }
    } //Type
    public override string Text
    {
        get
        {
            // mTotal 1 picks the singular key. For example, mTotal 2 and mRank 4 use the plural
            // key with "2" and "4".
            return TranslationsManager.Instance.get((mTotal == 1)
                                                        ? "TID_MISSION_RANK_UP_X_CREATURE_TO_RANK_Y"
                                                        : "TID_MISSION_RANK_UP_X_CREATURES_TO_RANK_Y",
                                                    mTotal.ToString(), mRank.ToString(), string.Empty);
        } //get
    } //Text
    public override void checkGranted(JSONNode _progress, bool _track)
    {
        // Element is fixed to E_ANY, so creatures of every element count toward the rank. mCurrent
        // is replaced on each call.
        mCurrent = MissionsManager.countRankElementNode(_progress, "rankUpCreature", mRank, IMission.eElement.E_ANY);

        // Grantable once enough creatures reached the rank; otherwise the status is left as it
        // was.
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
} //MissionRankUpCreature
