/*
 * Shows a newly obtained creature. configure reads a comma-separated parameter whose first entry
 * is the creature sku and whose last entry names an eMode, then finds named children and fills the
 * name, 3D model, stats, rank, basic info, spells and house art. IsFullyLoaded waits for the 3D
 * anchor's scene. Continue or Back returns either to the victory state, passing the remaining skus
 * back, or to the gatcha state, whose screen is reset before this one closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenNewCreature : IScreen {

	public enum eMode
	{
		E_VICTORY_POPUP,
		E_GATCHA_PACK
	}

	GameObject mGOCreatureName = null;
	GameObject mGOCreatureAnchor = null;
	GameObject mGOTitle = null;
	GameObject mGOStatsPanelAnchor = null;
	GameObject mGOStatsPanel = null;
	GameObject mGOBasicInfoAnchor = null;
	GameObject mGOBasicInfo = null;

	GameObject mGOHouse = null;
	GameObject mGOHouseIcon = null;
	GameObject mGOHouseArt = null;

	GameObject mGOSpellsAnchor = null;
	GameObject mGOSpellsTooltipAnchor = null;

	/// <summary>
	/// Sku of the shown creature, taken from the first parameter entry.
	/// </summary>
	string mSku = null;
	/// <summary>
	/// In victory mode, the entries between the sku and the mode, rejoined with commas and passed
	/// back to the victory state; stays empty in gatcha mode.
	/// </summary>
	string mSkus = string.Empty;
	/// <summary>
	/// Kept when the last parameter entry matches neither mode name.
	/// </summary>
	eMode mMode = eMode.E_VICTORY_POPUP;

	public override string NavBar {
		get { return string.Empty; }
	}
	
	public override INavBar.eItem[] LeftNavBarComponents {
		get { return null; }
	}
	
	public override INavBar.eItem[] RightNavBarComponents {
		get { return null; }
	}
	
	public override System.Action BackCallback {
		get { return new System.Action( __continue ); }
	}
	
	public override bool IsFullyLoaded {
		// Stays false until configure has created the anchor, which happens only for a creature
		// known to CreatureManager.
		get { return mGOCreatureAnchor != null && mGOCreatureAnchor.GetComponent<ScreenNewCreatureCreatureAnchor>().IsFullyLoaded == true; }
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction {
		get { return ManagerBack.eBackSecondaryAction.E_NONE;	}
	}

	/// <summary>
	/// Looks up the creature's house; the icon is loaded by the house Icon and the art by appending
	/// the house Name to "house-logo-". A creature without a house sku or with an unknown house
	/// changes nothing.
	/// </summary>
	void __setHouseIcon()
	{
		CreatureData creature = CreatureManager.Instance.get (mSku);
		if (creature != null && !string.IsNullOrEmpty (creature.MagicHouseSku)) {
			MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouse (creature.MagicHouseSku);
			if (magicHouse != null) {
				if (mGOHouseIcon != null) {
					mGOHouseIcon.gameObject.GetComponent<RawImage> ().texture = Resources.Load<Texture> ("UI/Assets/Buttons/Icons/" + magicHouse.Icon);
				}

				if (mGOHouseArt != null) {
					mGOHouseArt.gameObject.GetComponent<RawImage> ().texture = Resources.Load<Texture> ("UI/Assets/Avatar and Magic Houses/Magic Houses Art/house-logo-" + magicHouse.Name);
				}
			}
		}
	}

	void __setSpells()
	{
		if (mGOSpellsAnchor != null && mGOSpellsAnchor.GetComponent<CreatureSpellsPanel>() != null) {
			mGOSpellsAnchor.GetComponent<CreatureSpellsPanel>().setUp( mSku, mGOSpellsTooltipAnchor, null );
		}
	}

	/// <summary>
	/// Each mode returns to its own state with __continueDone as completion callback.
	/// </summary>
	void __continue()
	{
		switch (mMode) {
		case eMode.E_VICTORY_POPUP:
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_VICTORY, __continueDone, mSkus);
			break;
		case eMode.E_GATCHA_PACK:
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GATCHA, __continueDone);
			break;
		}
	}

	/// <summary>
	/// In gatcha mode the gatcha screen, when it exists, is reset before this screen closes.
	/// </summary>
	public void __continueDone()
	{
		if (mMode == eMode.E_GATCHA_PACK && ScreenManager.Instance.exists ("Gatcha") ) {
			ScreenManager.Instance.enqueue ("Gatcha", string.Empty, UIManager.eUILayer.E_NORMAL_UI).GetComponent<ScreenGatcha> ().reset ();
		}
		close ();
	}

	/// <summary>
	/// Example: "c7,c1,c2,E_VICTORY_POPUP" gives mSku "c7", mSkus "c1,c2" and victory mode, while
	/// "c7,E_GATCHA_PACK" gives gatcha mode. Fewer than two entries configure nothing, and a last
	/// entry matching neither mode keeps the default mode with empty mSkus.
	/// </summary>
	public override void configure(string _params = "")
	{
		if (_params.Length > 0) {
			string[] splittedParams = _params.Split (',');
			if (splittedParams.Length >= 2) {
				mSku = splittedParams [0];
				if (splittedParams [splittedParams.Length - 1] == eMode.E_GATCHA_PACK.ToString ()) {
					mMode = eMode.E_GATCHA_PACK;
				} else if (splittedParams [splittedParams.Length - 1] == eMode.E_VICTORY_POPUP.ToString ()) {
					mMode = eMode.E_VICTORY_POPUP;

					mSku = splittedParams [0];
					for (int i = 1; i < splittedParams.Length - 1; ++i) {
						if (mSkus.Length != 0)
							mSkus += ",";
						mSkus += splittedParams [i];
					}
				}
				
				
				// The creature is looked up from the first entry; for an unknown sku no child is
				// set up, so IsFullyLoaded stays false.
				CreatureData creature = CreatureManager.Instance.get (splittedParams [0]);
				if (creature != null) {
					Transform[] gameObjectTransforms = gameObject.GetComponentsInChildren<Transform> ();
					foreach (Transform gameObjectTransform in gameObjectTransforms) {
						if (gameObjectTransform.name == "CreatureName") {
							mGOCreatureName = gameObjectTransform.gameObject;
							mGOCreatureName.GetComponent<Text> ().text = creature.Name;
						} else if (gameObjectTransform.name == "CreatureAnchor") {
							mGOCreatureAnchor = GameObject.Instantiate (__getPrefab ("UI/Screens/ScreenNewCreature Items/ScreenNewCreatureCreatureAnchor", true)) as GameObject;
							mGOCreatureAnchor.transform.SetParent (gameObjectTransform, false);
							mGOCreatureAnchor.GetComponent<ScreenNewCreatureCreatureAnchor> ().setUp (mSku);
						} else if (gameObjectTransform.name == "ButtonContinue") {
							gameObjectTransform.GetComponent<Button> ().onClick.AddListener (__continue);
						} else if (gameObjectTransform.name == "NewItemFeedback") {
							mGOTitle = gameObjectTransform.gameObject;
							// Plays the "Completed" trigger on the title feedback.
							UIUtils.uiTrigger ("Completed", mGOTitle);
						} else if (gameObjectTransform.name == "CreatureBasicMainStatsAnchor") {
							mGOStatsPanelAnchor = gameObjectTransform.gameObject;

							mGOStatsPanel = GameObject.Instantiate (__getPrefab ("UI/Prefabs/Panels/CreatureStatsPanel", true)) as GameObject;
							mGOStatsPanel.transform.SetParent (mGOStatsPanelAnchor.transform, false);
							
							// The stats panel is set up with eight single stat bars and filled
							// from mSku with no increment display.
							mGOStatsPanel.GetComponent<CreatureStatsPanel> ().setUp (false, 92f, new IStatBarType[]{ new StatBarTypeLife (IStatBarType.eStatBarType.E_SINGLE), new StatBarTypeAttack (IStatBarType.eStatBarType.E_SINGLE), new StatBarTypeDefense (IStatBarType.eStatBarType.E_SINGLE), new StatBarTypeSpeed (IStatBarType.eStatBarType.E_SINGLE), new StatBarTypeCriticalProbability (IStatBarType.eStatBarType.E_SINGLE), new StatBarTypeCriticalDamage (IStatBarType.eStatBarType.E_SINGLE), new StatBarTypeAccuracy (IStatBarType.eStatBarType.E_SINGLE), new StatBarTypeResistance (IStatBarType.eStatBarType.E_SINGLE) });
							mGOStatsPanel.GetComponent<CreatureStatsPanel> ().setValues (mSku, true, IStatBarType.eIncrementType.E_NONE);
						} else if (gameObjectTransform.name == "CreatureSpellsPanel"){
							mGOSpellsAnchor = gameObjectTransform.gameObject;
						} else if (gameObjectTransform.name == "SpellsTooltipAnchor"){
							mGOSpellsTooltipAnchor = gameObjectTransform.gameObject;
						}else if (gameObjectTransform.name == "RankAnchor") {

							GameObject goNew = (GameObject)GameObject.Instantiate(Resources.Load ("UI/Prefabs/Screens & Popups/Rank") );
							goNew.transform.SetParent( gameObjectTransform, false);
							goNew.GetComponent<Rank>().setUp (creature.Rank);
						} else if (gameObjectTransform.name == "BasicInfo"){
							gameObjectTransform.GetComponent<CreatureBasicInfo>().setUp(mSku, false);
						} else if( gameObjectTransform.name == "HouseName"){
							mGOHouse = gameObjectTransform.gameObject;
						} else if( gameObjectTransform.name == "HouseIcon"){
							mGOHouseIcon = gameObjectTransform.gameObject;
						} else if( gameObjectTransform.name == "HouseArt"){
							mGOHouseArt = gameObjectTransform.gameObject;
						}
					}

					// Run after the loop, because the house and spell anchors are found during it
					// in whatever order the children appear.
					__setHouseIcon ();
					__setSpells ();
				}
			}
		}
	}

	public override void update()
	{
		
	}

	/// <summary>
	/// Sets the house name text, or the key "TID_NO_HOUSE" when the house is unknown; with an
	/// unknown creature or no HouseName child nothing changes.
	/// </summary>
	public override void translate()
	{
		CreatureData creature = CreatureManager.Instance.get (mSku);
		if (creature != null){
			if( mGOHouse != null )
			{
				MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouse (creature.MagicHouseSku);
				if (magicHouse != null) {
					mGOHouse.GetComponent<Text> ().text = magicHouse.Name;
				} else {
					mGOHouse.GetComponent<Text> ().text = "TID_NO_HOUSE";
				}
			}	
		}
	}
}
