//----------------------------------------------
// Popup
//----------------------------------------------
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Returns to a game flow state chosen by the configure string once the level-up popup is
/// dismissed.
/// </summary>
public class PopupAvatarLevelUp : IPopup {
	public enum eComesFrom {
		E_VICTORY = 0,
		E_DEFEAT,
		E_ACHIEVEMENTS,
		E_DAILY_MISSIONS
	}

	private GameObject mGOLevelText;
	private eComesFrom mComesFrom = eComesFrom.E_VICTORY;
	private GameObject mGOTooltipAnchor = null;
	private GameObject mGOLoot = null;

	//----------------------------------------------------
	// Base
	//----------------------------------------------------
	public override string 		NavBar {
		get {
			return string.Empty;
		}
	}
	public override INavBar.eItem[]	NavBarComponents {
		get {
			return null;
		}
	}
	public override System.Action 	BackCallback { 
		get {
			return __ok;
		}
	}
	public override bool 			IsFullyLoaded {
		get {
			return true;
		}
	}
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { 
		get {
			return ManagerBack.eBackSecondaryAction.E_NONE;
		}
	}
	/// <summary>
	/// Achievements and daily missions both lead to E_MISSIONS. close() runs right after
	/// changeState, without waiting for a completion callback.
	/// </summary>
	private void 	__ok() {
		// Go Back To Game
		switch (mComesFrom) {
		case eComesFrom.E_VICTORY:
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_VICTORY);
			break;

		case eComesFrom.E_DEFEAT:
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_FAILURE_LOOT);
			break;

		case eComesFrom.E_DAILY_MISSIONS:
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_MISSIONS);
			break;

		case eComesFrom.E_ACHIEVEMENTS:
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_MISSIONS);
			break;
		}

		close();
	}
	/// <summary>
	/// Closing from outside takes the same path as pressing collect.
	/// </summary>
	public override void 	forceClose() {
		__ok();
	}
	public override void 	configure(string _params = "") {
		// An empty string skips everything, including the child lookup and translation. Any other
		// unrecognised string keeps the previous origin, which defaults to E_VICTORY, but still
		// wires the UI.
		if (_params != string.Empty) {
			// Parse Params
			if (_params == eComesFrom.E_VICTORY.ToString()) {
				mComesFrom = eComesFrom.E_VICTORY;
			}
			else if (_params == eComesFrom.E_DEFEAT.ToString()) {
				mComesFrom = eComesFrom.E_DEFEAT;
			}
			else if (_params == eComesFrom.E_DAILY_MISSIONS.ToString()) {
				mComesFrom = eComesFrom.E_DAILY_MISSIONS;
			}
			else if (_params == eComesFrom.E_ACHIEVEMENTS.ToString()) {
				mComesFrom = eComesFrom.E_ACHIEVEMENTS;
			}

			Transform[] allChildren = gameObject.GetComponentsInChildren<Transform>();
			foreach (Transform item in allChildren) {
				if (item.name == "LevelTxt") {
					mGOLevelText = item.gameObject;
				}
				else if (item.name == "ButtonCollect") {
					// Removing before adding keeps repeated configure calls from registering __ok
					// twice.
					item.GetComponent<Button>().onClick.RemoveListener(__ok);
					item.GetComponent<Button>().onClick.AddListener(__ok);
				}
				else if (item.name == "TooltipAnchor") {
					mGOTooltipAnchor = item.gameObject;
				}
				else if (item.name == "LootLayout") {
					mGOLoot = item.gameObject;
				}
			}

			// Rewards
			List<IProcessedReward> rewards = UIRewardsHelper.getRewardsDict(AvatarManager.Instance.Rewards, IUIReward.eVictoryType.E_BOTH, 0, 1);
			// Rewards are gathered whether or not a LootLayout exists. They are added only when
			// one exists.
			if (mGOLoot != null) {
				__setRewards(rewards);
			}
			
			// Translate
			translate();
		}
	}

	private void 	__setRewards(List<IProcessedReward> _rewards) {
		foreach (IProcessedReward item in _rewards) {
			// Icon
			UIRewardsHelper.addLoot(item, mGOLoot, null);
		}
	}

	public override void 	update() {
	}

	public override void 	translate() {
		// level
		if (mGOLevelText != null) {
			// The avatar's level is inserted as a parameter into the TID_LEVEL text.
			mGOLevelText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_LEVEL", AvatarManager.Instance.Level.ToString());
		}
	}
}
