/*
 * Drives a completed mission row whose collect button claims the reward. configure wires the row
 * like the other item types, plus the collect button. __collect queues a grant action in the game
 * flow, chosen by mission type, with __reload as its callback. When the Missions screen exists,
 * __reload marks and tracks the mission, tracks and grants its rewards, and opens the level-up
 * state if the avatar level changed. It then asks the screen to remove this row. Update gates the
 * button of the complete-all-daily mission.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScreenMissionsItemCompleted : IScreenMissionsItem
{
    /// <summary>
    /// Null until configure finds a ButtonCollect child; read by Update and by the achievements tab
    /// through FirstCollectButton.
    /// </summary>
    private GameObject mGOCollectButton = null;

    public GameObject FirstCollectButton
    {
        get
        {
            return mGOCollectButton;
        }
    }

    //
    // Methods
    //
    void __collect()
    {
        // Mission types other than these two queue nothing, so __reload never runs for them.
        switch (mMission.MissionType)
        {
            case IMission.eMissionType.E_ACHIEVEMENT:
            {
                ManagerGameFlow.getThis().addActionAchievementGrant(mMission.Sku, __reload);
            }
            break;

            case IMission.eMissionType.E_MISSION:
            {
                ManagerGameFlow.getThis().addActionDailyGrant(mMission.Sku, __reload);
            }
            break;
        }
    }

    void __reload()
    {
        if (ScreenManager.Instance.exists("Missions"))
        {
            // The remaining steps run only when the returned object carries a ScreenMissions.
            GameObject go = ScreenManager.Instance.enqueue("Missions", string.Empty, UIManager.eUILayer.E_NORMAL_UI);

            if (go != null && go.GetComponent<ScreenMissions>() != null)
            {
                // Marking the mission as COLLECTED
                mMission.Completed = IMission.eStatus.E_COMPLETED;

                // Saving the mission as completed
                if (mMission != null)
                {
                    mMission.track();
                }

                // Tracking rewards
                List<IProcessedReward> rewards = UIRewardsHelper.getRewardsDict(mMission.Rewards, IUIReward.eVictoryType.E_BOTH, 1, 1);

                switch (mMission.MissionType)
                {
                    case IMission.eMissionType.E_ACHIEVEMENT: UIRewardsHelper.trackRewards(rewards, TrackingStatesManager.eWhere.Achievements); break;
                    case IMission.eMissionType.E_MISSION: UIRewardsHelper.trackRewards(rewards, TrackingStatesManager.eWhere.Mission); break;
                }

                // Adding rewards and showing level up, if it's the case
                int currentLevel = AvatarManager.Instance.Level;

                // Rewards are granted after the level is read and before removeElement runs, so
                // the level comparison below sees the level these rewards produce.
                UIRewardsHelper.getRewards(rewards, InboxTray.Letter.eSource.dmi, false);

                if (currentLevel != AvatarManager.Instance.Level)
                {
                    switch (mMission.MissionType)
                    {
                        case IMission.eMissionType.E_ACHIEVEMENT:
                        {
                            ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR_LEVEL_UP, null, PopupAvatarLevelUp.eComesFrom.E_ACHIEVEMENTS.ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
                        }
                        break;

                        case IMission.eMissionType.E_MISSION:
                        {
                            ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR_LEVEL_UP, null, PopupAvatarLevelUp.eComesFrom.E_DAILY_MISSIONS.ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
                        }
                        break;
                    }
                }

                // Removing element
                go.GetComponent<ScreenMissions>().removeElement(gameObject, mMission.MissionType);
            }
        }
    }

    public void configure(IMission _mission)
    {
        mMission = _mission;

        // Getting children
        Transform[] children = gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform t in children)
        {
            if (t.name == "MissionName")
            {
                mGOName = t.gameObject;
            }
            else if (t.name == "Loot")
            {
                mGOLoot = t.gameObject;
            }
            else if (t.name == "Amount")
            {
                t.GetComponent<Text>().text = mMission.Current + "/" + mMission.Total;
            }
            else if (t.name == "ButtonCollect")
            {
                // Removing then adding keeps reconfigured rows from stacking __collect listeners.
                t.GetComponent<Button>().onClick.RemoveListener(__collect);
                t.GetComponent<Button>().onClick.AddListener(__collect);

                mGOCollectButton = t.gameObject;
            }
            else if (t.name == "ButtonInfo")
            {
                if (!MissionsManager.Instance.isInGroup(mMission))
                {
                    __enableGO(t.gameObject, false);
                }
                else
                {
                    t.GetComponent<Button>().onClick.RemoveListener(__info);
                    t.GetComponent<Button>().onClick.AddListener(__info);
                }
            }
            else if (t.name == "TooltipAnchor")
            {
                mGOTooltipAnchor = t.gameObject;
            }
        }

        // Adding loot
        if (mGOLoot != null)
        {
            UIRewardsHelper.addLoot(mMission.Rewards, mGOLoot, mGOTooltipAnchor);
        }

        translate();
    }

    void Update()
    {
        // Runs every frame, but only for the complete-all-daily mission. The button is
        // interactable only when the count of completed missions equals TotalAsInt: 4 of 5 leaves
        // it disabled, 5 of 5 enables it, and any other count, above the total included, disables
        // it.
        if (mGOCollectButton != null && mMission != null &&
            mMission.Type == IMission.eType.E_MISSION_COMPLETE_ALL_DAILY)
        {
            // How many collected
            int collectedCount = MissionsManager.Instance.getMissions(IMission.eStatus.E_COMPLETED).Count;

            // Total
            int total = mMission.TotalAsInt;

            // Setting status
            mGOCollectButton.GetComponent<Button>().interactable = (collectedCount == total);
        }
    }
}
