/*
 * Fills in an in-progress mission row and can send the player to where the mission is advanced.
 * configure finds children by name and writes Current/Total. It sizes the progress bar foreground
 * from Progress and shows the view button only for daily missions with a shortcut. It then sets
 * the info button and loot, and translates. Pressing the view button changes game state by
 * shortcut; once that completes, the Missions screen is closed if it exists.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ScreenMissionsItemInProgress : IScreenMissionsItem
{
    //
    // Methods
    //
    void __shortcut()
    {
        // Shortcut values other than these three do nothing.
        switch (mMission.Shortcut)
        {
            case IMission.eShortcut.E_LOTTERY: ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_LOTTERY, __shortcutDone); break;
            case IMission.eShortcut.E_MAP: ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_MAP, __shortcutDone); break;
            case IMission.eShortcut.E_MAP_SD: ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SD_MAP, __shortcutDone); break;
        }
    }

    void __shortcutDone()
    {
        if (ScreenManager.Instance.exists("Missions"))
        {
            // Runs as the completion callback of the state change, so the Missions screen closes
            // only after the new state is in place.
            GameObject go = ScreenManager.Instance.enqueue("Missions", string.Empty, UIManager.eUILayer.E_NORMAL_UI);

            if (go != null && go.GetComponent<ScreenMissions>() != null)
            {
                go.GetComponent<ScreenMissions>().close();
            }
        }
    }

    public void configure(IMission _mission)
    {
        mMission = _mission;

        // Getting children
        Transform[] children = gameObject.GetComponentsInChildren<Transform>();

        // Kept local, since the bar objects are only needed to size the foreground below.
        GameObject goPF = null;
        GameObject goPFFG = null;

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
            else if (t.name == "ProgressBar")
            {
                goPF = t.gameObject;
            }
            else if (t.name == "ProgressBarForeground")
            {
                goPFFG = t.gameObject;
            }
            else if (t.name == "Amount")
            {
                t.GetComponent<Text>().text = mMission.Current + "/" + mMission.Total;
            }
            else if (t.name == "ButtonViewMission")
            {
                // Achievements never show the view button; daily missions show it only when a
                // shortcut is set.
                if (mMission.MissionType == IMission.eMissionType.E_MISSION)
                {
                    if (mMission.Shortcut != IMission.eShortcut.E_NONE)
                    {
                        __enableGO(t.gameObject, true);
                        t.GetComponent<Button>().onClick.RemoveListener(__shortcut);
                        t.GetComponent<Button>().onClick.AddListener(__shortcut);
                    }
                    else
                    {
                        __enableGO(t.gameObject, false);
                    }
                }
                else
                {
                    __enableGO(t.gameObject, false);
                }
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

        // Updating progress
        if (goPF != null && goPFFG != null)
        {
            // Foreground width is the bar width times Progress, with the height kept. A 200-wide
            // bar at Progress 0.25 gives a 50-wide foreground, and Progress 1 fills the bar.
            float w = goPF.GetComponent<RectTransform>().rect.width;
            float h = goPF.GetComponent<RectTransform>().rect.height;

            goPFFG.GetComponent<RectTransform>().sizeDelta = new Vector2(w * mMission.Progress, h);
        }

        // Adding loot
        if (mGOLoot != null)
        {
            UIRewardsHelper.addLoot(mMission.Rewards, mGOLoot, mGOTooltipAnchor);
        }

        translate();
    }
}
