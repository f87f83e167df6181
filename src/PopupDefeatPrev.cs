/*
 * Shows the defeat popup for a dungeon battle and offers retry or continue. configure wires both
 * buttons, writes the retry price into Amount texts and resolves the level name through
 * LevelManager or SpecialDungeonManager; translate then marks retry as free on wave 0. Retry
 * spends hard currency through E_SPEND unless on wave 0, then chains restart, restartDone,
 * restartDoneDone and restartDoneDoneDone: end the dungeon, start it again, switch to E_PLAYING
 * and close. Continue switches to E_FAILURE_LOOT with the stored parameter and closes. Both paths
 * disable the two buttons before starting their state change.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupDefeatPrev : IPopup
{
    /// <summary>
    /// Raw comma-separated parameter from configure; it is split for the dungeon-end actions and
    /// passed unsplit to E_FAILURE_LOOT.
    /// </summary>
    private string mParams;
    private string mMapTitle;
    private GameObject mGOMapTitle;
    private GameObject mGORetry;
    private GameObject mGOButtonContinue;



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
    /// Back behaves exactly like pressing Continue.
    /// </summary>
    public override Action BackCallback
    {
        get
        {
            return continueCallback;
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



    /// <summary>
    /// Wave 0 skips E_SPEND and restarts directly; on other waves the spend parameter is the hard
    /// currency name, a colon and hcLevelRetry (a price of 30 gives the name followed by :30), and
    /// restart runs as the spend callback.
    /// </summary>
    private void retryCallback()
    {
        if (ScreenManager.Instance.exists("UI"))
        {
            GameObject screenUI = ScreenManager.Instance.enqueue("UI");
            ScreenUI screenUIC = screenUI.GetComponent<ScreenUI>();
            if (screenUIC.GameScene != null && screenUIC.GameScene.CurrentSceneConfig.Wave == 0)
            {
                restart();
                return;
            }
        }
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, restart, Currency.nameEnumToStr(Currency.eType.E_HARD) + ":" + PricesManager.Instance.hcLevelRetry);
    }

    private void restart()
    {
        if (mGORetry != null)
        {
            mGORetry.GetComponent<Button>().interactable = false;
        }
        if (mGOButtonContinue != null)
        {
            mGOButtonContinue.GetComponent<Button>().interactable = false;
        }

        // Reports the spend as previous and current hard balance, taking the price as already
        // deducted: with price 30 and balance 70 it records 100 then 70. This also runs on the
        // wave-0 path.
        TrackingStatesManager.TrackRuneEcoSpent(TrackingStatesManager.eCurrency.HC,
                                                TrackingStatesManager.eWhere.Retry_Battle,
                                                string.Empty,
                                                (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD) + PricesManager.Instance.hcLevelRetry,
                                                (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD));

        if (ScreenManager.Instance.exists("UI"))
        {
            GameObject screenUI = ScreenManager.Instance.enqueue("UI");
            ScreenUI screenUIC = screenUI.GetComponent<ScreenUI>();
            if (screenUIC.GameScene != null && screenUIC.GameScene.CurrentSceneConfig != null)
            {
                // Regular difficulty levels and special dungeons use separate end actions; both
                // get the current wave and the split parameter, and both call restartDone when
                // finished.
                if(LevelManager.Instance.existsDifficultyLevel(screenUIC.GameScene.DifficultyLevelSku))
                {
                    ManagerGameFlow.getThis().addActionDungeonEnd(screenUIC.GameScene.DifficultyLevelSku, screenUIC.GameScene.CurrentSceneConfig.Wave, false, mParams.Split(','), restartDone);
                }
                else
                {
                    ManagerGameFlow.getThis().addActionDungeonSpecialEnd(screenUIC.GameScene.DifficultyLevelSku, screenUIC.GameScene.CurrentSceneConfig.Wave, false, mParams.Split(','), restartDone);
                }
            }
        }
    }

    /// <summary>
    /// Runs after the dungeon-end action and starts the same difficulty level again, using the same
    /// LevelManager test as restart to choose the regular or special start.
    /// </summary>
    private void restartDone()
    {
        if (ScreenManager.Instance.exists("UI"))
        {
            GameObject screenUI = ScreenManager.Instance.enqueue("UI");
            ScreenUI screenUIC = screenUI.GetComponent<ScreenUI>();
            if (screenUIC.GameScene != null)
            {
                if (LevelManager.Instance.existsDifficultyLevel(screenUIC.GameScene.DifficultyLevelSku))
                {
                    LevelManager.TDifficultyLevel difficultyLevel = LevelManager.Instance.getDifficultyLevel(screenUIC.GameScene.DifficultyLevelSku);
                    // The tutorial flag comes from the difficulty level when it can be fetched,
                    // otherwise from TutorialManager's global setting.
                    if (difficultyLevel != null)
                    {
                        ManagerGameFlow.getThis().addActionDungeonStart(screenUIC.GameScene.DifficultyLevelSku, true, difficultyLevel.HasValidTutorial, restartDoneDone);
                    }
                    else
                    {
                        ManagerGameFlow.getThis().addActionDungeonStart(screenUIC.GameScene.DifficultyLevelSku, true, TutorialManager.Instance.AreTutorialDungeonsEnabled, restartDoneDone);
                    }
                }
                else
                {
                    ManagerGameFlow.getThis().addActionDungeonSpecialStart(screenUIC.GameScene.DifficultyLevelSku, true, restartDoneDone);
                }
            }
        }

    }

    /// <summary>
    /// Switches to E_PLAYING; the popup closes only once that change reports done.
    /// </summary>
    private void restartDoneDone()
    {
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_PLAYING, restartDoneDoneDone);
    }

    private void restartDoneDoneDone()
    {
        close();
    }

    /// <summary>
    /// Disabling both buttons first keeps a second press from starting retry or continue again
    /// while the state change runs.
    /// </summary>
    private void continueCallback()
    {
        if (mGORetry != null)
        {
            mGORetry.GetComponent<Button>().interactable = false;
        }
        if (mGOButtonContinue != null)
        {
            mGOButtonContinue.GetComponent<Button>().interactable = false;
        }
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_FAILURE_LOOT, continueCallbackDone, mParams);
    }

    private void continueCallbackDone()
    {
        close();
    }



    public override void forceClose()
    {
    }

    public override void configure(string _params = "")
    {
        mParams = _params;

        // A single pass over all descendants, matched by name; any other name is ignored.
        Transform[] gos = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform go in gos)
        {
            if (go.name == "ButtonRetry")
            {
                mGORetry = go.gameObject;
                go.gameObject.GetComponent<Button>().onClick.AddListener(retryCallback);
            }
            else if (go.name == "ButtonContinue")
            {
                mGOButtonContinue = go.gameObject;
                go.gameObject.GetComponent<Button>().onClick.AddListener(continueCallback);
            }
            else if (go.name == "Amount" && go.GetComponent<Text>() != null)
            {
                if (ScreenManager.Instance.exists("UI"))
                {
                    GameObject screenUI = ScreenManager.Instance.enqueue("UI");
                    ScreenUI screenUIC = screenUI.GetComponent<ScreenUI>();
                    go.GetComponent<Text>().text = PricesManager.Instance.hcLevelRetry.ToString();
                }
            }
            else if (go.name == "LevelName")
            {
                if (ScreenManager.Instance.exists("UI"))
                {
                    GameObject screenUI = ScreenManager.Instance.enqueue("UI");
                    if (screenUI != null)
                    {
                        ScreenUI screenUIC = screenUI.GetComponent<ScreenUI>();
                        // The level name is looked up only when the scene has rewards and a
                        // non-empty level sku.
                        if (screenUIC != null && screenUIC.GameScene != null && screenUIC.GameScene.Rewards.Length != 0)
                        {
                            string dLSku = screenUI.GetComponent<ScreenUI>().GameScene.LevelSku;

                            if (dLSku.Length != 0)
                            {
                                // Regular levels are checked first and special dungeons are the
                                // fallback for the same sku; if neither knows it, mMapTitle stays
                                // null.
                                if (LevelManager.Instance.existsLevel(dLSku))
                                {
                                    LevelManager.TLevel level = LevelManager.Instance.getLevel(dLSku);
                                    if (level != null)
                                    {
                                        mMapTitle = level.Name;
                                    }
                                }
                                else if (SpecialDungeonManager.Instance.existsLevel(dLSku))
                                {
                                    SpecialDungeonManager.TLevel level = SpecialDungeonManager.Instance.getLevel(dLSku);
                                    if (level != null)
                                    {
                                        mMapTitle = level.Name;
                                    }
                                }
                            }
                        }
                    }
                }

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

        // Fills the map title and applies the wave-0 retry state now that the buttons have been
        // found.
        translate();
    }

    public override void update()
    {

    }

    public override void setAction(string _text)
    {
    }

    public override void setTitle(string _title)
    {
    }

    public override void translate()
    {
        if (mGOMapTitle != null)
        {
            mGOMapTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mMapTitle);
        }

        if (mGORetry != null && ScreenManager.Instance.exists("UI"))
        {
            GameObject screenUI = ScreenManager.Instance.enqueue("UI");
            ScreenUI screenUIC = screenUI.GetComponent<ScreenUI>();
            // On wave 0 the retry button stays enabled, as retryCallback treats a retry as
            // free; its label shows the free text or the currency field is hidden.
            if (screenUIC.GameScene != null && screenUIC.GameScene.CurrentSceneConfig.Wave == 0)
            {
                mGORetry.GetComponent<Button>().interactable = true;
                Transform[] gosT = mGORetry.GetComponentsInChildren<Transform>();
                // Descendants are visited in hierarchy order and the loop stops at the first
                // Amount or Field, so only one of the two is changed.
                foreach (Transform goT in gosT)
                {
                    if (goT.name == "Amount")
                    {
                        goT.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_FREE");
                        break;
                    }
                    else if (goT.name == "Field")
                    {
                        goT.GetComponent<CanvasGroup>().alpha = 0f;
                        break;
                    }
                }
            }
        }
    }
}
