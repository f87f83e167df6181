/*
 * Shows the end-of-mission popup. configure finds the loot labels and hooks up the quest-again
 * button. It then credits the assigned mission's hard currency, soft currency, energy and PVP
 * energy to the player profile, and writes the hard and soft amounts into their labels. Leaving
 * goes through a game flow state change: forceClose goes to city building and the retry button
 * goes to quests. The popup closes in the callback once that change completes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class for team back component
/// </summary>
public class PopupTeamBack : IPopup {
	//-----------------------------------------------------
	// Members
	//-----------------------------------------------------
	private GameObject mGOLootAmountHC;
	private GameObject mGOLootAmountSC;

	//-----------------------------------------------------
	// Properties
	//-----------------------------------------------------	
	public override string NavBar {
		get { return string.Empty; }
	}
	public override INavBar.eItem[] NavBarComponents {
		get { return null; }
	}
	public override System.Action BackCallback {
		// No back callback is given; the popup is left through forceClose or the retry button.
		get { return null; }
	}
	public override bool IsFullyLoaded {
		get { return true; }
	}
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction {
		get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}

	//-----------------------------------------------------
	public override void forceClose() {
		__ok();
	}

	//-----------------------------------------------------
	private void __ok() {
		ManagerGameFlow.getThis().changeState(
				ManagerGameFlow.eGameState.E_CITY_BUILDING,
				__okDone
			);
	}
	private void __okDone() {
		close();
	}

	//-----------------------------------------------------
	private void __retry() {
		// Retry passes __okDone as its callback, so both ways out end in the same close.
		ManagerGameFlow.getThis().changeState(
				ManagerGameFlow.eGameState.E_QUESTS,
				__okDone
			);
	}
	private void __retryDone() {
		close();
	}

	//-----------------------------------------------------
	public override void configure(string _params = "") {
		// Init elements
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform> ();
		foreach (Transform t in transforms) {
			if (t.name == "LootAmountHardCurrency") {				// Loot amount for hard currency (show for mission results)
				mGOLootAmountHC = t.gameObject;
			} else if(t.name == "LootAmountSoftCurrency") {			// Loot amount for soft currency (show for mission results)
				mGOLootAmountSC = t.gameObject;
			} else if(t.name == "ButtonQuestAgain") {				// Button quest again
				t.GetComponent<Button>().onClick.AddListener(__retry);
			} 
		}

		// Assign loot to user
		ManagerQuests missionManager= ManagerQuests.getThis();

		// With no assigned mission nothing is credited and the labels keep their prefab text.
		if (missionManager != null && missionManager.AssignedMissionSku != string.Empty) {

			// We get the assigned mission
			ManagerQuests.TMission mission = missionManager.getMission(missionManager.AssignedMissionSku);
			
			// The loot is credited here in configure, before the player presses any button.
			PlayerProfile.Instance.incCurrency (Currency.eType.E_HARD, mission.HC, true);
			PlayerProfile.Instance.incCurrency (Currency.eType.E_SOFT, mission.SC, true);
			PlayerProfile.Instance.incCurrency (Currency.eType.E_ENERGY, mission.Energy, true);
			PlayerProfile.Instance.incCurrency (Currency.eType.E_PVP_ENERGY, mission.PVPEnergy, true);

			// Loot amount to user assigned
			if (mGOLootAmountHC != null) {
				// The amount text is found by name among the label's children; the transforms
				// array is reused for this search.
				transforms = mGOLootAmountHC.GetComponentsInChildren<Transform> ();
				foreach (Transform t in transforms) {
					if (t.name == "LootAmountHardCurrencyData") {
						t.GetComponent<Text>().text = mission.HC.ToString();
					}
				}
			}
			if (mGOLootAmountSC != null) {
				transforms = mGOLootAmountSC.GetComponentsInChildren<Transform> ();
				foreach (Transform t in transforms) {
					if (t.name == "LootAmountSoftCurrencyData") {
						t.GetComponent<Text>().text = mission.SC.ToString();
					}
				}
			}
			
		}
	}

	//-----------------------------------------------------
	public override void update() {
	}

	//-----------------------------------------------------
	public override void translate() {
	}
}
