/*
 * Shows the loot screen after a lost PVP battle. configure builds the defeat rewards from
 * PVPManager, registers the battle-end action with ManagerGameFlow and waits; the XP widgets and
 * loot are built only in __serverDone, which that action calls back. update keeps the energy count
 * current and hides the Take button while any XP widget is still animating or an avatar level-up
 * is pending. The popup leaves either through __next to the failure-continue state or, after a
 * level-up, through __nextReward to the arena state. Each path closes the popup only once its
 * state change reports done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupDefeatLootPVP : IPopup
{
    /// <summary>
    /// One instantiated creature XP widget per matched CreatureXP0N slot; it stays null until
    /// __serverDone runs, which is why update and translate check it.
    /// </summary>
    private List<GameObject> mGOCreatureXPs;
    private GameObject mGOAvatarXP;
    private GameObject mGOEnergy;
    private GameObject mGOButtonTake;
    private GameObject mGOMapTitle;
    private GameObject mGOLoot;
    private GameObject mGOTooltipAnchor;

    private List<IProcessedReward> mRewards;
    /// <summary>
    /// Index i of this array fills the slot named CreatureXP0(i+1), so the order of the configure
    /// parameter decides which widget shows which creature.
    /// </summary>
    private string[] mCreatureSkus;
    private string mMapTitle;
    /// <summary>
    /// Set by the avatar XP widget's level-up callback; while true it hides the Take button and,
    /// once this popup is on top, sends update into __nextReward.
    /// </summary>
    private bool mAvatarLevelUp;



    public override string NavBar
    {
        get
        {
            return string.Empty;
        }
    }

    public override INavBar.eItem[] NavBarComponents
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Back behaves exactly like pressing Take.
    /// </summary>
    public override Action BackCallback
    {
        get
        {
            return __next;
        }
    }

    public override bool IsFullyLoaded
    {
        get
        {
            return true;
        }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get
        {
            return ManagerBack.eBackSecondaryAction.E_NONE;
        }
    }



    public override void forceClose()
    {
    }

    /// <summary>
    /// Shared by the Take button and BackCallback; the popup closes only after the
    /// E_FAILURE_CONTINUE state change reports done.
    /// </summary>
    private void __next()
    {
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_FAILURE_CONTINUE, __nextDone);
    }

    private void __nextDone()
    {
        close();
    }

    private void __avatarLevelUp()
    {
        mAvatarLevelUp = true;
    }

    /// <summary>
    /// Called back by the PVP battle-end action registered in configure, so mRewards is already
    /// filled when it runs.
    /// </summary>
    private void __serverDone()
    {
        long goldMod = 0;
        long xpMod = 0;
        List<string> selectedCreatureSkus = null;
        // Counts the avatar plus each selected ally: two allies give count 3, which selects the
        // panel named 3elements and is also passed to getXPReward.
        int count = 1;
        Dictionary<string, float> creaturesAndXP = new Dictionary<string, float>();

        // get our game scene selected allies...
        if (ScreenManager.Instance.exists("UI"))
        {
            GameObject screenUI = ScreenManager.Instance.enqueue("UI");
            if (screenUI != null)
            {
                ScreenUI screenUIC = screenUI.GetComponent<ScreenUI>();
                if (screenUIC != null)
                {
                    selectedCreatureSkus = screenUIC.GameScene.SelectedAllies;
                    count += selectedCreatureSkus.Count;
                }
            }
        }

        // Fills goldMod and xpMod from mRewards by reference; xpMod goes to the avatar widget and
        // goldMod becomes the experience given to each selected ally below.
        UIRewardsHelper.getXPReward(mRewards, ref goldMod, ref xpMod, count);

        // SelectedAllies must hold distinct skus, since Dictionary.Add throws on a repeated key.
        foreach(string sku in selectedCreatureSkus)
        {
            creaturesAndXP.Add(sku, goldMod);
        }

        mGOCreatureXPs = new List<GameObject>();

        Transform[] gos = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform go in gos)
        {
            if (go.name == "ButtonTake")
            {
                mGOButtonTake = go.gameObject;
                mGOButtonTake.GetComponent<Button>().onClick.AddListener(__next);
            }
            else if (go.name == "5elements" ||
                     go.name == "4elements" ||
                     go.name == "3elements" ||
                     go.name == "2elements")
            {
                // Every size panel starts hidden; only the one matching count is made visible
                // again below.
                go.GetComponent<CanvasGroup>().alpha = 0f;
            }
            else if (go.name == "AvailableEnergy")
            {
                Transform[] gosT = go.GetComponentsInChildren<Transform>();
                foreach (Transform goT in gosT)
                {
                    if (goT.name == "Text")
                    {
                        // Stores the Text child of AvailableEnergy, so update() reads the Text
                        // component from this object.
                        mGOEnergy = goT.gameObject;
                    }
                }
            }
            else if (go.name == "TooltipAnchor")
            {
                mGOTooltipAnchor = go.gameObject;
            }
            else if (go.name == "LootLayout")
            {
                mGOLoot = go.gameObject;
            }
        }

        if(mCreatureSkus != null)
        {
            GameObject panel = null;
            // Counts outside 2 to 5 have no panel, so with no allies (count 1) no avatar or
            // creature widgets are made and update shows Take at once.
            if(count >=2 && count <= 5)
            {
                gos = gameObject.GetComponentsInChildren<Transform>();
                foreach(Transform go in gos)
                {
                    // The panel is found by name: count 4 looks for 4elements.
                    if(go.name == (count.ToString() + "elements"))
                    {
                        panel = go.gameObject;
                        break;
                    }
                }
            }

            if(panel != null)
            {
                panel.GetComponent<CanvasGroup>().alpha = 1f;

                gos = panel.GetComponentsInChildren<Transform>();
                foreach (Transform go in gos)
                {
                    if (go.name == "AvatarXP")
                    {
                        mGOAvatarXP = (GameObject)GameObject.Instantiate(__getPrefab("UI/Popups/PopupVictoryLoot & PopupDefeatLoot Items/PopupVictoryDefeatLootAvatarXP"));
                        mGOAvatarXP.transform.SetParent(go, false);
                        // Passing __avatarLevelUp lets a level-up during the animation set
                        // mAvatarLevelUp.
                        mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>().setUp(true, xpMod, __avatarLevelUp);
                    }
                    else if (go.name.IndexOf("CreatureXP0") == 0)
                    {
                        // Slot CreatureXP02 pairs with mCreatureSkus[1]; a sku with no
                        // CreatureData leaves its slot empty and adds no widget.
                        for (int i = 0; i < mCreatureSkus.Length; i++)
                        {
                            if (go.name == ("CreatureXP0" + (i + 1).ToString()) && mCreatureSkus[i] != null)
                            {
                                CreatureData currentCreatureData = CreatureManager.Instance.get(mCreatureSkus[i]);
                                if (currentCreatureData != null)
                                {
                                    mGOCreatureXPs.Add((GameObject)GameObject.Instantiate(__getPrefab("UI/Popups/PopupVictoryLoot & PopupDefeatLoot Items/PopupVictoryDefeatLootCreatureXP")));
                                    mGOCreatureXPs[mGOCreatureXPs.Count - 1].transform.SetParent(go, false);
                                    float experience = 0f;
                                    // A sku that was not among the selected allies shows zero
                                    // experience.
                                    if(creaturesAndXP.ContainsKey(mCreatureSkus[i]))
                                    {
                                        experience = creaturesAndXP[mCreatureSkus[i]];
                                    }
                                    mGOCreatureXPs[mGOCreatureXPs.Count - 1].GetComponent<PopupVictoryDefeatLootCreaureXP>().setUp(true, mCreatureSkus[i], experience);
                                }
                            }
                        }
                    }
                }
            }
        }

        // XP rewards are already shown by the XP widgets, so only the other reward types go to the
        // loot layout.
        List<IProcessedReward> rewards = new List<IProcessedReward>();
        foreach (IProcessedReward reward in mRewards)
        {
            if (reward.Type != IUIReward.eRewardType.E_XP &&
                reward.Type != IUIReward.eRewardType.E_XP_AVATAR &&
                reward.Type != IUIReward.eRewardType.E_XP_VICTORY &&
                reward.Type != IUIReward.eRewardType.E_XP_WAVE)
            {
                rewards.Add(reward);
            }
        }

        // Nothing is added if no LootLayout child was found.
        if (mGOLoot)
        {
            UIRewardsHelper.addLoot(rewards, mGOLoot);
        }
    }

    public override void configure(string _params = "")
    {
        // Split always returns at least one entry, so mCreatureSkus is never null after this line.
        mCreatureSkus = _params.Split(',');

        if (ScreenManager.Instance.exists("UI"))
        {
            GameObject screenUI = ScreenManager.Instance.enqueue("UI");
            if (screenUI != null)
            {
                ScreenUI screenUIC = screenUI.GetComponent<ScreenUI>();
                if (screenUIC != null && screenUIC.GameScene != null && screenUIC.GameScene.CurrentSceneConfig != null)
                {
                    SceneConfig lastSceneConfig = screenUIC.GameScene.CurrentSceneConfig;
                    int numberOfWaves = screenUIC.GameScene.Rewards.Length;
                    // With no waves in the game scene, neither mRewards nor the server callback is
                    // set up, so __serverDone never runs and the popup shows no XP or loot.
                    if (numberOfWaves > 0)
                    {
						RandomMD5.Instance.cleanDebugRolls();
						// Defeat rewards are taken from PVPManager.Instance.Rewards; the game
						// scene's Rewards array above only decides whether this runs.
						mRewards = UIRewardsHelper.getRewardsDict(PVPManager.Instance.Rewards.DefeatRewards, IUIReward.eVictoryType.E_BOTH, 0, 1);

                        // @note: Declaring level managers' stuff
                        if (LevelManager.Instance.existsLevel(PVPManager.LEVEL_SKU) &&
                            LevelManager.Instance.existsDifficultyLevel(PVPManager.DIFFICULTY_LEVEL_SKU))
                        {
                            LevelManager.TDifficultyLevel currentDifficultyLevel = LevelManager.Instance.getDifficultyLevel(PVPManager.DIFFICULTY_LEVEL_SKU);
                            LevelManager.TLevel level = LevelManager.Instance.getLevel(PVPManager.LEVEL_SKU);

                            if (currentDifficultyLevel != null && level != null)
                            {
                                mMapTitle = level.Name;
                                // __serverDone is registered only when both the PVP level and its
                                // difficulty level exist; mRewards and mCreatureSkus are handed to
                                // the same action.
                                ManagerGameFlow.getThis().addActionPVPBattleEnd(false, PVPManager.Instance.Rewards.RewardsSku, mRewards, mCreatureSkus, __serverDone, screenUIC.GameScene.IsPVPAutoBattle);
                            }
                        }
                    }
                }
            }
        }

        // Only the Text child of LevelName is kept; if several are found, the last one wins.
        Transform[] gos = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform go in gos)
        {
            if (go.name == "LevelName")
            {
                Transform[] gosT = go.GetComponentsInChildren<Transform>();
                foreach (Transform goT in gosT)
                {
                    if (goT.name == "Text")
                    {
                        mGOMapTitle = goT.gameObject;
                    }
                }
            }
        }

        // If __serverDone has not run yet, only the map title is set here.
        translate();
    }

    public override void update()
    {
        if (mGOEnergy != null)
        {
            mGOEnergy.GetComponent<Text>().text = PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY).ToString();
        }

        if(mGOButtonTake != null)
        {
            bool isUpdating = false;
            if(mGOAvatarXP != null)
            {
                // Checks the avatar widget first and skips the creature widgets once any animation
                // is known to be running.
                isUpdating |= mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>().Updating;
            }

            if (!isUpdating && mGOCreatureXPs != null)
            {
                foreach (GameObject goCE in mGOCreatureXPs)
                {
                    isUpdating |= goCE.GetComponent<PopupVictoryDefeatLootCreaureXP>().Updating;
                }
            }

            isUpdating |= mAvatarLevelUp;

            // Take stays hidden and non-interactive until every XP animation finishes and no
            // level-up is pending.
            if (!isUpdating)
            {
                mGOButtonTake.GetComponent<CanvasGroup>().alpha = 1f;
                mGOButtonTake.GetComponent<CanvasGroup>().interactable = true;
            }
            else
            {
                mGOButtonTake.GetComponent<CanvasGroup>().alpha = 0f;
                mGOButtonTake.GetComponent<CanvasGroup>().interactable = false;
            }
        }

        if(mAvatarLevelUp)
        {
            // The level-up exit happens only while no other popup covers this one.
            if (UIManager.Instance.isPopupOnTop(this.gameObject))
            {
                __nextReward();
            }
        }
    }

    private void __nextReward()
    {
        if (mAvatarLevelUp)
        {
            // Goes to E_ARENA instead of the failure-continue state; clearing the flag right after
            // the call keeps the next update from calling it again.
            ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_ARENA, __nextDone);
            mAvatarLevelUp = false;
        }
    }

    public override void setAction(string _text)
    {

    }

    public override void setTitle(string _title)
    {

    }

    public override void translate()
    {
        if (mGOCreatureXPs != null)
        {
            foreach (GameObject goCE in mGOCreatureXPs)
            {
                if (goCE != null && goCE.GetComponent<PopupVictoryDefeatLootCreaureXP>())
                {
                    goCE.GetComponent<PopupVictoryDefeatLootCreaureXP>().translate();
                }
            }
        }

        if (mGOAvatarXP != null && mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>() != null)
        {
            mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>().translate();
        }

        if (mGOMapTitle != null)
        {
            // mMapTitle is null if configure found no level, and it is passed to
            // TranslationsManager as it is.
            mGOMapTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mMapTitle);
        }
    }

}
