/*
 * Shows a running tally of simulated battle outcomes. configure adds a Results tab. Each setStats
 * call decides which side won, appends a stat object to a list kept across calls and passes the
 * whole list to the tab to refresh. The other popup members are empty or return fixed values.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class PopupGameplaySimResult : IPopup
{
    GameObject mGOTabResults;

    /// <summary>
    /// Created on the first setStats and kept afterwards, so outcomes accumulate across calls.
    /// </summary>
    List<IPopupGamePlaySimStat> mStats;

    public override string NavBar
    {
        get { return string.Empty; }
    }

    public override INavBar.eItem[] NavBarComponents
    {
        get { return null; }
    }

    public override Action BackCallback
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

    public override void forceClose()
    {
    }

    /// <summary>
    /// The allies win unless some non-null ally has a Creature with IsDead set, so an empty ally
    /// list counts as a win and _enemies is only null-checked. For example, three allies with one
    /// dead records an enemies win. Nothing happens before configure has created the tab.
    /// </summary>
    public void setStats(List<GameObject> _allies, List<GameObject> _enemies)
    {
        if (_allies != null && _enemies != null && mGOTabResults != null)
        {
            bool alliedWon = true;

            for(int i = 0; i < _allies.Count; ++i)
            {
                if( _allies[i] != null && _allies[i].GetComponent<Creature>() != null && _allies[i].GetComponent<Creature>().IsDead )
                {
                    alliedWon = false;
                }
            }

            if (mStats == null)
            {
                mStats = new List<IPopupGamePlaySimStat>();
            }

            if (alliedWon)
            {
                mStats.Add(new PopupGamePlaySimStatAlliesWon());
            }
            else
            {
                mStats.Add(new PopupGamePlaySimStatEnemiesWon());
            }

            mGOTabResults.GetComponent<TabResults>().refreshResults(mStats);
        }
    }

    public override void configure(string _params = "")
    {
        mGOTabResults = PopupManager.Instance.addTab("GameplaySimResult", "Tab1", "Results", "Results", string.Empty, true);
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

    }
}
