/*
 * Defines a mission to obtain a number of runes, filtered by a rune type string and a rarity
 * string where "*" means any. Text picks one of four translation key families depending on which
 * filter is a wildcard, and resolves a named type or rarity through RuneManager to get its display
 * name. checkGranted passes both filters unchanged to the "obtainRune" progress count and marks
 * the mission grantable once that count reaches mTotal.
 */
using SimpleJSON;
using UnityEngine;

public class MissionObtainRune : IMission
{
    /// <summary>
    /// Rune type id, or "*" for any. It is kept as a raw string because Text compares it with "*"
    /// and the progress count takes it as is.
    /// </summary>
    private string mType;
    /// <summary>
    /// Rarity id, or "*" for any, used the same way as mType.
    /// </summary>
    private string mRarity;

    // Constructors
    private MissionObtainRune()
    {
    }

    public MissionObtainRune(bool _isTutorial, IMission.eShortcut _shortcut, IMission.eMissionType _missionType,
                             string _sku, string _group, int _order, int _amount, string _rewards, string _type,
                             string _rarity)
    {
        mTotal = _amount;
        mRewards = _rewards;
        mSku = _sku;
        mGroup = _group;
        mOrder = _order;
        mType = _type;
        mRarity = _rarity;
        mMissionType = _missionType;
        mShortcut = _shortcut;
        mIsTutorial = _isTutorial;
    } //MissionObtainRune()

    // Interface IMission
    public override IMission.eType Type
    {
        get
        {
            return IMission.eType.E_MISSION_GET_RUNE;
        }
    } //Type
    public override string Text
    {
        get
        {
            // Both wildcards give a plain count sentence. mTotal 1 uses the 1_RUNE key with no
            // arguments, while mTotal 5 passes "5" as the first argument.
            if ((mType == "*") && (mRarity == "*"))
            {
                return (mTotal == 1)
                           ? TranslationsManager.Instance.get("TID_MISSION_GET_1_RUNE", string.Empty, string.Empty, string.Empty)
                           : TranslationsManager.Instance.get("TID_MISSION_GET_X_RUNE", mTotal.ToString(), string.Empty, string.Empty);
            } //if
            else if ((mType != "*") && (mRarity == "*"))
            {
                RuneManager.TRuneType _t = RuneManager.Instance.getType(mType);

                // If the type lookup yields null, no sentence is built and the getter falls
                // through to the empty string at the end. In the singular key the type name moves
                // into the first slot because there is no count.
                if (_t != null)
                {
                    return (mTotal == 1)
                               ? TranslationsManager.Instance.get("TID_MISSION_GET_1_RUNE_OF_TYPE_X",
                                                                  TranslationsManager.Instance.get(_t.Name, string.Empty, string.Empty, string.Empty), string.Empty, string.Empty)
                               : TranslationsManager.Instance.get("TID_MISSION_GET_X_RUNE_OF_TYPE_Y", mTotal.ToString(),
                                                                  TranslationsManager.Instance.get(_t.Name, string.Empty, string.Empty, string.Empty), string.Empty);
                } //if
            } //else
            else if ((mType == "*") && (mRarity != "*"))
            {
                RuneManager.TRuneRarity _r = RuneManager.Instance.getRarity(mRarity);

                // A null rarity lookup likewise leaves the description empty.
                if (_r != null)
                {
                    return (mTotal == 1)
                               ? TranslationsManager.Instance.get("TID_MISSION_GET_1_RUNE_OF_RARITY_X",
                                                                  TranslationsManager.Instance.get(_r.Name, string.Empty, string.Empty, string.Empty), string.Empty, string.Empty)
                               : TranslationsManager.Instance.get("TID_MISSION_GET_X_RUNE_OF_RARITY_Y", mTotal.ToString(),
                                                                  TranslationsManager.Instance.get(_r.Name, string.Empty, string.Empty, string.Empty), string.Empty);
                } //if
            } //else
            else
            {
                RuneManager.TRuneType _t = RuneManager.Instance.getType(mType);
                RuneManager.TRuneRarity _r = RuneManager.Instance.getRarity(mRarity);

                // Both lookups must succeed; if either is null the description is empty. The
                // plural key takes the count, type name and rarity name in that order.
                if ((_t != null) && (_r != null))
                {
                    return (mTotal == 1)
                               ? TranslationsManager.Instance.get("TID_MISSION_GET_1_RUNE_OF_TYPE_X_AND_RARITY_Y",
                                                                  TranslationsManager.Instance.get(_t.Name, string.Empty, string.Empty, string.Empty),
                                                                  TranslationsManager.Instance.get(_r.Name, string.Empty, string.Empty, string.Empty), string.Empty)
                               : TranslationsManager.Instance.get("TID_MISSION_GET_X_RUNE_OF_TYPE_Y_AND_RARITY_Z",
                                                                  mTotal.ToString(), TranslationsManager.Instance.get(_t.Name, string.Empty, string.Empty, string.Empty),
                                                                  TranslationsManager.Instance.get(_r.Name, string.Empty, string.Empty, string.Empty));
                } //if
            } //else
            return string.Empty;
        } //get
    } //Text
    public override void checkGranted(JSONNode _progress, bool _track)
    {
        // The count is recomputed on every call and overwrites mCurrent. The wildcards are passed
        // through, so the counting side decides how "*" matches.
        mCurrent = MissionsManager.countTypeRarityNode(_progress, "obtainRune", mType, mRarity);

        // Grantable once the count reaches mTotal; below that the status is left untouched.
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
} //MissionObtainRune
