//----------------------------------------------
// Popup
//----------------------------------------------
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one creature in 3D, with its stats, basic info and spells. Back returns to the state named
/// in the configure string.
/// </summary>
public class PopupCharacterViewer : IPopup {
	private GameObject mGOStatsPanelAnchor;
	private GameObject mGOStatsPanel;
	private GameObject mGOBasicInfoAnchor;
	private GameObject mGOBasicInfo;
	private GameObject mGOCenterHolder;
	private GameObject mGOTitle;
	private GameObject mGOSpellAnchor;
	private GameObject mGOTooltipAnchor;
	/// <summary>
	/// Ensures the creature is placed on the centre holder once, on the first update after a SKU is
	/// known.
	/// </summary>
	private bool mAddedFirstCreature = false;
	/// <summary>
	/// Passed to the holder on setup and flipped with each stats toggle, so a newly placed creature
	/// matches the current display.
	/// </summary>
	private bool mShowingBars = true;
	private string mSku = string.Empty;
	/// <summary>
	/// The state Back returns to when the configure string names neither a collection nor an altar
	/// origin.
	/// </summary>
	private ManagerGameFlow.eGameState mComesFrom = ManagerGameFlow.eGameState.E_CHARACTER_COLLECTION;

	//----------------------------------------------------
	// Base
	//----------------------------------------------------
	public override string 				NavBar {
		get {
			return string.Empty;
		}
	}
	public override INavBar.eItem[]		NavBarComponents {
		get {
			return  null;
		}
	}
	public override System.Action 		BackCallback { 
		get {
			return __back;
		}
	}
	/// <summary>
	/// Loading is not finished until a holder exists and reports itself fully loaded.
	/// </summary>
	public override bool 				IsFullyLoaded {
		get {
			return (mGOCenterHolder != null && mGOCenterHolder.GetComponent<CreatureHolder>() != null && mGOCenterHolder.GetComponent<CreatureHolder>().IsFullyLoaded);
		}
	}
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { 
		get {
			return ManagerBack.eBackSecondaryAction.E_NONE;
		}
	}
	/// <summary>
	/// changeState is given __backDone, so close() runs only after the state change completes.
	/// </summary>
	private void 	__back() {
		// Go Back To Game
		ManagerGameFlow.getThis().changeState(mComesFrom, __backDone);
	}
	private void __backDone() {
		close();
	}
	public override void 	forceClose() {
		__back();
	}
	/// <summary>
	/// Every child whose name starts with "Holder" gets its own holder instance. mGOCenterHolder
	/// keeps only the last one made.
	/// </summary>
	private void 			__createHolders() {
		Transform[] allChildren = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform item in allChildren) {
			if (item.name.IndexOf ("Holder") == 0) {
				// Create Sparks holder on center
				mGOCenterHolder = (GameObject)Object.Instantiate(__getPrefab("UI/Prefabs/Screens & Popups/CreatureHolder"));
				mGOCenterHolder.transform.SetParent (item.transform, false);
			}
		}
	}
	private void 	__onStatsHit() {
		if (mGOCenterHolder != null && mGOCenterHolder.GetComponent<CreatureHolder>() != null) {
			mGOCenterHolder.GetComponent<CreatureHolder>().toggleStats();
		}

		mShowingBars = !mShowingBars;
	}
	public override void 	configure(string _params = "") {
		if (_params != string.Empty) {
			__setTitleTID("TID_CREATURE_DETAIL");

			// Parse Params
			string[] stringParsed = _params.Split(new char [] {','});
			// Expects "STATE,SKU", for example "E_GOD_ALTAR,some_sku". Any other part count,
			// including a SKU that contains a comma, skips all setup, though translation still
			// runs.
			if (stringParsed.Length == 2) {
				// State
				if (stringParsed[0] == ManagerGameFlow.eGameState.E_CHARACTER_COLLECTION.ToString()) {
					mComesFrom = ManagerGameFlow.eGameState.E_CHARACTER_COLLECTION;
				}
				else if (stringParsed[0] == ManagerGameFlow.eGameState.E_GOD_ALTAR.ToString()) {
					mComesFrom = ManagerGameFlow.eGameState.E_GOD_ALTAR;
				}

				// Sku
				mSku = stringParsed[1];

				// Create Empty holders on scene
				__createHolders();

				// Holders are created before this scan, so the scan also walks their children.
				Transform[] allChildren = gameObject.GetComponentsInChildren<Transform>();
				foreach (Transform item in allChildren) {
					if (item.name == "StatsPanelAnchor") {
						mGOStatsPanelAnchor = item.gameObject;

						// Add stats panel
						mGOStatsPanel = (GameObject)Instantiate(__getPrefab("UI/Prefabs/Panels/CreatureStatsPanel"));
						mGOStatsPanel.transform.SetParent(mGOStatsPanelAnchor.transform, false);
						// Eight single-bar stat types are set up here. Their values are filled
						// later by setValues in __addCreatureOnCenter.
						mGOStatsPanel.GetComponent<CreatureStatsPanel>().setUp(false, -1f, new IStatBarType[] {
							new StatBarTypeLife(IStatBarType.eStatBarType.E_SINGLE),
							new StatBarTypeAttack(IStatBarType.eStatBarType.E_SINGLE),
							new StatBarTypeDefense(IStatBarType.eStatBarType.E_SINGLE),
							new StatBarTypeSpeed(IStatBarType.eStatBarType.E_SINGLE),
							new StatBarTypeCriticalProbability(IStatBarType.eStatBarType.E_SINGLE),
							new StatBarTypeCriticalDamage(IStatBarType.eStatBarType.E_SINGLE),
							new StatBarTypeAccuracy(IStatBarType.eStatBarType.E_SINGLE),
							new StatBarTypeResistance(IStatBarType.eStatBarType.E_SINGLE),
						});
					}
					else if (item.name == "BasicInfoAnchor") {
						mGOBasicInfoAnchor = item.gameObject;

						// Add basic info
						mGOBasicInfo = (GameObject)Instantiate(__getPrefab("UI/Prefabs/Panels/CreatureBasicInfo"));
						mGOBasicInfo.transform.SetParent(mGOBasicInfoAnchor.transform, false);
						mGOBasicInfo.GetComponent<CreatureBasicInfo>().setUp(mSku, false);
					}
					else if (item.name == "Title") {
						mGOTitle = item.gameObject;
					}
					else if (item.name == "SpellsAnchor") {
						// Spells
						GameObject spells = (GameObject)UnityEngine.Object.Instantiate(__getPrefab("UI/Prefabs/Panels/CreatureSpellsPanel"));
						spells.transform.SetParent(item, false);
						mGOSpellAnchor = spells;
					}
					else if (item.name == "TooltipAnchor") {
						mGOTooltipAnchor = item.gameObject;
					}
				}

				// Spells
				if (mGOSpellAnchor != null) {
					// The spells panel is given the base evolution of the creature, not the
					// creature's own SKU.
					CreatureData creature = CreatureManager.Instance.get(mSku);
					string baseSku = CreatureManager.Instance.FindBaseEvolution(creature.Sku);
					mGOSpellAnchor.GetComponent<CreatureSpellsPanel>().setUp(baseSku, mGOTooltipAnchor, null);
				}
			}
		}

		// Translate
		translate();
	}

	/// <summary>
	/// Requires mGOCenterHolder and mGOStatsPanel, which configure creates. Any creature already on
	/// the holder is unset before the new one is placed.
	/// </summary>
	public void 	__addCreatureOnCenter(string _sku) {
		// Remove current creature
		if (mGOCenterHolder.GetComponent<CreatureHolder>().HasCreature) {
			mGOCenterHolder.GetComponent<CreatureHolder>().unSetUp(false);
		}

		// Set up here with Stats
		mGOCenterHolder.GetComponent<CreatureHolder>().setUp(CreatureHolder.eMode.E_CHARACTER_VIEWER_SCREEN, mShowingBars, _sku, null, null, true, CreatureStats.eMode.E_CLASS_ELEMENT, "CharacterViewer");

		// Force right view
		mGOCenterHolder.GetComponent<CreatureHolder>().setCameraLocalPosition(new Vector3(0.0f, 2.1f, -4.19f));
		// The camera position and angles are applied after setUp. The stats panel then reads the
		// SKU back from the holder, so it shows whatever the holder accepted.
		mGOCenterHolder.GetComponent<CreatureHolder>().setCameraLocalEulerAngles(new Vector3(19.84f, 0.0f, 0.0f));

		// Refresh stats data to display the right ones
		mGOStatsPanel.GetComponent<CreatureStatsPanel>().setValues(mGOCenterHolder.GetComponent<CreatureHolder>().Sku, true, IStatBarType.eIncrementType.E_NONE);
	}

	/// <summary>
	/// Placing the creature is put off until the first update after configure has stored a SKU, and
	/// happens only once.
	/// </summary>
	public override void 	update() {
		if (!mAddedFirstCreature) {
			// Set the initial creature to the variable in game manager
			if (mSku != string.Empty && mSku != null) {
				mAddedFirstCreature = true;
				__addCreatureOnCenter(mSku);
			}
		}
	}

	public override void 	translate() {
		// Name
		if (mSku != string.Empty && mGOTitle != null) {
			CreatureData creature = CreatureManager.Instance.get(mSku);
			if (creature != null) {
				mGOTitle.GetComponent<Text>().text = creature.Name;
			}
		}
	}
}
