/*
 * Asks the player whether to open a survey. configure matches the parameter to a
 * SurveyManager.eType name and wires the Continue and Cancel buttons. Continue launches that
 * survey and closes; Cancel, which is also the back action, just closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupDialogConfirmGoToSurvey : IPopup
{
    /// <summary>
    /// Set only when the parameter matches an enum name; otherwise it keeps its earlier value, at
    /// first the enum's default.
    /// </summary>
    private SurveyManager.eType mSurveyType;

    //------------------------------------------------------------------------//
    public override string NavBar
	{
		get { return string.Empty; }
	}
	
	//------------------------------------------------------------------------//
	public override INavBar.eItem[] NavBarComponents
	{
		get { return null; }
	}
	
	//------------------------------------------------------------------------//
	public override System.Action BackCallback
	{
		// Back closes without launching anything.
		get { return __no; }
	}
	
	//------------------------------------------------------------------------//
	public override bool IsFullyLoaded
	{
		get { return true; }
	}

	//------------------------------------------------------------------------//
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}
	
	//------------------------------------------------------------------------//
	// CALLBACKS  															  //
	//------------------------------------------------------------------------//
	private void __yes()
	{
        // Launches whichever survey type configure stored, then closes.
        SurveyManager.launchSurvey(mSurveyType);

        close();
    }
	
	//------------------------------------------------------------------------//
	private void __no()
	{
		close();
	}
	
	//------------------------------------------------------------------------//
	// MANDATORY METHODS														//
	//------------------------------------------------------------------------//
	public override void configure( string _params="" )
    {
        // Compares the parameter with each enum name exactly; the first match wins.
        foreach (SurveyManager.eType type in Enum.GetValues(typeof(SurveyManager.eType)))
        {
            if (type.ToString() == _params)
            {
                mSurveyType = type;
                break;
            }
        }

		// The buttons are wired even when no survey name matched.
		Transform[] aTransform = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform child in aTransform)
		{
			if(child.name == "ButtonContinue")
			{
				// Removing before adding keeps a single listener when configure runs again on the
				// same instance.
				child.GetComponent<Button>().onClick.RemoveListener(__yes);
				child.GetComponent<Button>().onClick.AddListener(__yes);
			}
			else if(child.name == "ButtonCancel")
			{
				child.GetComponent<Button>().onClick.RemoveListener(__no);
				child.GetComponent<Button>().onClick.AddListener(__no);
			}
		}
	}
	
	//------------------------------------------------------------------------//
	public override void update(){}
	//------------------------------------------------------------------------//
	public override void forceClose(){}

    //------------------------------------------------------------------------//
    public override void translate(){}
}
