/*
 * Shows the PVP victory reward popup. configure splits the comma-separated creature skus, builds
 * the reward list from the PVP victory rewards and passes both to the game flow's battle-end
 * action, whose callback __serverDone then creates the XP items and fills the loot layout.
 * Creature and rune rewards are also queued in mRewardsToProcess. update keeps the energy text
 * current and shows the Take button only while no XP item is animating and no avatar level-up is
 * pending. Take or Back sets mTaken and mProcessingRewards; from then on update calls __nextReward
 * while this popup is on top, and each call opens one follow-up state before the popup finally
 * returns to the arena and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupVictoryLootPVP : IPopup {

	/// <summary>
	/// One instantiated creature XP item per shown creature, created in __serverDone and polled by
	/// update for Updating and refreshed by translate.
	/// </summary>
	private List<GameObject> mGOCreatureXPs = null;
	private GameObject mGOAvatarXP = null;
	private GameObject mGOEnergy = null;
	private GameObject mGOButtonTake = null;
	private GameObject mGOMapTitle = null;
	private GameObject mGOLoot = null;
	private GameObject mGOTooltipAnchor = null;

	/// <summary>
	/// Creature and rune rewards waiting for their own reveal screen; __nextReward consumes them
	/// from the front, one per call, and the list stays null when there are none.
	/// </summary>
	List<IProcessedReward> mRewardsToProcess = null;

	/// <summary>
	/// All processed victory rewards built in configure; the XP entries feed the XP bars and the
	/// remaining entries go to the loot layout.
	/// </summary>
	List<IProcessedReward> mRewards = null;
	/// <summary>
	/// Entries of the configure parameter split on commas; entry i is matched to the child named
	/// CreatureXP0 followed by i+1.
	/// </summary>
	string[] mCreatureSkus = null;

	string mMapTitle = null;

	/// <summary>
	/// Set when Take or Back is accepted and cleared only when __nextReward reaches the arena
	/// transition; while true, update keeps stepping through __nextReward and __next ignores
	/// repeated presses.
	/// </summary>
	bool mProcessingRewards = false;
	bool mTaken = false;
	/// <summary>
	/// Raised by the avatar XP item's level-up callback; it hides the Take button and makes the
	/// next __nextReward open the avatar level-up state before any other reward.
	/// </summary>
	bool mAvatarLevelUp = false;

	public override string NavBar {
		get { return string.Empty; }
	}
	
	public override INavBar.eItem[] NavBarComponents {
		get { return null; }
	}

	public override System.Action BackCallback {
		get { return new System.Action( __next ); }
	}

	public override bool IsFullyLoaded {
		get { return true; }
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction {
		get { return ManagerBack.eBackSecondaryAction.E_NONE;	}
	}

	public override void forceClose()
	{}

	/// <summary>
	/// Only the first accepted press starts reward processing, because mProcessingRewards stays
	/// true until the arena transition.
	/// </summary>
	void __next()
	{
		if( mProcessingRewards == false )
		{
			mProcessingRewards = true;
			mTaken = true;
			__nextReward ();
		}
	}
	/// <summary>
	/// Completion callback of the arena state change, so the popup closes only after that state has
	/// been entered.
	/// </summary>
	void __nextDone()
	{
		close();
	}
	void __avatarLevelUp()
	{
		mAvatarLevelUp = true;
	}

	/// <summary>
	/// Applies one creature JSON entry to the local CreatureData: records the gained XP as server
	/// xp minus stored XP, keyed by id (server 350 with stored 200 records 150), and copies
	/// favourite, rank and spell levels. Entries without id or sku, or whose id CreatureManager
	/// does not know, change nothing.
	/// </summary>
	void __setCreature( SimpleJSON.JSONNode _creature, ref Dictionary<string,float> _creatureXPs )
	{
		if (_creature ["id"] != null && _creature ["sku"] != null) {
			// A JSON string node's ToString keeps its quotes, so they are stripped before the id
			// lookup.
			string creatureId = _creature ["id"].ToString ().Replace ("\"", string.Empty);
			CreatureData internalData = CreatureManager.Instance.get (creatureId);
			if (internalData != null) {

				float newXP = _creature ["xp"].AsFloat;
				_creatureXPs.Add(creatureId, newXP - internalData.XP);

				if (_creature ["favourite"] != null) {
					if (_creature ["favourite"].AsBool == true){
						// The favourite flag is only ever set here, never cleared.
						internalData.IsFavorite = true;
					}
				}

				if (_creature ["rank"] != null) {
					internalData.Rank = _creature["rank"].AsInt;
					internalData.RankBase = _creature["rank"].AsInt;
				}

				if (_creature["spells"] != null) {
					// For each spell key, active spells and then passive spells are searched; the
					// first spell with a matching sku in each list takes the level, and a key
					// matching no spell is ignored.
					System.Collections.ArrayList keys = _creature["spells"].AsObject.GetKeys();
					for( int s=0; s<keys.Count; ++s )
					{
						for (int i=0; i<internalData.CountActiveSpells;	++i){
							string key = keys[s].ToString ().Replace ("\"", string.Empty);
							CreatureData.TCreatureSpell spell = internalData.getActiveSpellAt(i);
							if( spell != null && spell.Sku == key )
							{
								int auxLevel = _creature ["spells"] [key].AsInt;
								spell.Level = auxLevel;
								break;
							}
						}


						for (int i=0; i<internalData.CountPassiveSpells;	++i){
							string key = keys[s].ToString ().Replace ("\"", string.Empty);
							CreatureData.TCreatureSpell spell = internalData.getPassiveSpellAt(i);
							if( spell != null && spell.Sku == key )
							{
								int auxLevel = _creature ["spells"] [key].AsInt;
								spell.Level = auxLevel;
								break;
							}
						}
					}
				}
			}
		}
	}

	void __serverDone()
	{
		long totalXP = 0;
		long avatarTotalXP = 0;
		List<string> allSelectedCreatures1 = null;
		// Starts at 1 for the avatar, then adds the selected allies, so two allies give 3 and
		// select the "3elements" layout below.
		int aliveAllies = 1; // + 1 by avatar
		Dictionary<string,float> mCreatureXPs = new Dictionary<string,float>();

		if (ScreenManager.Instance.exists ("UI")) {
			GameObject uiGO = ScreenManager.Instance.enqueue ("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			if (uiGO != null) {
				ScreenUI ui = uiGO.GetComponent<ScreenUI> ();
				if (ui != null) {
					allSelectedCreatures1 = ui.GameScene.SelectedAllies;
					aliveAllies = aliveAllies + allSelectedCreatures1.Count;
				}
			}
		}

		// getXPReward fills totalXP and avatarTotalXP from the rewards given aliveAllies; every
		// selected ally sku is then assigned the same totalXP.
		UIRewardsHelper.getXPReward(mRewards, ref totalXP, ref avatarTotalXP, aliveAllies);
		foreach (string sku in allSelectedCreatures1) {
			mCreatureXPs.Add(sku, totalXP);
		}

		mGOCreatureXPs = new List<GameObject> ();
		
		// Wires the popup's named children and hides every N-elements layout, so only the one
		// matching the party size is shown later. Removing the Take listener before adding it
		// keeps a single __next registration if this runs again.
		Transform[] gameObjectTransforms = gameObject.GetComponentsInChildren<Transform> ();
		foreach (Transform gameObjectTransform in gameObjectTransforms)
		{
			if (gameObjectTransform.name == "ButtonTake"){
				mGOButtonTake = gameObjectTransform.gameObject;
				mGOButtonTake.GetComponent<Button>().onClick.RemoveListener (__next);
				mGOButtonTake.GetComponent<Button>().onClick.AddListener (__next);
			} else if (gameObjectTransform.name == "5elements" || gameObjectTransform.name == "4elements" || gameObjectTransform.name == "3elements" ||gameObjectTransform.name == "2elements"){
				gameObjectTransform.GetComponent<CanvasGroup> ().alpha = 0.0f;
			} else if (gameObjectTransform.name == "AvailableEnergy"){
				Transform[] avaailableEnergyChildren = gameObjectTransform.gameObject.GetComponentsInChildren<Transform>();
				foreach(Transform go in avaailableEnergyChildren){
					if( go.name == "Text"){
						mGOEnergy = go.gameObject;
					}
				}
			} else if( gameObjectTransform.name == "TooltipAnchor"){
				mGOTooltipAnchor = gameObjectTransform.gameObject;
			} else if (gameObjectTransform.name == "LootLayout"){
				mGOLoot = gameObjectTransform.gameObject;
			}
		}

		if (mCreatureSkus != null) {
			
			GameObject itemLayout = null;
			// Layouts exist for 2 to 5 participants; any other count leaves itemLayout null and no
			// XP items are created.
			if( (aliveAllies >= 2) && (aliveAllies <= 5) ){
				gameObjectTransforms = gameObject.GetComponentsInChildren<Transform> ();
				foreach (Transform gameObjectTransform in gameObjectTransforms)
				{
					if (gameObjectTransform.name == (aliveAllies).ToString() + "elements"){
						itemLayout = gameObjectTransform.gameObject;
						break;
					}
				}
			}

			if( itemLayout != null ){
				itemLayout.GetComponent<CanvasGroup> ().alpha = 1.0f;
				
				Transform[] xpLayoutTransforms = itemLayout.GetComponentsInChildren<Transform> ();
				foreach (Transform xpLayoutTransform in xpLayoutTransforms)
				{
					// The AvatarXP slot gets the avatar item with avatarTotalXP and
					// __avatarLevelUp as its level-up callback.
					if (xpLayoutTransform.name == "AvatarXP")
					{
						mGOAvatarXP = GameObject.Instantiate (__getPrefab("UI/Popups/PopupVictoryLoot & PopupDefeatLoot Items/PopupVictoryDefeatLootAvatarXP", true)) as GameObject;
						mGOAvatarXP.transform.SetParent( xpLayoutTransform, false );
						mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>().setUp( true, avatarTotalXP, __avatarLevelUp );
					}
					else if (xpLayoutTransform.name.IndexOf ("CreatureXP0") == 0) {
						for (int i=0; i<mCreatureSkus.Length; ++i)
						{
							if (xpLayoutTransform.name == "CreatureXP0" + (i+1).ToString () && mCreatureSkus[i] != null)
							{
								CreatureData creature = CreatureManager.Instance.get (mCreatureSkus[i]);
								if (creature != null)
								{
									mGOCreatureXPs.Add (GameObject.Instantiate (__getPrefab("UI/Popups/PopupVictoryLoot & PopupDefeatLoot Items/PopupVictoryDefeatLootCreatureXP", true)) as GameObject);
									mGOCreatureXPs[mGOCreatureXPs.Count-1].transform.SetParent( xpLayoutTransform, false );
									
									float XP = 0.0f;
									if (mCreatureXPs.ContainsKey(mCreatureSkus[i])){
										XP = mCreatureXPs[mCreatureSkus[i]];
									}
									mGOCreatureXPs[mGOCreatureXPs.Count-1].GetComponent<PopupVictoryDefeatLootCreaureXP>().setUp( true, mCreatureSkus[i], XP  );
								}
							}
						}
					}
				}
			}
		}

		// The four XP reward types are already shown in the XP items, so only the other rewards
		// are passed to the loot layout.
		List<IProcessedReward> filteredRewards = new List<IProcessedReward> ();
		foreach (IProcessedReward reward in mRewards) {
			if (reward.Type != IUIReward.eRewardType.E_XP && reward.Type != IUIReward.eRewardType.E_XP_AVATAR && reward.Type != IUIReward.eRewardType.E_XP_VICTORY && reward.Type != IUIReward.eRewardType.E_XP_WAVE)
				filteredRewards.Add( reward );
		}

		if (mGOLoot != null) {
			UIRewardsHelper.addLoot (filteredRewards, mGOLoot);
		}
	}

	public override void configure(string _params = "")
	{
		// An empty parameter still yields one empty entry, not an empty array.
		mCreatureSkus = _params.Split(',');

		if (ScreenManager.Instance.exists ("UI")) {
			GameObject uiGO = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			if( uiGO != null )
			{
				ScreenUI ui = uiGO.GetComponent<ScreenUI>();
				if( ui != null )
				{
					if( ui.GameScene != null )
					{
						if( ui.GameScene.CurrentSceneConfig != null )
						{
							// The reward chain runs only when the UI screen, its GameScene, the
							// current scene config, the PVP level and the PVP difficulty level all
							// exist; otherwise mRewards is not built here and no battle-end action
							// is queued.
							RandomMD5.Instance.cleanDebugRolls();
							mRewards = UIRewardsHelper.getRewardsDict (PVPManager.Instance.Rewards.VictoryRewards, IUIReward.eVictoryType.E_BOTH, 1, 1);
							if( LevelManager.Instance.existsLevel(PVPManager.LEVEL_SKU) && LevelManager.Instance.existsDifficultyLevel(PVPManager.DIFFICULTY_LEVEL_SKU) )
							{
								LevelManager.TDifficultyLevel difficultyLevel = LevelManager.Instance.getDifficultyLevel (PVPManager.DIFFICULTY_LEVEL_SKU);
								LevelManager.TLevel level = LevelManager.Instance.getLevel(PVPManager.LEVEL_SKU);
								if( difficultyLevel != null && level != null )
								{
									mMapTitle = level.Name;

									// The difficulty level is marked played before the battle-end
									// action is queued.
									difficultyLevel.Played = true;

									// __serverDone is passed as the callback, so the XP items and
									// loot appear only after this action completes.
									ManagerGameFlow.getThis().addActionPVPBattleEnd( true, PVPManager.Instance.Rewards.RewardsSku, mRewards, mCreatureSkus, __serverDone, ui.GameScene.IsPVPAutoBattle);
								}
							}
						}
					}
				}
			}
		}

		// The Text child of LevelName is kept so translate can show the map title.
		Transform[] gameObjectTransforms = gameObject.GetComponentsInChildren<Transform> ();
		foreach (Transform gameObjectTransform in gameObjectTransforms)
		{
			if (gameObjectTransform.name == "LevelName"){
				Transform[] levelNameChildren = gameObjectTransform.gameObject.GetComponentsInChildren<Transform> ();
				foreach (Transform xpLayoutTransform in levelNameChildren) {
					if (xpLayoutTransform.name == "Text") {
						mGOMapTitle = xpLayoutTransform.gameObject;
					}
				}
			}
		}

		// Only creature and rune rewards need a dedicated reveal screen after Take.
		foreach (IProcessedReward reward in mRewards) {
			if (reward.Type == IUIReward.eRewardType.E_CREATURE || reward.Type == IUIReward.eRewardType.E_RUNE) {
				if (mRewardsToProcess == null)
					mRewardsToProcess = new List<IProcessedReward> ();
				mRewardsToProcess.Add( reward );
			}
		}



		// At this point no XP items exist yet, so translate can only set the map title.
		translate();
	}

	public override void update()
	{
		if( mGOEnergy != null )
		{
			mGOEnergy.GetComponent<Text> ().text = PlayerProfile.Instance.getCurrency (Currency.eType.E_ENERGY).ToString ();
		}


		// Once taken, the button stays locked; before that it is hidden and non-interactable while
		// any XP item reports Updating or an avatar level-up is pending.
		if (mGOButtonTake != null){
			if (mTaken){
				mGOButtonTake.GetComponent<CanvasGroup> ().interactable = false;
			} else {
				bool updating = false;
				if (mGOAvatarXP != null) {
					updating |= mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP> ().Updating;
				}

				if (updating == false && mGOCreatureXPs != null){
					foreach (GameObject go in mGOCreatureXPs) {
						updating |= go.GetComponent<PopupVictoryDefeatLootCreaureXP> ().Updating;
					}
				}

				updating |= mAvatarLevelUp;

				if (updating == false){
					mGOButtonTake.GetComponent<CanvasGroup> ().alpha = 1.0f;
					mGOButtonTake.GetComponent<CanvasGroup> ().interactable = true;
				} else {
					mGOButtonTake.GetComponent<CanvasGroup> ().alpha = 0.0f;
					mGOButtonTake.GetComponent<CanvasGroup> ().interactable = false;
				}
			}
		}


		// Stepping only while this popup is on top means each follow-up state is opened after the
		// previous one has closed and this popup is on top again.
		if (mAvatarLevelUp || mProcessingRewards) {
			if (UIManager.Instance.isPopupOnTop (gameObject)) {
				__nextReward();
			}
		}
	}

	/// <summary>
	/// Handles one step per call in priority order: pending avatar level-up, then the front
	/// creature or rune reward, then the arena transition.
	/// </summary>
	void __nextReward()
	{
		if (mAvatarLevelUp) {
			ManagerGameFlow.getThis().changeState(
				ManagerGameFlow.eGameState.E_AVATAR_LEVEL_UP,
				null,
				PopupAvatarLevelUp.eComesFrom.E_VICTORY.ToString(),
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty
				);
			mAvatarLevelUp = false;
			return;
		}

		if (mRewardsToProcess != null && mRewardsToProcess.Count > 0){
			string sku = string.Empty;

			if (mRewardsToProcess[0].Type == IUIReward.eRewardType.E_CREATURE){
				TProcessedRewardCreature reward = (TProcessedRewardCreature)mRewardsToProcess[0];
				sku = reward.Sku;

				// The reveal state opens only when the sku exists in the base definitions; its
				// parameter is the sku followed by all creature skus, e.g. "c9,c1,c2". An unknown
				// sku falls through to the arena transition with its entry still in the list.
				if (CreatureManager.Instance.existsInBase(sku)){
					ManagerGameFlow.getThis().changeState(
						ManagerGameFlow.eGameState.E_NEW_CREATURE,
						null,
						sku + "," + string.Join(",", mCreatureSkus)
						);
					mRewardsToProcess.RemoveAt( 0 );
					return;
				}
			}

			if (mRewardsToProcess[0].Type == IUIReward.eRewardType.E_RUNE){
				TProcessedRewardRune reward = (TProcessedRewardRune)mRewardsToProcess[0];
				sku = reward.Sku;

				if (RuneManager.Instance.existsInBase(sku)){
					ManagerGameFlow.getThis().changeState(
						ManagerGameFlow.eGameState.E_NEW_RUNE,
						null,
						sku + "," + string.Join(",", mCreatureSkus)
						);
					mRewardsToProcess.RemoveAt( 0 );
					return;
				}
			}
		}

		// Nothing is left to show, so processing is cleared to stop update from calling here, and
		// __nextDone closes the popup once the arena state is reached.
		mProcessingRewards = false;
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_ARENA, __nextDone);
	}

	public override void setAction(string _text){}

	public override void setTitle(string _title){}

	/// <summary>
	/// Refreshes the XP items' text and sets the map title by using mMapTitle as the translation
	/// key.
	/// </summary>
	public override void translate()
	{
		if (mGOCreatureXPs != null){
			foreach (GameObject go in mGOCreatureXPs){
				if (go != null && go.GetComponent<PopupVictoryDefeatLootCreaureXP>())
				{
					go.GetComponent<PopupVictoryDefeatLootCreaureXP>().translate();
				}
			}
		}
		if (mGOAvatarXP != null && mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP> () != null) {
			mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>().translate();
		}

		if (mGOMapTitle != null) {
			mGOMapTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mMapTitle);
		}
	}
}
