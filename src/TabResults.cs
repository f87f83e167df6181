/*
 * Debug tab that shows a one-line win and loss summary of gameplay simulation stats in a child
 * Text object found by configure.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TabResults : ITab
{
    private GameObject mGOText;
    
    //---------------------------------------------------
    public override bool VerticalScroll
    {
        get
        {
            return false;
        }
    }
    //---------------------------------------------------
    public override bool HorizontalScroll
    {
        get
        {
            return false;
        }
    }
    //---------------------------------------------------
    public void refreshResults(List<IPopupGamePlaySimStat> _stats)
    {
        // Does nothing when the stats list is null or configure has not found a "Text" transform.
        if (_stats != null && mGOText != null)
        {
            int allies = 0;
            int enemies = 0;

            // Only E_ALLIES_WON and E_ENEMIES_WON entries are counted, and other stat types are
            // skipped. For example, three allied wins and one enemy win give "Wins: 3 | Loses: 1".
            foreach (IPopupGamePlaySimStat g in _stats)
            {
                if (g.Type == IPopupGamePlaySimStat.eStatType.E_ALLIES_WON)
                {
                    allies++;
                }
                else if (g.Type == IPopupGamePlaySimStat.eStatType.E_ENEMIES_WON)
                {
                    enemies++;
                }
            }

            mGOText.GetComponent<Text>().text = "Wins: " + allies + " | Loses: " + enemies;
        }
    }
    //---------------------------------------------------
    public override void update()
    {

    }
    //---------------------------------------------------
    public override void configure(string _params = "")
    {
        // Configure the binders
        Transform[] binders = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in binders)
        {
            // If several transforms are named Text, the last one in the traversal is kept.
            if (t.name == "Text")
            {
                mGOText = t.gameObject;
            }
        }
    }
    //---------------------------------------------------
    public override void translate()
    {
    }
}
