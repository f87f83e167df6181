/*
 * Confirms removing an engraved rune for a price, with the rune ID passed to configure. Ok starts
 * a spend through the game-flow state E_SPEND and does not close. The spend's callback, __yesDone,
 * sends tracking, tells the rune screen the removal finished, returns to rune management and
 * closes. Close, Cancel, back and forceClose all go through __no, which returns to rune management
 * and closes.
 */
using UnityEngine;
using System;
using SimpleJSON;
using UnityEngine.UI;

public class PopupDialogConfirmRuneUngrave : IPopup {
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
		// The spend argument is the soft-currency name from Currency.nameEnumToStr, a colon, then
		// the price; with a price of 250 it reads "<name>:250".
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __yesDone, Currency.nameEnumToStr(Currency.eType.E_SOFT) + ":" + RuneManager.Instance.getSCPriceForUngravingRune(mRuneID));
	}

	private void __yesDone()
	{
		RuneManager.TRune rune = RuneManager.Instance.getRune(mRuneID);
		// A rune that is not found only skips tracking; the screen update below still runs.
		if(rune != null)
		{
			// The two amounts are the hard balance plus the ungrave price and the hard balance
			// alone; with a balance of 40 and a price of 10 they are 50 and 40.
			TrackingStatesManager.TrackRuneEcoSpent(TrackingStatesManager.eCurrency.HC, TrackingStatesManager.eWhere.Rune_Ungrave, rune.Sku, (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD) + RuneManager.Instance.getSCPriceForUngravingRune(mRuneID), (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD));
			TrackingStatesManager.TrackRuneAction(rune.Sku, TrackingStatesManager.eRuneAction.Remove);
		}

		if(ScreenManager.Instance.exists(ScreenCharacterRunes.SCREEN_NAME))
		{
			GameObject screenGO = ScreenManager.Instance.enqueue(ScreenCharacterRunes.SCREEN_NAME);
			if(screenGO != null)
			{
				ScreenCharacterRunes screenGaughtersMordred = screenGO.GetComponent<ScreenCharacterRunes>();
				if(screenGaughtersMordred != null)
				{
					screenGaughtersMordred.ungraveDone(mRuneID);
					// The state change and close happen only in this innermost branch, so without
					// the rune screen or its component the popup stays open.
					ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_RUNES);
					close();
				}
			}
		}
	}

	private void __done()
	{
		if(ScreenManager.Instance.exists(ScreenCharacterRunes.SCREEN_NAME))
		{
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
				else if (child.name == "ButtonOk") {
					child.GetComponent<Button>().onClick.AddListener(__yes);
				}
				else if (child.name == "Amount") {
					child.GetComponent<Text>().text = RuneManager.Instance.getSCPriceForUngravingRune(mRuneID).ToString();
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
