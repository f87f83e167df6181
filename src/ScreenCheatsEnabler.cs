/*
 * Opens the cheats screen after a hidden long press. A press within 300 pixels of both the left
 * and the bottom screen edge starts a 3-second timer, releasing discards the timer, and update
 * opens the cheats when it finishes. The finished check runs before the release check, so a timer
 * that finishes on the release frame still opens the cheats, and a new press replaces any running
 * timer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenCheatsEnabler : IScreen
{
    private Crono mCrono;

    #region IScreen implementation

    public override string NavBar
    {
        get
        {
            return string.Empty;
        }
    }

    public override INavBar.eItem[] RightNavBarComponents
    {
        get
        {
            return null;
        }
    }

    public override INavBar.eItem[] LeftNavBarComponents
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
            return null;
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

    public override void configure(string _params = "")
    {
        
    }

    public override void update()
    {
        if(mCrono != null && mCrono.Finished)
        {
            ManagerGameFlow.getThis().openCheats();
            mCrono = null;
        }

        if(UIUtils.hasReleased() && mCrono != null)
        {
            mCrono = null;
        }

        if(UIUtils.hasPressed())
        {
            if(Input.mousePosition.x < 300.0f)
            {
                if(Input.mousePosition.y < 300.0f)
                {
                    mCrono = new Crono(3.0f);
                }
            }
        }
    }

    public override void translate()
    {
        
    }

    #endregion
}
