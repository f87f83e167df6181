/*
 * Asks whether the player wants to take the open-beta survey. "Continue" marks the survey as
 * disabled in persistence, launches it and closes the popup. "Cancel" marks it disabled and closes
 * without launching. "Later", the back action and forceClose all only close, so the question can
 * be asked again.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class PopupGoToSurvey : IPopup
{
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
            return this.__no;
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
    
    private void __no()
    {
        this.close();
    }
    
    private void __noLater()
    {
        this.__no();
    }
    
    /// <summary>
    /// Setting OBSurveyDisabled is what separates "never" from "later"; both then close through
    /// __no.
    /// </summary>
    private void __noNever()
    {
        PersistenceManager.Instance.OBSurveyDisabled = true;
        this.__no();
    }
    
    private void __yes()
    {
        // The flag is set before launching, so the survey is marked as handled even though it is
        // being taken now.
        PersistenceManager.Instance.OBSurveyDisabled = true;
        SurveyManager.launchSurvey(SurveyManager.eType.E_OPEN_BETA);
        this.close();
    }
    
    public override void configure(string _params = "")
    {
        Transform[] ts = this.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            if (t.name == "ButtonCancel")
            {
                t.gameObject.GetComponent<Button>().onClick.AddListener(this.__noNever);
            }
            else if (t.name == "ButtonLater")
            {
                t.gameObject.GetComponent<Button>().onClick.AddListener(this.__noLater);
            }
            else if (t.name == "ButtonContinue")
            {
                t.gameObject.GetComponent<Button>().onClick.AddListener(this.__yes);
            }
        }
    }
    
    public override void update()
    {
    }

    public override void forceClose()
    {
        this.__no();
    }
    
    public override void translate()
    {
    }
}
