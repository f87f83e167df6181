/*
 * Defines a mission that needs mTotal creatures ranked up to mRank in each of the four elements:
 * fire, water, earth and air. It reports the same eType as the plain rank-up mission, so code that
 * switches on Type treats both alike. checkGranted counts each element separately and uses the
 * weakest element as the progress value.
 */
using SimpleJSON;
using UnityEngine;

public class MissionRankUpCreatureDistinctElement : IMission
{
    /// <summary>
    /// Target rank, shared by all four per-element counts.
    /// </summary>
    private int mRank;

    // Constructors
    private MissionRankUpCreatureDistinctElement()
    {
    }

    public MissionRankUpCreatureDistinctElement(bool _isTutorial, IMission.eShortcut _shortcut, IMission.eMissionType _missionType,
                                                string _sku, string _group, int _order, int _amount,
                                                int _rank, string _rewards)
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
    } //MissionRankUpCreatureDistinctElement()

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
            return TranslationsManager.Instance.get((mTotal == 1)
                                                        ? "TID_MISSION_RANK_UP_X_CREATURE_OF_ALL_ELEMENTS_TO_RANK_Y"
                                                        : "TID_MISSION_RANK_UP_X_CREATURES_OF_ALL_ELEMENTS_TO_RANK_Y",
                                                    mTotal.ToString(), mRank.ToString(), string.Empty);
        } //get
    } //Text
    public override void checkGranted(JSONNode _progress, bool _track)
    {
        // One count per element, all from the same "rankUpCreature" node; an E_ANY total is not
        // used here.
        int _fire = MissionsManager.countRankElementNode(_progress, "rankUpCreature", mRank, IMission.eElement.E_FIRE);
        int _water = MissionsManager.countRankElementNode(_progress, "rankUpCreature", mRank, IMission.eElement.E_WATER);
        int _earth = MissionsManager.countRankElementNode(_progress, "rankUpCreature", mRank, IMission.eElement.E_EARTH);
        int _air = MissionsManager.countRankElementNode(_progress, "rankUpCreature", mRank, IMission.eElement.E_AIR);

        // Progress is the smallest of the four counts. For example, fire 3, water 1, earth 2 and
        // air 4 give mCurrent 1.
        mCurrent = Mathf.Min(_fire, Mathf.Min(_water, Mathf.Min(_earth, _air)));

        // Every element must reach mTotal, which is equivalent to mCurrent >= mTotal. With the
        // numbers above and mTotal 2, the mission is not yet grantable because water has only 1.
        if ((_fire >= mTotal) && (_water >= mTotal) && (_earth >= mTotal) && (_air >= mTotal))
        {
            mCompleted = IMission.eStatus.E_CAN_BE_GRANTED;

            if (_track == true)
            {
                MissionsManager.Instance.showInGameNotificationWhenCompleted(this);
                track();
            } //if
        } //if
    } //CheckGranted()
} //MissionRankUpCreatureDistinctElement
