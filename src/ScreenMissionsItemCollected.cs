/*
 * Fills in a collected mission row. It stores the mission, finds children by name, and writes
 * progress as Current/Total. It hides the info button unless the manager reports the mission in a
 * group, adds the reward loot icons, then translates.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenMissionsItemCollected : IScreenMissionsItem
{
    //
    // Methods
    //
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
            else if (t.name == "ButtonInfo")
            {
                if (!MissionsManager.Instance.isInGroup(mMission))
                {
                    __enableGO(t.gameObject, false);
                }
                else
                {
                    // Removing before adding keeps a single __info listener when configure runs
                    // again on the same row.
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
            // The tooltip anchor stays null if no TooltipAnchor child was found.
            UIRewardsHelper.addLoot(mMission.Rewards, mGOLoot, mGOTooltipAnchor);
        }

        translate();
    }
}
