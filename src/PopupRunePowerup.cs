using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Popup powering up one rune for soft currency; configure takes the rune id as its params.
/// </summary>
public class PopupRunePowerup : IPopup {
	string mRuneID;
	GameObject mGOAmount;
	PopupRunePowerupPowerupComponent mPowerup;
	//-------------------------------------------------------
	public override string NavBar								{ get { return string.Empty; } }
	public override INavBar.eItem[] NavBarComponents			{ get { return null; } }
	public override Action BackCallback 						{ get { return __no; } }
	public override bool IsFullyLoaded 							{ get { return true; } }
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }
	//-------------------------------------------------------
	private void __no()
	{
		// Back to the runes screen, which the flow refreshes (ScreenCharacterRunes.reloadFromPowerup).
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_RUNES);
		close();
	}

	private RuneManager.TRuneUpgrade __upgrade()
	{
		RuneManager.TRune rune = RuneManager.Instance.getRune(mRuneID);
		return rune != null ? RuneManager.Instance.getRuneUpgradeAtLevelAndRarity(rune.Level, rune.RaritySku) : null;
	}

	private void __yes()
	{
		// No upgrade past the rune's last level.
		RuneManager.TRuneUpgrade upgrade = __upgrade();
		if(upgrade == null)
			return;
		// The spend state takes the price from the profile before the action snapshots the soft
		// currency; short of it, it offers the shop and __yesDone never runs.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __yesDone, Currency.nameEnumToStr(Currency.eType.E_SOFT) + ":" + upgrade.SC);
	}

	private void __yesDone()
	{
		ManagerGameFlow.getThis().addActionRuneUpgrade(mRuneID, __upgraded);
	}

	private void __upgraded(bool _success, float _statValue, string _statName)
	{
		RuneManager.TRune rune = RuneManager.Instance.getRune(mRuneID);
		// A failed roll keeps the rune as it was (the price stays spent).
		if(_success && rune != null)
		{
			rune.incLevel();
			if(_statName != string.Empty)
			{
				rune.addSecondaryStat(_statName, _statValue);
			}
			if(mPowerup != null)
			{
				foreach(IUIFXTrigger t in mPowerup.GetComponentsInChildren<IUIFXTrigger>())
				{
					t.execute(t.TriggerName);
				}
			}
			__showPrice();
		}
	}

	private void __showPrice()
	{
		RuneManager.TRuneUpgrade upgrade = __upgrade();
		if(mGOAmount != null)
		{
			mGOAmount.GetComponent<Text>().text = upgrade != null ? upgrade.SC.ToString() : string.Empty;
		}
	}

	public override void configure(string _params = "")
	{
		if (_params != "") {
			mRuneID = _params;
			RuneManager.TRune rune = RuneManager.Instance.getRune(mRuneID);
			mPowerup = this.gameObject.GetComponentInChildren<PopupRunePowerupPowerupComponent>();
			Transform[] children = this.gameObject.GetComponentsInChildren<Transform> ();
			foreach (Transform child in children) {
				if (child.name == "ButtonClose") {
					child.GetComponent<Button>().onClick.AddListener(__no);
				}
				else if (child.name == "ButtonPowerup") {
					child.GetComponent<Button>().onClick.AddListener(__yes);
				}
				else if (child.name == "RuneAnchor" && rune != null) {
					rune.buildIcon(child.gameObject, false);
				}
				else if (child.name == "Amount") {
					mGOAmount = child.gameObject;
				}
			}
			__showPrice();
		}
	}

	//-------------------------------------------------------
	public override void update(){ }
	public override void forceClose(){ __no(); }
	//-------------------------------------------------------
	public override void translate(){ }
}
