/*
 * Shows the results of a gatcha draw in a horizontal scroll list. The results are parsed from a
 * JSON array passed as the configure parameters. The take button and the back action both run
 * __continue, which switches to the gatcha game state. Once that switch calls back, __continueDone
 * queues and resets the Gatcha screen if it exists, and then closes this popup.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using SimpleJSON;

public class PopupGatchaReward : IPopup
{
    private UIScrollList mScrollList;
    
    //******* IPopup implementation *******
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

    public override Action BackCallback
    {
        get
        {
            return __continue;
        }
    }

    /// <summary>
    /// False until configure has built the list, and after that it follows the list's own Loaded
    /// flag.
    /// </summary>
    public override bool IsFullyLoaded
    {
        get
        {
            return this.mScrollList != null ? this.mScrollList.Loaded : false;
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
    /// Left empty, so closing from outside has no effect on this popup.
    /// </summary>
    public override void forceClose()
    {
    }
    
    private void __continue()
    {
        ManagerGameFlow.getThis().changeState(
            ManagerGameFlow.eGameState.E_GATCHA,
            this.__continueDone);
    }
    
    /// <summary>
    /// The Gatcha screen is queued and reset only when ScreenManager knows it; the popup closes in
    /// either case.
    /// </summary>
    private void __continueDone()
    {
        if (ScreenManager.Instance.exists("Gatcha"))
        {
            ScreenGatcha screenGatcha = ScreenManager.Instance.enqueue("Gatcha", string.Empty).GetComponent<ScreenGatcha>();
            screenGatcha.reset();
        }
        
        this.close();
    }

    public override void configure(string _params = "")
    {
        // _params must be a JSON array of results. The list is built into the child named "Box"
        // and filtered to the gatcha rewards found in that array.
        JSONNode node = JSON.Parse(_params);
        JSONArray gatchaResults = node.AsArray;
        this.mScrollList = new UIScrollList(
            ScrollBox.eScrollType.E_HORIZONTAL, 
            this.gameObject,
            false,
            true,
            false,
            string.Empty,
            "Box",
            new UIScrollListFilterClass[]{UIScrollListFilterClass.idGatchaRewards(gatchaResults)}
        );
        
        Transform[] ts = this.gameObject.transform.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            if (t.name == "TakeButton")
            {
                t.GetComponent<Button>().onClick.AddListener(this.__continue);
            }
        }
        
        this.translate();
    }
    
    public override void update()
    {
    }
    
    public override void translate()
    {
        if (this.mScrollList != null)
        {
            this.mScrollList.translate();
        }
    }
}
