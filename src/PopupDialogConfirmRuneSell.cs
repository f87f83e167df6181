/*
 * Confirms the sale of a rune whose ID arrives as configure's parameter. configure stores the ID,
 * writes the getSCPriceForSellingRune value into the Amount text, and wires Close and Cancel to
 * __no and Continue to __yes. __yes queues the sale with __done as its callback, returns to the
 * rune-management state and closes at once. __done later reloads the rune screen if it still
 * exists.
 */
using UnityEngine;
using System;
using SimpleJSON;
using UnityEngine.UI;

public class PopupDialogConfirmRuneSell : IPopup {
	string mRuneID;
	//-------------------------------------------------------
	public override string NavBar								{ get { return string.Empty; } }
	public override INavBar.eItem[] NavBarComponents			{ get { return null; } }
	public override Action BackCallback 						{ get { return __no; } }
	public override bool IsFullyLoaded 							{ get { return true; } }
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }
	//-------------------------------------------------------
	private void __no()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_RUNES);
		close();
	}


	private void __yes()
	{
		// The popup does not wait for the sale, so __done must not touch this popup; it only
		// refreshes the rune screen.
		ManagerGameFlow.getThis().addActionRuneSell(mRuneID, __done);
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_RUNES);
		close();
	}

	private void __done()
	{
		// Sell done...
		if(ScreenManager.Instance.exists(ScreenCharacterRunes.SCREEN_NAME))
		{
			// enqueue hands back the screen's GameObject; the null checks skip the reload if the
			// object or its ScreenCharacterRunes component is missing.
			GameObject screenGO = ScreenManager.Instance.enqueue(ScreenCharacterRunes.SCREEN_NAME);
			if(screenGO != null)
			{
				ScreenCharacterRunes screenGaughtersMordred = screenGO.GetComponent<ScreenCharacterRunes>();
				if(screenGaughtersMordred != null)
				{
					screenGaughtersMordred.reload();
				}
			}
		}
	}

	public override void configure(string _params = "")
	{
		// An empty parameter leaves no rune ID, no listeners and no price, so only back or
		// forceClose, both routed to __no, can leave the popup.
		if (_params != "") {
			mRuneID = _params;
			Transform[] children = this.gameObject.GetComponentsInChildren<Transform> ();
			foreach (Transform child in children) {
				if (child.name == "ButtonClose") {
					child.GetComponent<Button>().onClick.AddListener(__no);
				}
				else if (child.name == "ButtonCancel") {
					child.GetComponent<Button>().onClick.AddListener(__no);
				}
				else if (child.name == "ButtonContinue") {
					child.GetComponent<Button>().onClick.AddListener(__yes);
				}
				else if (child.name == "Amount") {
					child.GetComponent<Text>().text = RuneManager.Instance.getSCPriceForSellingRune(mRuneID).ToString();
				}
			}
		}
	}

	//-------------------------------------------------------
	public override void update(){ }
	public override void forceClose(){ __no(); }
	//-------------------------------------------------------
	public override void translate(){ }
}
