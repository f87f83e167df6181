/*
 * A legal-consent popup. configure wires the OK button to __yes and the PP button to open
 * GlobalConstants.LEGAL_URL. __yes sets the game flow to the splash state, records acceptance in
 * PersistenceManager, and passes __done so the popup closes when that state change calls back.
 */
using UnityEngine;
using System;
using SimpleJSON;
using UnityEngine.UI;

public class PopupDialogConfirmLegal : IPopup {
	private GameObject mGOButtonOK;
	//-------------------------------------------------------
	public override string NavBar								{ get { return string.Empty; } }
	public override INavBar.eItem[] NavBarComponents			{ get { return null; } }
	/// <summary>
	/// Gives the back manager no handler, so this popup supplies no back callback of its own.
	/// </summary>
	public override Action BackCallback 						{ get { return null; } }
	public override bool IsFullyLoaded 							{ get { return true; } }
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_PERFORM_AN_ACTION; } }
	//-------------------------------------------------------
	private void __legal()
	{
		Application.OpenURL(GlobalConstants.LEGAL_URL);
	}

    private void __yes()
    {
        // The popup is not closed here; __done goes to changeState as its callback, and close runs
        // only when that callback fires.
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPLASH, __done);
        PersistenceManager.Instance.AcceptedLegal = true;
    }

    private void __no()
    {
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPLASH, __done);
    }

	private void __done()
	{
		close();
	}

    private void __accepted()
    {
        PersistenceManager.Instance.AcceptedLegal = !PersistenceManager.Instance.AcceptedLegal;
    }

	public override void configure(string _params = "")
	{
		Transform[] children = this.gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform child in children)
		{
			if(child.name == "ButtonOk")
			{
				// Removing before adding keeps one copy of __yes on the button when configure runs
				// more than once on the same instance.
				child.GetComponent<Button>().onClick.RemoveListener(__yes);
				child.GetComponent<Button>().onClick.AddListener(__yes);
				mGOButtonOK = child.gameObject;
			}
			else if(child.name == "ButtonPP")
			{
				child.GetComponent<Button>().onClick.RemoveListener(__legal);
				child.GetComponent<Button>().onClick.AddListener(__legal);
			}
		}
	}
	//-------------------------------------------------------
	public override void update(){ }
	/// <summary>
	/// Empty here, unlike the rune popups, which send forceClose through their cancel path.
	/// </summary>
	public override void forceClose(){ }
	//-------------------------------------------------------
	public override void translate(){ }
}
