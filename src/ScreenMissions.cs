/*
 * Runs the missions screen as three tabs (daily missions, achievements, ranking) inside the
 * navigation bar frame. configure finds the tabs and tab buttons among active descendants by exact
 * name. It configures the two list tabs and builds a ButtonGroup that calls __setTab. It then
 * picks the opening tab from whether achievements are pending, and registers notification badges
 * on both tab buttons. Switching tabs only fades them and blocks their input through a
 * CanvasGroup, so hidden tabs keep their objects and lists. When a reward is collected,
 * removeElement rebuilds the matching entry, or reloads both lists, and refreshes the badges.
 */
using UnityEngine;
using System;

public class ScreenMissions : IScreen
{
    private ButtonGroup mButtonGroup = null;
    /// <summary>
    /// Index of the visible tab: 0 daily missions, 1 achievements, 2 ranking. It is -1 until
    /// __setTab first succeeds, so the first tab request always applies.
    /// </summary>
    private int mCurrentTab = -1;
    private GameObject mGODailyMissionsTab = null;
    private GameObject mGOAchievementsTab = null;
    private GameObject mGORankingTab = null;
    private GameObject mGOButtonDailyMissions = null;
    private GameObject mGOButtonAchievements = null;

    //
    // Properties
    //
    public override string NavBar
    {
        get
        {
            return "ScreenNavigationBar";
        }
    }

    public override INavBar.eItem[] RightNavBarComponents
    {
        get
        {
            return new INavBar.eItem[] {INavBar.eItem.E_CURRENCY_HARD, INavBar.eItem.E_CURRENCY_SOFT };
        }
    }

    public override INavBar.eItem[] LeftNavBarComponents
    {
        get
        {
            return new INavBar.eItem[] { INavBar.eItem.E_BACK_BUTTON };
        }
    }

    public override Action BackCallback
    {
        get
        {
            return __back;
        }
    }

    public override bool IsFullyLoaded
    {
        get
        {
            // A missing tab counts as not loaded, so this stays false until configure has found
            // and configured both list tabs and both report their lists loaded.
            return mGODailyMissionsTab != null && mGODailyMissionsTab.GetComponent<ScreenMissionsMissions>().IsFullyLoaded &&
                   mGOAchievementsTab != null && mGOAchievementsTab.GetComponent<ScreenMissionsAchievements>().IsFullyLoaded;
        }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get
        {
            return ManagerBack.eBackSecondaryAction.E_NONE;
        }
    }

    public GameObject FirstCollectButtonAchievement
    {
        get
        {
            // Null before configure, or when no completed achievement row is in the list.
            if (mGOAchievementsTab != null)
            {
                return mGOAchievementsTab.GetComponent<ScreenMissionsAchievements>().FirstCollectButtonAchievement;
            }

            return null;
        }
    }

    //
    // Methods
    //
    public void removeElement(GameObject _go, IMission.eMissionType _missionType)
    {
        // Try to delete it from scroll directly. If it can't, it will be deleted when scroll gets reloaded
        if (_missionType == IMission.eMissionType.E_ACHIEVEMENT && mGOAchievementsTab != null)
        {
            mGOAchievementsTab.GetComponent<ScreenMissionsAchievements>().removeElement(_go);
        }
        else if (_missionType == IMission.eMissionType.E_MISSION && mGODailyMissionsTab != null)
        {
            mGODailyMissionsTab.GetComponent<ScreenMissionsMissions>().removeElement(_go);
        }
        else
        {
            // Reached when the type matches neither tab or that tab is missing. reload rebuilds
            // both lists and reapplies the current tab.
            reload();
        }

        // Changing notifications
        if (MissionsManager.Instance.haveToCollectOrInProgress(IMission.eMissionType.E_ACHIEVEMENT, true))
        {
            // Index 0 is the daily missions button. It is disabled while the manager reports
            // achievements to collect or in progress; otherwise it is enabled and given the
            // missions badge.
            mButtonGroup.setEnabled(0, false);
        }
        else
        {
            mButtonGroup.setEnabled(0, true);
            GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_MISSIONS_TO_GRANT, mGOButtonDailyMissions);
        }
        
        // The achievements badge is registered on every call, whichever branch ran above.
        GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_ACHIEVEMENTS_TO_GRANT, mGOButtonAchievements);
    }

    void __back()
    {
        // Closing waits for the state change: backDone runs as its completion callback.
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, backDone);
    }
    
    void backDone()
    {
        close();
    }

    void __enableTab(GameObject _tab, bool _enabled)
    {
        if (_tab != null)
        {
            CanvasGroup canvasGroup = _tab.GetComponent<CanvasGroup>();

            if (canvasGroup == null)
            {
                // Added on demand, so a tab without a CanvasGroup can still be hidden.
                canvasGroup = _tab.AddComponent<CanvasGroup>();
            }

            // Hidden tabs stay active but are invisible, non-interactive and let raycasts through,
            // so they cannot catch clicks meant for the visible tab.
            canvasGroup.alpha = (_enabled ? 1f : 0f);
            canvasGroup.interactable = _enabled;
            canvasGroup.blocksRaycasts = _enabled;
        }
    }
    
    void __setTab(int _tab, bool _force = false)
    {
        if (mCurrentTab != _tab || _force)
        {
            // If any tab or the button group is still missing, nothing changes and mCurrentTab
            // keeps its old value, so a later call can retry.
            if (mGODailyMissionsTab != null && mGOAchievementsTab != null && mGORankingTab != null && mButtonGroup != null)
            {
                __enableTab(mGODailyMissionsTab, _tab == 0);
                __enableTab(mGOAchievementsTab, _tab == 1);
                __enableTab(mGORankingTab, _tab == 2);

                mCurrentTab = _tab;
            }
        }
    }

    public override void configure(string _params = "")
    {
        __setTitleTID("TID_MISSION_BTN");

        // Getting children
        Transform[] children = gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform t in children)
        {
            if (t.name == "DailyMissions")
            {
                mGODailyMissionsTab = t.gameObject;
                mGODailyMissionsTab.GetComponent<ScreenMissionsMissions>().configure();
            }
            else if (t.name == "Achievements")
            {
                mGOAchievementsTab = t.gameObject;
                mGOAchievementsTab.GetComponent<ScreenMissionsAchievements>().configure();
            }
            else if (t.name == "Ranking")
            {
                mGORankingTab = t.gameObject;
            }
            else if (t.name == "ButtonGroup")
            {
                // Depending on hierarchy order, the group may be created before or after the tabs;
                // __setTab ignores calls until all three tabs and this group are set.
                mButtonGroup = new ButtonGroup(__setTab, t.gameObject, string.Empty);
            }
            else if (t.name == "ButtonDailyMissions")
            {
                mGOButtonDailyMissions = t.gameObject;
            }
            else if (t.name == "ButtonAchievements")
            {
                mGOButtonAchievements = t.gameObject;
            }
        }

        // Setting start tab button
        if (MissionsManager.Instance.haveToCollectOrInProgress(IMission.eMissionType.E_ACHIEVEMENT, true))
        {
            // Opens on achievements (1) and disables the daily button when achievements are
            // pending; otherwise it opens on daily missions (0) and badges the daily button.
            mButtonGroup.forceClick(1);
            mButtonGroup.setEnabled(0, false);
        }
        else
        {
            mButtonGroup.setEnabled(0, true);
            mButtonGroup.forceClick(0);
           
            GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_MISSIONS_TO_GRANT, mGOButtonDailyMissions);
        }

        GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_ACHIEVEMENTS_TO_GRANT, mGOButtonAchievements);
    }

    public void reload()
    {
        // _force reapplies visibility even though the index is unchanged. If mCurrentTab is still
        // -1, every tab ends up hidden, because no index matches 0, 1 or 2.
        __setTab(mCurrentTab, true);

        if (mGOAchievementsTab != null)
        {
            mGOAchievementsTab.GetComponent<ScreenMissionsAchievements>().configure();
        }

        if (mGODailyMissionsTab != null)
        {
            mGODailyMissionsTab.GetComponent<ScreenMissionsMissions>().configure();
        }
    }

    public override void update()
    {

    }

    public override void translate()
    {
        // Child translation
        if (mGOAchievementsTab != null)
        {
            mGOAchievementsTab.GetComponent<ScreenMissionsAchievements>().translate();
        }

        if (mGODailyMissionsTab != null)
        {
            mGODailyMissionsTab.GetComponent<ScreenMissionsMissions>().translate();
        }
    }
}
