/*
 * Sets up and launches battle simulations in a mode chosen by configure's parameter. configure
 * wires named buttons to tab switching and to play, and adds level-configuration and allies tabs,
 * plus an enemies tab in single-battle mode. update enables Play only while every tab that exists
 * reports Done. play destroys the current game scene, closes this popup and all screens, then
 * either loads a scenario with the chosen enemies or opens the results popup and runs a
 * one-iteration simulator on a generated level. The stat classes at the end tag each outcome for
 * that results popup.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using static Scene;

public class PopupGameplaySim : IPopup
{
    #region Members
    /// <summary>
    /// Multiple-battles mode has no enemies tab and limits the allies to one.
    /// </summary>
    public enum eMode
    {
        E_SINGLE_BATTLE = 0,
        E_MULTIPLE_BATTLES,
    }

    GameObject mGOCloseButton;
    GameObject mGOTitle;
    GameObject mGOActions;
    GameObject mGOPlay;
    GameObject mGOEnemiesButton;

    VisualFXManager mActionsFX;

    /// <summary>
    /// Returned by PopupManager.addTab. mGOTabEnemies stays null in multiple-battles mode, and
    /// update and play both rely on that.
    /// </summary>
    GameObject mGOTabEnemies;
    GameObject mGOTabAllies;
    GameObject mGOTabLevelConfig;

    eMode mMode;

    List<IPopupGamePlaySimStat> mStats;
    #endregion

    #region Properties

    public override string NavBar
    {
        get { return string.Empty; }
    }

    public override INavBar.eItem[] NavBarComponents
    {
        get { return null; }
    }

    public override System.Action BackCallback
    {
        get { return null; }
    }

    public override bool IsFullyLoaded
    {
        get { return true; }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get { return ManagerBack.eBackSecondaryAction.E_NONE; }
    }

    #endregion

    #region Methods

    void __hideActionsText()
    {
        if (mGOActions != null)
        {
            Transform[] hTransforms = mGOActions.transform.GetComponentsInChildren<Transform>();
            for (int i = 0; i < hTransforms.Length; ++i)
            {
                if (hTransforms[i].name == "Text")
                {
                    hTransforms[i].gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
            }
        }
    }

    public void hideCloseButton()
    {
        if (mGOCloseButton != null)
        {
            GameObject.Destroy(mGOCloseButton);
        }
    }

    /// <summary>
    /// configure adds tabs to Tab1 in the order level configuration, allies, enemies, which matches
    /// the indices 0, 1 and 2 used here.
    /// </summary>
    void common()
    {
        showTab("Tab1", 0);
    }

    /// <summary>
    /// Ignored in multiple-battles mode, where there is no enemies tab and the button is disabled.
    /// </summary>
    void enemies()
    {
        if (mMode == eMode.E_SINGLE_BATTLE)
        {
            showTab("Tab1", 2);
        }
    }

    void allies()
    {
        showTab("Tab1", 1);
    }

    /// <summary>
    /// Both modes need allies and level-config tabs with their components. Single mode also needs
    /// an enemies tab, at least one allied avatar and a non-empty enemies string. Multiple mode
    /// launches with whatever the allies tab holds.
    /// </summary>
    void play()
    {
        if ((mMode == eMode.E_SINGLE_BATTLE && mGOTabEnemies != null && mGOTabEnemies.GetComponent<TabCreatureSelection>() != null) || mMode == eMode.E_MULTIPLE_BATTLES)
        {
            if (mGOTabAllies != null && mGOTabAllies.GetComponent<TabCreatureSelection>() != null
                && mGOTabLevelConfig != null && mGOTabLevelConfig.GetComponent<TabLevelConfiguration>() != null)
            {
                List<string> alliesAvatars = mGOTabAllies.GetComponent<TabCreatureSelection>().Avatars;
                bool useAvatars = mGOTabAllies.GetComponent<TabCreatureSelection>().UseAvatar;

                string enemies = string.Empty;
                bool useEnemiesAvatars = false;
                if (mMode == eMode.E_SINGLE_BATTLE)
                {
                    enemies = mGOTabEnemies.GetComponent<TabCreatureSelection>().Enemies;
                    useEnemiesAvatars = mGOTabEnemies.GetComponent<TabCreatureSelection>().UseAvatar;
                }

                if (
                    (mMode == eMode.E_SINGLE_BATTLE && alliesAvatars != null && alliesAvatars.Count > 0 && enemies != string.Empty)
                    ||
                    (mMode == eMode.E_MULTIPLE_BATTLES)
                    )
                {
                    // exists is checked first so the game scene is destroyed only when a UI screen
                    // is already present.
                    if (ScreenManager.Instance.exists("UI"))
                    {
                        ScreenUI ui = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
                        ui.GameScene.destroy();
                    }
                    // Order: this popup closes, then all screens close, then a new UI and a
                    // scenario loader are queued.
                    close();
                    ScreenManager.Instance.closeAll();
                    ScreenManager.Instance.enqueue("UI");

                    GameObject goScenarioLoader = ScreenManager.Instance.enqueue("ScenarioLoader");
                    if (mMode == eMode.E_SINGLE_BATTLE)
                    {
                        goScenarioLoader.GetComponent<ScreenScenarioLoader>().loadScenario(mGOTabLevelConfig.GetComponent<TabLevelConfiguration>().LevelSku, mGOTabLevelConfig.GetComponent<TabLevelConfiguration>().DifficultyLevelSku, alliesAvatars, enemies, useEnemiesAvatars);
                    }
                    else
                    {
                        PopupManager.Instance.enqueue("GameplaySimResult", "GameplaySimResult", string.Empty, UIManager.eUILayer.E_DEBUG_UI);

                        // The enemy side is one fixed creature sku. useEnemiesAvatars is always
                        // false here, because only single mode reads the enemies tab.
                        string levelSku = LevelManager.Instance.addFakeDifficultyLevelForSimulation(useEnemiesAvatars, 1, "creature_0024");
                        SceneSimulationData hSimulationData = new SceneSimulationData(1);
                        goScenarioLoader.GetComponent<ScreenScenarioLoader>().loadScenarioSimulator(mGOTabLevelConfig.GetComponent<TabLevelConfiguration>().LevelSku, levelSku, alliesAvatars, useAvatars, useEnemiesAvatars, hSimulationData);
                    }
                }
            }
        }
    }
    #endregion
    #region IPopup Implementation

    public override void forceClose()
    {
    }

    /// <summary>
    /// Only _params equal to the name of E_MULTIPLE_BATTLES gives multiple mode, and empty or any
    /// other text gives single mode. _params is also forwarded to the level-config and enemies
    /// tabs, while the allies tab always receives the single-battle name.
    /// </summary>
    public override void configure(string _params = "")
    {
        if (_params == eMode.E_MULTIPLE_BATTLES.ToString())
        {
            mMode = eMode.E_MULTIPLE_BATTLES;
        }
        else
        {
            mMode = eMode.E_SINGLE_BATTLE;
        }

        Transform[] hTransforms = gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < hTransforms.Length; ++i)
        {
            if (hTransforms[i].name == "Close")
            {
                mGOCloseButton = hTransforms[i].gameObject;
            }
            else if (hTransforms[i].name == "Title")
            {
                mGOTitle = hTransforms[i].gameObject;
            }
            else if (hTransforms[i].name == "Actions")
            {
                mGOActions = hTransforms[i].gameObject;
            }
            else if (hTransforms[i].name == "Play")
            {
                mGOPlay = hTransforms[i].gameObject;
                UIUtils.setButtonCallback(hTransforms[i].gameObject, play);
            }
            else if (hTransforms[i].name == "Common")
            {
                UIUtils.setButtonCallback(hTransforms[i].gameObject, common);
            }
            else if (hTransforms[i].name == "Enemies")
            {
                UIUtils.setButtonCallback(hTransforms[i].gameObject, enemies);
                mGOEnemiesButton = hTransforms[i].gameObject;
            }
            else if (hTransforms[i].name == "Allies")
            {
                UIUtils.setButtonCallback(hTransforms[i].gameObject, allies);
            }
        }

        // Action text stays hidden until setAction writes something.
        __hideActionsText();

        if (mGOCloseButton != null && mGOCloseButton.GetComponent<Button>() != null)
        {
            mGOCloseButton.GetComponent<Button>().onClick.AddListener(this.close);
        }

        mGOTabLevelConfig = PopupManager.Instance.addTab("GameplaySim", "Tab1", "LevelConfiguration", "LevelConfiguration", _params, true);
        mGOTabAllies = PopupManager.Instance.addTab("GameplaySim", "Tab1", "Allies", "CreatureSelection", eMode.E_SINGLE_BATTLE.ToString(), true);
        mGOTabAllies.GetComponent<TabCreatureSelection>().setAsEnemy(false);

        if (mMode == eMode.E_MULTIPLE_BATTLES)
        {
            // In multiple mode, only one ally can be picked and the Enemies button cannot be
            // pressed.
            mGOTabAllies.GetComponent<TabCreatureSelection>().setMaxAmount(1);
            mGOEnemiesButton.GetComponent<Button>().interactable = false;
        }
        else
        {
            mGOTabEnemies = PopupManager.Instance.addTab("GameplaySim", "Tab1", "Enemies", "CreatureSelection", _params, true);
            mGOTabEnemies.GetComponent<TabCreatureSelection>().setAsEnemy(true);
        }

        setTitle("Simulator");
    }

    /// <summary>
    /// A tab that does not exist does not block Play. For example, in multiple mode Play depends
    /// only on the level-config and allies tabs.
    /// </summary>
    public override void update()
    {
        if (mActionsFX != null)
        {
            mActionsFX.update();
        }

        if (mGOPlay != null)
        {
            bool reactivate = true;

            if (mGOTabLevelConfig != null)
            {
                reactivate &= mGOTabLevelConfig.GetComponent<TabLevelConfiguration>().Done;
            }
            if (mGOTabAllies != null)
            {
                reactivate &= mGOTabAllies.GetComponent<TabCreatureSelection>().Done;
            }
            if (mGOTabEnemies != null)
            {
                reactivate &= mGOTabEnemies.GetComponent<TabCreatureSelection>().Done;
            }

            mGOPlay.GetComponent<Button>().interactable = reactivate;
        }
    }

    /// <summary>
    /// Writes _text into each Text under Actions and queues an alpha effect on it. mActionsFX is
    /// created on first use so that update can advance it.
    /// </summary>
    public override void setAction(string _text)
    {
        if (mGOActions != null)
        {
            Transform[] hTransforms = mGOActions.transform.GetComponentsInChildren<Transform>();
            for (int i = 0; i < hTransforms.Length; ++i)
            {
                if (hTransforms[i].name == "Text")
                {
                    hTransforms[i].gameObject.GetComponent<Text>().text = _text;

                    // Fused actions fx ---------------
                    if (mActionsFX == null)
                    {
                        mActionsFX = new VisualFXManager();
                    }
                    mActionsFX.clear();
                    mActionsFX.addAlpha(hTransforms[i].gameObject, 1.0f, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, 1.0f, 0.0f, ICrono.eType.E_FIXED);
                    // --------------------------------
                }
            }
        }
    }

    /// <summary>
    /// Needs configure to have found Title.
    /// </summary>
    public override void setTitle(string _title)
    {
        Transform[] hTransforms = mGOTitle.GetComponentsInChildren<Transform>();
        for (int i = 0; i < hTransforms.Length; ++i)
        {
            if (hTransforms[i].name == "Text")
            {
                hTransforms[i].gameObject.GetComponent<Text>().text = _title;
            }
        }
    }

    public override void translate()
    {
    }

    #endregion
}

/// <summary>
/// The kinds of outcome stored by the results popup. Each subclass only reports its own type.
/// </summary>
public abstract class IPopupGamePlaySimStat
{
    public enum eStatType
    {
        E_ALLIES_WON,
        E_ENEMIES_WON
    }

    public abstract eStatType Type { get; }
}

public class PopupGamePlaySimStatAlliesWon : IPopupGamePlaySimStat
{
    public override eStatType Type
    {
        get { return eStatType.E_ALLIES_WON; }
    }
}

public class PopupGamePlaySimStatEnemiesWon : IPopupGamePlaySimStat
{
    public override eStatType Type
    {
        get { return eStatType.E_ENEMIES_WON; }
    }
}
