/*
 * Builds the detail map for one special-dungeon region. setUp looks the region up by sku and
 * collects its level skus in order. It then scans this object's active child transforms for
 * anchors named "ButtonLevel_" plus a four-digit index, and instantiates a level button under each
 * anchor that matches a level. Clicking a button passes its level sku to the info callback and
 * makes that button the highlighted one. The button for the region's last unlocked level is opened
 * and handed to the centering callback during setup. The reward properties parse each level's
 * difficulty reward strings to list the creature and rune skus the region can grant.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IScreenMapSDDetailMap : MonoBehaviour
{
    public enum eMapType
    {
        E_DESERT = 0
        , E_FOREST
        , E_PVP
        , E_COUNT
    }

    /// <summary>
    /// Resolved level skus of mRegion in region order; index i is paired with the child named
    /// "ButtonLevel_" plus the four-digit form of i. Created in setUp.
    /// </summary>
    private List<string> mLevels;
    /// <summary>
    /// Every button instantiated by __configureButton; __disableAllButtons walks this list to reset
    /// their states.
    /// </summary>
    private List<GameObject> mGOButtons;

    private SpecialDungeonManager.TRegion mRegion;

    private Action<string> mCallbackWhenInfo;
    private Action<GameObject> mCallbackWhenCenter;

    /// <summary>
    /// Button most recently opened through __openInfo; __disableAllButtons re-applies E_ACTIVE to
    /// it after resetting the others.
    /// </summary>
    private GameObject mGOActiveButton;

    /// <summary>
    /// Sku exactly as passed to setUp, kept even when the region lookup fails; the reward
    /// properties look the region up again from this value.
    /// </summary>
    private string mRegionSku;

    public string TranslatedName
    {
        get
        {
            return (mRegion != null ? TranslationsManager.Instance.get(mRegion.Name) : string.Empty);
        }
    }
    public string Name
    {
        get
        {
            return (mRegion != null ? mRegion.Name : string.Empty);
        }
    }
    public string RegionSku
    {
        get
        {
            return mRegionSku;
        }
    }
    /// <summary>
    /// Position of mRegion among the manager's regions, matched by sku. It returns 0 both when no
    /// region is set or matched and when the region really is first, so the two cases look the
    /// same.
    /// </summary>
    public int CurrentSelected
    {
        get
        {
            if (mRegion != null)
            {
                int nRegions = SpecialDungeonManager.Instance.CountRegions;
                for (int iRegion = 0; iRegion < nRegions; iRegion++)
                {
                    SpecialDungeonManager.TRegion wRegion = SpecialDungeonManager.Instance.getRegionAt(iRegion);
                    if (wRegion != null && wRegion.Sku == mRegion.Sku)
                    {
                        return iRegion;
                    }
                }
            }
            return 0;
        }
    } 

    public SpecialDungeonManager.TRegion Region
    {
        get
        {
            return mRegion;
        }
    }

    /// <summary>
    /// Builds a new list on every read by walking each level of the region and passing that level's
    /// Level value, a difficulty-level sku, to the reward parser. Skus are collected in first-seen
    /// order without duplicates.
    /// </summary>
    public List<string> PossibleCreaturesSkus
    {
        get
        {
            List<string> wCreatures = new List<string>();
            SpecialDungeonManager.TRegion wRegion = SpecialDungeonManager.Instance.getRegion(mRegionSku);
            if (wRegion != null)
            {
                int wNLvls = wRegion.CountLevels;
                for (int i = 0; i < wNLvls; i++)
                {
                    SpecialDungeonManager.TLevel wLvl = SpecialDungeonManager.Instance.getLevel(wRegion.getLevelSkuAt(i));
                    if (wLvl != null)
                    {
                        __addCreatureRewards(ref wCreatures, wLvl.Level);
                    }
                }
            }
            return wCreatures;
        }
    }
    public List<string> PossibleRunesSkus
    {
        get
        {
            List<string> wRunes = new List<string>();
            SpecialDungeonManager.TRegion wRegion = SpecialDungeonManager.Instance.getRegion(mRegionSku);
            if (wRegion != null)
            {
                int wNLvls = wRegion.CountLevels;
                for (int i = 0; i < wNLvls; i++)
                {
                    SpecialDungeonManager.TLevel wLvl = SpecialDungeonManager.Instance.getLevel(wRegion.getLevelSkuAt(i));
                    if (wLvl != null)
                    {
                        __addRuneRewards(ref wRunes, wLvl.Level);
                    }
                }
            }
            return wRunes;
        }
    }

    /// <summary>
    /// Parses a reward string of ';'-separated entries, each "type:data", where data must split
    /// into exactly two ','-parts. For example, "newCreature:abc,1;newRune:xyz,2" adds only "abc".
    /// Entries with an extra ':' or ',' fail the length checks and are dropped. Only the first data
    /// part is read.
    /// </summary>
    private void __addCreatureRewards(ref List<string> _skus, string _difficultyLevelSku)
    {
        if (_difficultyLevelSku != string.Empty)
        {
            SpecialDungeonManager.TDifficultyLevel wDifficultyLevel = SpecialDungeonManager.Instance.getDifficultyLevel(_difficultyLevelSku);
            if (wDifficultyLevel != null)
            {
                string wRewards = wDifficultyLevel.Rewards;
                if (wRewards != null && wRewards != string.Empty)
                {
                    string[] wAllRewards = wRewards.Split(';');
                    foreach (string wReward in wAllRewards)
                    {
                        if (wReward != null && wReward != string.Empty)
                        {
                            string[] wRewardData = wReward.Split(':');
                            if (wRewardData.Length == 2 && wRewardData[0] == "newCreature")
                            {
                                string[] wCreature = wRewardData[1].Split(',');
                                if (wCreature.Length == 2 && wCreature[0] != string.Empty)
                                {
                                    // The Contains check keeps a creature that several levels
                                    // grant from being listed twice.
                                    if (!_skus.Contains(wCreature[0]))
                                    {
                                        _skus.Add(wCreature[0]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same parsing as __addCreatureRewards, but it keeps only entries whose type is "newRune".
    /// </summary>
    private void __addRuneRewards(ref List<string> _skus, string _difficultyLevelSku)
    {
        if (_difficultyLevelSku != string.Empty)
        {
            SpecialDungeonManager.TDifficultyLevel wDifficultyLevel = SpecialDungeonManager.Instance.getDifficultyLevel(_difficultyLevelSku);
            if (wDifficultyLevel != null)
            {
                string wRewards = wDifficultyLevel.Rewards;
                if (wRewards != null && wRewards != string.Empty)
                {
                    string[] wAllRewards = wRewards.Split(';');
                    foreach (string wReward in wAllRewards)
                    {
                        if (wReward != null && wReward != string.Empty)
                        {
                            string[] wRewardData = wReward.Split(':');
                            if (wRewardData.Length == 2 && wRewardData[0] == "newRune")
                            {
                                string[] wCreature = wRewardData[1].Split(',');
                                if (wCreature.Length == 2 && wCreature[0] != string.Empty)
                                {
                                    if (!_skus.Contains(wCreature[0]))
                                    {
                                        _skus.Add(wCreature[0]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Appends without clearing, so it relies on setUp creating a fresh mLevels. Level skus that
    /// don't resolve are skipped, which moves later levels down one index and so onto
    /// lower-numbered anchors.
    /// </summary>
    private void __generateLevels()
    {
        if (mRegion != null)
        {
            int nLevels = mRegion.CountLevels;
            for (int iLevel = 0; iLevel < nLevels; iLevel++)
            {
                SpecialDungeonManager.TLevel wLevel = SpecialDungeonManager.Instance.getLevel(mRegion.getLevelSkuAt(iLevel));
                if (wLevel != null)
                {
                    mLevels.Add(wLevel.Sku);
                }
            }
        }
    }

    /// <summary>
    /// Returns false for an empty sku or a null list, otherwise whether the list contains the sku.
    /// </summary>
    private bool __existsSku(List<string> _skus, string _sku)
    {
        if (_sku == string.Empty)
        {
            return false;
        }
        if (_skus != null && _skus.Contains(_sku))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Left-pads with zeros to four digits to match the anchor names: 7 gives "0007", 42 gives
    /// "0042" and 123 gives "0123". Values of 1000 or more are returned unpadded.
    /// </summary>
    private string __getFullNumber(int _idx)
    {
        if (_idx < 10)
        {
            return "000" + _idx.ToString();
        }
        else if (_idx < 100)
        {
            return "00" + _idx.ToString();
        }
        else if (_idx < 1000)
        {
            return "0" + _idx.ToString();
        }
        return _idx.ToString();
    }

    /// <summary>
    /// Resets every tracked button first and then re-marks the active one. Doing it the other way
    /// round would wipe the highlight that was just set.
    /// </summary>
    private void __disableAllButtons()
    {
        if (mGOButtons != null)
        {
            foreach (GameObject wButton in mGOButtons)
            {
                if (wButton != null && wButton.GetComponent<ScreenMapDetailButton>() != null)
                {
                    wButton.GetComponent<ScreenMapDetailButton>().ResetState();
                }
            }
        }
        if (mGOActiveButton != null)
        {
            mGOActiveButton.GetComponent<ScreenMapDetailButton>().SetState(ScreenMapDetailButton.EButtonState.E_ACTIVE);
        }
    }

    /// <summary>
    /// Runs the info callback first, then records the button as active and refreshes the highlight.
    /// </summary>
    private void __openInfo(GameObject _button, string _levelSku)
    {
        if (mCallbackWhenInfo != null)
        {
            mCallbackWhenInfo(_levelSku);
        }
        mGOActiveButton = _button;
        __disableAllButtons();
    }

    private void __centerButton(GameObject _button)
    {
        if (mCallbackWhenCenter != null)
        {
            mCallbackWhenCenter(_button);
        }
    }

    private void playDone()
    {
    }

    /// <summary>
    /// Instantiates the hard-level button prefab under the anchor and zeroes its local transform so
    /// it sits exactly on the anchor. A level is locked only when its PrevLevel resolves to a level
    /// whose difficultyPlayed() is false. A level with no PrevLevel, or one whose PrevLevel fails
    /// to resolve, stays interactable.
    /// </summary>
    private void __configureButton(GameObject _parent, string _levelSku, bool _isFirst, int _levelNumber)
    {
        if (_parent != null && _levelSku != string.Empty)
        {
            SpecialDungeonManager.TLevel wLevel = SpecialDungeonManager.Instance.getLevel(_levelSku);
            SpecialDungeonManager.TRegion wRegion = SpecialDungeonManager.Instance.getRegionWithLevel(_levelSku);
            if (wLevel != null && wRegion != null)
            {
                string wPrevLevelSku = wLevel.PrevLevel;
                bool wInterractable = true;
                if (wPrevLevelSku != string.Empty)
                {
                    SpecialDungeonManager.TLevel wPrevLevel = SpecialDungeonManager.Instance.getLevel(wPrevLevelSku);
                    if (wPrevLevel != null)
                    {
                        wInterractable = wPrevLevel.difficultyPlayed();
                    }
                }

                GameObject wPrefab = Resources.Load<GameObject>("UI/Screens/ScreenMapDetail Items/MapDetailButtonHard");

                GameObject wButton = GameObject.Instantiate(wPrefab);
                // Adding the instance ID keeps each button's name distinct.
                wButton.name = "MapDetailButton" + wButton.GetInstanceID();
                wButton.transform.SetParent(_parent.transform);
                wButton.transform.localPosition = Vector3.zero;
                wButton.transform.localScale = Vector3.one;
                wButton.transform.localRotation = Quaternion.identity;
                wButton.GetComponent<ScreenMapDetailButton>().setUp(_levelNumber, !wInterractable);
                // The lambda captures this call's button and sku, so each button reports its own
                // level.
                wButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
                {
                    __openInfo(wButton, _levelSku);
                });

                // The region's last unlocked value is compared with the level's Level value, not
                // with _levelSku.
                string wCurrLevelSku = wLevel.Level;
                if (wRegion.getLastUnlocked() == wCurrLevelSku)
                {
                    // This runs before the button is added to mGOButtons, so the reset pass
                    // doesn't touch it, and it still ends up E_ACTIVE as mGOActiveButton.
                    // Centering follows the info callback.
                    __openInfo(wButton, _levelSku);
                    __centerButton(wButton);
                }

                wButton.GetComponent<UnityEngine.UI.Button>().interactable = wInterractable;

                mGOButtons.Add(wButton);
            }
        }
    }

    /// <summary>
    /// Replaces both lists and both callbacks on each call. If the sku resolves to no region, no
    /// buttons are made, and Name and TranslatedName read as empty.
    /// </summary>
    public void setUp(string _regionSku, Action<string> _callbackWhenInfo, Action<GameObject> _callbackWhenCenter)
    {
        mLevels = new List<string>();
        mGOButtons = new List<GameObject>();

        mCallbackWhenInfo = _callbackWhenInfo;
        mCallbackWhenCenter = _callbackWhenCenter;

        mRegionSku = _regionSku;
        mRegion = SpecialDungeonManager.Instance.getRegion(mRegionSku);
        bool wFirst = true;

        if (mRegion != null)
        {
            __generateLevels();

            // The array includes this object's own transform and leaves out inactive children. For
            // example, anchor "ButtonLevel_0002" gets mLevels[2] and level number 2. Anchors
            // numbered past the level count get no button.
            Transform[] wAllChildren = this.gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform wChild in wAllChildren)
            {
                if (wChild.name.StartsWith("ButtonLevel_"))
                {
                    for (int iLevel = 0; iLevel < mLevels.Count; iLevel++)
                    {
                        if (wChild.name == "ButtonLevel_" + __getFullNumber(iLevel))
                        {
                            __configureButton(wChild.gameObject, mLevels[iLevel], wFirst, iLevel);
                            wFirst = false;
                        }
                    }
                }
            }
        }
    }
}
