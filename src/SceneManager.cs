/*
 * Holds the shared state of the battle scene, its setup and its teardown. That covers the nested
 * trigger and simulation types, the fields the other parts of Scene read and write, the
 * constructor and properties, reward rolls from the level's reward string, anchor creation for
 * each team, and level loading and destruction. Loading first builds the scene config, which fills
 * mEnemiesMgr, mGOObject and the enemy avatar through ref parameters. __LoadLevel then places the
 * enemies, creates the ally avatar and allies, and starts idle animations. destroy releases these
 * objects again in one pass.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public partial class Scene
{
	/// <summary>
	/// One pending passive-spell launch: the condition to test and the creatures whose passives
	/// still have to be tried, front first.
	/// </summary>
	private class TTrigger
	{
		public Spell.eLaunchCondition	launchCondition;
		public List<Creature>			launchers = new List<Creature>();
	}

	/// <summary>
	/// Queue used by the E_PERFORM_PASSIVE_TRIGGER state. Once every trigger has been used up, the
	/// state machine moves to nextState.
	/// </summary>
	private class TPassiveTriggerInfo
	{
		public Scene.eGameState		nextState;
	    public List<Scene.TTrigger> triggers = new List<Scene.TTrigger>();
	};

	
	/// <summary>
	/// Counts results across repeated simulated fights. IsSimulator is true whenever an instance is
	/// set.
	/// </summary>
	public class SceneSimulationData
	{
		public SceneSimulationData(int numIterations)
		{
			mNumIterations = numIterations;
		}

		public void					addResult(bool victory)	{ mCurrentIteration++; if (victory)	mNumVictories++; }
		/// <summary>
		/// Zero iterations give 0 instead of dividing by zero. For example, 3 wins out of 4 runs
		/// give 0.75, a fraction rather than a percentage.
		/// </summary>
		public float				getVictoryPercent()		{ return mCurrentIteration == 0 ? 0 : (float)((float)mNumVictories / (float)mCurrentIteration); }
		public int					CurrentIteration		{ get { return mCurrentIteration; } }
		public int					TotalIterations			{ get { return mNumIterations; } }
		/// <summary>
		/// Because the test is &gt;=, a total of 0 or less counts as done from the start.
		/// </summary>
		public bool					areAllIterationsDone()	{ return mCurrentIteration >= mNumIterations; }

		private int					mNumIterations;
		private int					mNumVictories;
		private	int					mCurrentIteration;
	}
	
	private GameObject 				mGOFPSs;
	private GameObject 				mGOUI;
	private GameObject 				mGOTappedEnemy;
	private GameObject 				mGOTappedAlly;
	private GameObject 				mGOAllySelected;
	private GameObject 				mGOEnemySelected;
	private GameObject 				mGOEnemiesAnchor;
	private GameObject 				mGOAlliesAnchor;
	private GameObject 				mGOSelectedEnemyAutoMode;
	private GameObject 				mGOAllyAvatar;
	private GameObject 				mGOEnemyAvatar;
	private GameObject 				mGOObject;
	private GameObject 				mGOCameraShake;
	private GameObject 				mGOEffectsPreviewer;
	private GameObject 				mGOEffectsPreviewerCamera;

	private SceneConfig 			mSceneConfig;
	/// <summary>
	/// Backing field for the mCurrentState property. Assign through the property so the state timer
	/// restarts on each change.
	/// </summary>
	private	eGameState				_mCurrentState;
	private Creature 				mNextAttacker;
	private Creature 				mNextAlly;
	private Creature 				mNextTarget;
	private int 					mNextSpellIdx;
	/// <summary>
	/// Reused for every batch of triggers. Its list is cleared before each new batch is queued.
	/// </summary>
	private TPassiveTriggerInfo		mPassiveTriggerInfo = new TPassiveTriggerInfo();

	/// <summary>
	/// The SKUs the battle started with. restart and restartCurrentWave rebuild the same allies
	/// from this list.
	/// </summary>
	private List<string>				mSelectedAllies;

	private CharactersManager		mAlliesMgr;
	private CharactersManager		mEnemiesMgr;

	private VisualFXManager			mCharacterFXManager = new VisualFXManager();
	private TransitionsManager		mTXMgr = new TransitionsManager();
	private Crono 					mCrono;
	/// <summary>
	/// Restarted by the mCurrentState setter, so its time measures how long the current state has
	/// lasted. The funny-idle and outtro delays read it.
	/// </summary>
	private ICrono					mCurrentStateChrono = ICrono.newCrono(0, ICrono.eType.E_FIXED);

	/// <summary>
	/// Boss or miniboss flag of the wave last loaded by nextWave. nextWave keeps it to compare the
	/// previous wave with the new one when choosing the boss-in or boss-out camera.
	/// </summary>
	private bool					mIsCurrentWaveBossWave;

	private CreatureSort			mCreatureSort;

	private SceneSimulationData		mSimulationData;

	private bool					mIsPerformanceTest;

	private bool					mIsPVPAutoBattle;
	private bool					mIsPVPBattle;

	// FLAGS
	private bool					mCurrentWaveFromRestart;
	/// <summary>
	/// Cleared after an avatar spell and set again after a creature spell, a restart or a wave
	/// change. E_DO_ATTACK ticks the attacker's cooldowns only while it is set.
	/// </summary>
	private bool					mCanUpdateCooldownSpells;
	private	SummonAnimation			mAlliesSummonAnimation;
	private SummonAnimation			mEnemiesSummonAnimation;

	/// <summary>
	/// Multiplier reapplied to both managers whenever they are rebuilt; see
	/// setTimeForCharacterActions.
	/// </summary>
	private float					m_fCharacterActionsMultiplier = 1.0f;

	public Scene()
	{
		SceneOptimiser.SharedInstance.Initialise(true);
		mCurrentState = Scene.eGameState.E_WAITING_TO_LOAD;
		// The UI screen is opened only if it is registered, so mGOUI may stay null. The guard in
		// update then keeps the turn loop from running.
		if (ScreenManager.Instance.exists("UI"))
		{
			mGOUI = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
		}
		// Assigning true creates the persistent ally selection circle right away.
		AllySelectedCircleVisible = true;
		mCreatureSort = new CreatureSort();
		QualitySettingsManager.SharedInstance.SetEnabledSubCameras(true);
	}

	private eGameState mCurrentState
	{
		get { return _mCurrentState; }
		set
		{
			if (value != _mCurrentState)
			{
				// Only a real change restarts the timer with MAX_FUNNY_IDLE_TIME (10). Assigning
				// the same state again leaves the elapsed time as it is.
				mCurrentStateChrono.reset(MAX_FUNNY_IDLE_TIME);
			}
			_mCurrentState = value;
		}
	}

	#region PROPERTIES
	private bool IsSimulator						{ get { return mSimulationData != null; } }
	public SceneConfig CurrentSceneConfig			{ get { return mSceneConfig; } }
	public string Rewards							{ get { return mSceneConfig != null ? mSceneConfig.Rewards : string.Empty; } }
	public string RewardsInstant					{ get { return mSceneConfig != null ? mSceneConfig.RewardsInstant : string.Empty; } }
	public string LevelSku							{ get { return mSceneConfig != null ? mSceneConfig.LevelSku : string.Empty; } }
	public string DifficultyLevelSku				{ get { return mSceneConfig != null ? mSceneConfig.DifficultyLevelSku : string.Empty; } }
	public bool IsSpecialDungeon					{ get { return SpecialDungeonManager.Instance.existsDifficultyLevel (DifficultyLevelSku); } }
	public int AvailableSwaps						{ get { return mSceneConfig != null ? mSceneConfig.NumSwaps : 0; } }
	public int MaxSwaps								{ get { return mSceneConfig != null ? mSceneConfig.MaxSwaps : 0; } }

	/// <summary>
	/// With no manager these return a new empty list on each call, so adding to that list has no
	/// effect on the scene.
	/// </summary>
	public List<GameObject> Allies					{ get { return mAlliesMgr != null ? mAlliesMgr.Creatures : new List<GameObject>(); }}
	public GameObject AllyAvatar					{ get { return mGOAllyAvatar; } }
	public List<GameObject> Enemies					{ get { return mEnemiesMgr != null ? mEnemiesMgr.Creatures : new List<GameObject>(); }}
	public GameObject EnemyAvatar					{ get { return mGOEnemyAvatar; } }
	public int CountAllies							{ get { return mAlliesMgr != null ? Allies.Count : 0; } }
	public int CountEnemies							{ get { return mEnemiesMgr != null ? Enemies.Count : 0; } }
	public int CountAliveAllies						{ get { return mAlliesMgr != null ? mAlliesMgr.NumAlive : 0; } }
	public int CountAliveEnemies					{ get { return mEnemiesMgr != null ? mEnemiesMgr.NumAlive : 0; } }
	/// <summary>
	/// Counts living creatures only when both managers exist. With either one missing, the total is
	/// 0.
	/// </summary>
	public int CountAlive							{ get { return mEnemiesMgr != null && mAlliesMgr != null ? mEnemiesMgr.NumAlive + mAlliesMgr.NumAlive : 0; }}
	/// <summary>
	/// With no ally manager, the player counts as alive.
	/// </summary>
	public bool IsPlayerAlive						{ get { return mAlliesMgr != null ? mAlliesMgr.AreAlive : true; }}
	public bool CreaturesUpdating 					{ get { return AlliesUpdating || EnemiesUpdating; } }
	public GameObject SelectedEnemyAutoMode 		{ get { return mGOSelectedEnemyAutoMode; } }

	public float SpeedDecrementAfterAttack 			{ get { return mSceneConfig != null ? mSceneConfig.SpeedDecrementAfterAttack : 0; } }
	public int CurrentBattlePosition				{ get { return mSceneConfig != null ? mSceneConfig.CurrentScenario.CurrentBattlePosition : -1; } }
	public Vector3 AvatarPosition 					{ get { return mGOAllyAvatar != null ? mGOAllyAvatar.transform.position : Vector3.zero;} }
	public List<string> SelectedAllies 				{ get { return mSelectedAllies; } }

	public bool IsPVPAutoBattle						{ get { return mIsPVPAutoBattle; } }
	public bool IsPVPBattle							{ get { return mIsPVPBattle; } }

	public bool AlliesUpdating														// Returns true if any of the Character is updatating
	{ 
		get { 
			// A manager still counts as updating while its life bars are animating. The avatar's
			// own flag is ORed in when an avatar is present.
			bool updatingAllies =	mAlliesMgr != null ? mAlliesMgr.Updating || !mAlliesMgr.LifeBarsFinishedUpdating : false; 
			if(mGOAllyAvatar != null && mGOAllyAvatar.GetComponent<Avatar>() != null)
			{
				updatingAllies |= mGOAllyAvatar.GetComponent<Avatar>().Updating;
			}
			return updatingAllies;
		}
	}
	public bool EnemiesUpdating 													// Returns true if any of the Character is updatating
	{ 
		get { 
			bool updatingEnemies =	mEnemiesMgr != null ? mEnemiesMgr.Updating || !mEnemiesMgr.LifeBarsFinishedUpdating : false; 
			if(mGOEnemyAvatar != null && mGOEnemyAvatar.GetComponent<Avatar>() != null)
			{
				updatingEnemies |= mGOEnemyAvatar.GetComponent<Avatar>().Updating; 
			}
			return updatingEnemies;
		}
	}

	public bool FPSVisible 
	{
		set 
		{
			// Opens the stats screen on the debug layer only when none is held. Setting false
			// closes the screen that is held.
			if (mGOFPSs == null && value)
			{
				mGOFPSs = ScreenManager.Instance.enqueue("InGameStats", string.Empty, UIManager.eUILayer.E_DEBUG_UI);
			}
			else if(mGOFPSs != null && !value)
			{
				mGOFPSs.GetComponent<IScreen>().close();
			}
		}
	}
	public bool AllySelectedCircleVisible
	{
		set 
		{
			if (value) 
			{
				if (mGOAllySelected == null)
				{
					// Created once and made persistent through GameLoop. Setting false destroys it
					// and clears the field, so the next true builds a new one.
					mGOAllySelected = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/InGame/CreatureSelection"));
					GameLoop.getThis().makeObjectPersistent(mGOAllySelected);
				}
			} 
			else if (mGOAllySelected != null)
			{
				UnityEngine.Object.Destroy(mGOAllySelected);
				mGOAllySelected = null;
			}
		}
	}

	public bool EnemySelectedCircleVisible
	{
		set 
		{
			if (value) 
			{
				if (mGOEnemySelected == null)
				{
					mGOEnemySelected = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/InGame/CreatureSelection"));
					GameLoop.getThis().makeObjectPersistent(mGOEnemySelected);
				}
			} 
			else if (mGOEnemySelected != null)
			{
				UnityEngine.Object.Destroy(mGOEnemySelected);
				mGOEnemySelected = null;
			}
		}
	}
	
	public bool IsSpellSelected							{ get { return mGOUI.GetComponent<ScreenUI>().Selected >= 0;} }							// returns true if a spell is selected
	public int GetSpellSelected							{ get { return mGOUI.GetComponent<ScreenUI>().Selected;} }								// gets the spell selected, or -1 if none is selected
	public bool IsAvatarSpellSelected					{ get { return mGOUI.GetComponent<ScreenUI>().AvatarEnabled; } }							// returns true if the selected spell (if any) belongs to the avatar
	public bool IsBossWave								{ 																				// returns true if there is a boss wave
		get 
		{ 
			if (mEnemiesMgr != null)
			{
				List<GameObject> enemies = Enemies;
				for(int i = 0; i < enemies.Count; i++)
				{
					// The first boss found ends the scan. A wave with no Creature components gives
					// false.
					if (enemies[i].GetComponent<Creature>() != null && enemies[i].GetComponent<Creature>().IsBoss)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
	public bool IsBossOrMiniBossWave					{ 																				// returns true if there is a boss or miniboss wave
		get 
		{ 
			if (mEnemiesMgr != null)
			{
				List<GameObject> enemies = Enemies;
				for(int i = 0; i < enemies.Count; i++)
				{
					if (enemies[i].GetComponent<Creature>() != null)
					{
						if (enemies[i].GetComponent<Creature>().IsBoss || enemies[i].GetComponent<Creature>().IsMiniBoss) 
						{
							return true;
						}
					}
				}
			}
			return false;
		}
	}
	public Creature GetBossCreature						()																				// returns the boss creature, if any
	{ 																				
		if (mEnemiesMgr != null) 
		{
			List<GameObject> enemies = Enemies;
			for (int i = 0; i < enemies.Count; i++) 
			{
				if (enemies [i].GetComponent<Creature> () != null && enemies [i].GetComponent<Creature> ().IsBoss) {
					return enemies [i].GetComponent<Creature> ();
				}
			}
		}
		return null;
	}
	public bool CanPerformActionByGameState				{ 
		get {
			// An open tutorial dialog, battle settings popup or exit confirmation blocks both the
			// enemy AI turn and spell selection in update.
			if (UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_TUTORIAL_UI).GetComponentInChildren<TutorialDialog>() != null)
			{
				return false;
			}

			if (PopupManager.Instance.exists("SettingsBattle"))
			{
				return false;
			}

			if (PopupManager.Instance.exists("DialogConfirmBattleExit"))
			{
				return false;
			}

			return true;
		}
	}
	#endregion

	#region Rewards
	/// <summary>
	/// Scans the ';'-separated reward string for the first well-formed 'xpVictory' or 'xpDefeat'
	/// entry, chosen by _asVictory, in the form key:amount,probability. For 'xpVictory:50,30' it
	/// rolls a number in [0, 100] and adds xpVictory = "50" when the roll is 30 or less. The method
	/// then returns, so later entries for the same key are ignored.
	/// </summary>
	private void __getXP(ref Dictionary<string, string> _rewards, string _params, bool _asVictory)
	{
		string[] split = _params.Split(';');
		foreach (string pair in split)
		{
			string[] attribute = pair.Split(':');
			if (attribute.Length != 2)
				continue;

			// && binds tighter than ||, so every key except the one matching the outcome is
			// skipped.
			if (_asVictory && attribute[0] != "xpVictory" || !_asVictory && attribute[0] != "xpDefeat")
			{
				continue;
			}

			string[] probabilityAndValue = attribute[1].Split(',');
			if (probabilityAndValue.Length != 2)
				continue;

			// float.Parse reads the data's decimal point in any locale and throws on malformed text.
			float probability = float.Parse (probabilityAndValue[1], System.Globalization.CultureInfo.InvariantCulture);
			float rand = UnityEngine.Random.Range (0.0f, 100.0f);		// We still use 0-100 for non-haves
			
			// Unity's float Random.Range includes both ends, so a probability of 100 always passes
			// and a probability of 0 passes only on a roll of exactly 0.
			if (rand <= probability) 
			{
				_rewards.Add (attribute[0], probabilityAndValue[0]);
			}
			
			return;
		}
	}

	private void __getNewRuneSku(ref Dictionary<string, string> _rewards, string _params, bool _asVictory)
	{
		// Runes, creatures, evolve items, hard currency and energy are rolled only on victory.
		if (!_asVictory)
			return;

		string[] split = _params.Split(';');
		foreach (string pair in split)
		{
			string[] attribute = pair.Split(':');
			if (attribute.Length != 2 || attribute[0] != "newRune")
				continue;
			
			string[] probabilityAndValue = attribute[1].Split(',');
			if (probabilityAndValue.Length != 2)
				continue;
			
			float probability = float.Parse (probabilityAndValue[1], System.Globalization.CultureInfo.InvariantCulture);
			float rand = UnityEngine.Random.Range (0.0f, 100.0f);		// We still use 0-100 for non-haves
			
			if (rand <= probability) 
			{
				_rewards.Add("newRune", probabilityAndValue[0]);
			}
			
			return;
		}
	}

	private void __getNewCreatureSku(ref Dictionary<string, string> _rewards, string _params, bool _asVictory)
	{
		if (!_asVictory)
			return;

		string[] split = _params.Split(';');
		foreach (string pair in split)
		{
			string[] attribute = pair.Split(':');
			if (attribute.Length != 2 || attribute[0] != "newCreature")
				continue;
			
			string[] probabilityAndValue = attribute[1].Split(',');
			if (probabilityAndValue.Length != 2)
				continue;
			
			float probability = float.Parse(probabilityAndValue[1], System.Globalization.CultureInfo.InvariantCulture);
			float rand = UnityEngine.Random.Range(0.0f, 100.0f);		// We still use 0-100 for non-haves

			if (rand <= probability) 
			{
				_rewards.Add("newCreature", probabilityAndValue[0]);
			}
			
			return;
		}
	}

	private void __getNewEvolveItemSku(ref Dictionary<string, string> _rewards, string _params, bool _asVictory)
	{
		if (!_asVictory)
			return;
		
		string[] split = _params.Split(';');
		foreach (string pair in split)
		{
			string[] attribute = pair.Split(':');
			if (attribute.Length != 2 || attribute[0] != "newEvolveItem")
				continue;
			
			string[] probabilityAndValue = attribute[1].Split(',');
			if (probabilityAndValue.Length != 3)
				continue;
			
			float probability = float.Parse(probabilityAndValue[2], System.Globalization.CultureInfo.InvariantCulture);
			float rand = UnityEngine.Random.Range(0.0f, 100.0f);		// We still use 0-100 for non-haves
			
			if (rand <= probability) 
			{
				// This entry carries two values and a probability. 'newEvolveItem:item,2,40' is
				// stored as "item:2" with a 40 in 100 chance.
				_rewards.Add("newEvolveItem", probabilityAndValue[0] + ":" + probabilityAndValue[1]);
			}
			
			return;
		}
	}
	
	/// <summary>
	/// Unlike the single-key rollers, this one keeps scanning and rolls every entry whose key is
	/// the hard currency or energy name. A repeated key that passes twice would make Dictionary.Add
	/// throw.
	/// </summary>
	private void __getHCEnergyLoot(ref Dictionary<string, string> _rewards, string _params, bool _asVictory)
	{
		if (!_asVictory)
			return;

		string[] split = _params.Split(';');
		foreach (string pair in split)
		{
			string[] attribute = pair.Split(':');
			if (attribute.Length != 2)
				continue;
			
			string[] probabilityAndValue = attribute[1].Split(',');
			if (probabilityAndValue.Length != 2)
				continue;

			if (attribute[0] == Currency.nameEnumToStr(Currency.eType.E_HARD))
			{
				
				float probability = float.Parse (probabilityAndValue[1], System.Globalization.CultureInfo.InvariantCulture);
				float rand = UnityEngine.Random.Range (0.0f, 100.0f);		// We still use 0-100 for non-haves
				
				if (rand <= probability) 
				{
					_rewards.Add (attribute[0], probabilityAndValue[0]);
				}
			}
			else if (attribute[0] == Currency.nameEnumToStr(Currency.eType.E_ENERGY))
			{
				
				float probability = float.Parse (probabilityAndValue[1], System.Globalization.CultureInfo.InvariantCulture);
				float rand = UnityEngine.Random.Range (0.0f, 100.0f);		// We still use 0-100 for non-haves
				
				if (rand <= probability) 
				{
					_rewards.Add (attribute[0], probabilityAndValue[0]);
				}
			}
		}
	}

	/// <summary>
	/// Keeps scanning after a match, so each 'scVictory' or 'scDefeat' entry gets its own roll. Two
	/// such entries that both pass would make Dictionary.Add throw on the duplicate key.
	/// </summary>
	private void __getSCLoot(ref Dictionary<string, string> _rewards, string _params, bool _asVictory)
	{
		string[] split = _params.Split(';');
		foreach (string pair in split)
		{
			string[] attribute = pair.Split(':');
			if (attribute.Length != 2)
				continue;
			
			if (_asVictory && attribute[0] != "scVictory" || !_asVictory && attribute[0] != "scDefeat")
			{
				continue;
			}
			
			string[] probabilityAndValue = attribute[1].Split(',');
			if (probabilityAndValue.Length != 2)
				continue;
			
			float probability = float.Parse (probabilityAndValue[1], System.Globalization.CultureInfo.InvariantCulture);
			float rand = UnityEngine.Random.Range (0.0f, 100.0f);		// We still use 0-100 for non-haves
			
			if (rand <= probability) 
			{
				_rewards.Add (attribute[0], probabilityAndValue[0]);
			}
		}
	}
	
	/// <summary>
	/// All six rollers read the same reward string into one dictionary, and with no config the
	/// result is empty. Each call rolls again, so two calls can return different rewards.
	/// </summary>
	public Dictionary<string, string> getRewardsDict(bool _asVictory)
	{
		Dictionary<string, string> rewardsDict = new Dictionary<string, string>();
		if (mSceneConfig != null)
		{
			__getXP(ref rewardsDict, mSceneConfig.Rewards, _asVictory);
			__getNewRuneSku(ref rewardsDict, mSceneConfig.Rewards, _asVictory);
			__getNewCreatureSku(ref rewardsDict, mSceneConfig.Rewards, _asVictory);
			__getHCEnergyLoot(ref rewardsDict, mSceneConfig.Rewards, _asVictory);
			__getSCLoot(ref rewardsDict, mSceneConfig.Rewards, _asVictory);
			__getNewEvolveItemSku(ref rewardsDict, mSceneConfig.Rewards, _asVictory);
		}
		return rewardsDict;
	}
	#endregion

	#region ANCHORS
	private void __setAlliesAnchors()
	{
		// Anchor prefabs exist for team sizes 1 to 5; three allies load
		// 'Scene/Anchors/3AnchorAlly'. Any other count leaves the previous anchor in place.
		if (Allies.Count > 0 && Allies.Count <= 5)
		{
			string anchorPath = "Scene/Anchors/" + Allies.Count + "AnchorAlly";
			
			GameObject goAnchor = (GameObject)UnityEngine.GameObject.Instantiate(Resources.Load(anchorPath));
			GameLoop.getThis().makeObjectPersistent(goAnchor);
			SceneAnchors anchor = goAnchor.GetComponent<SceneAnchors>();
			
			anchor.create(Allies, null, false, mGOAllyAvatar);
			// Whether the median ally is tall decides if the scenario uses its high camera
			// animations.
			mSceneConfig.CurrentScenario.UseHighCameraAnimations = anchor.IsMedianCharacterHigh;
			if (mGOAlliesAnchor != null)
			{
				// The new anchor is created before the old one is destroyed. DestroyImmediate
				// removes the old one within this call.
				UnityEngine.Object.DestroyImmediate (mGOAlliesAnchor);
			}
			mGOAlliesAnchor = goAnchor;
		}
	}
	private void __setEnemiesAnchors()
	{
		if (Enemies.Count > 0 && Enemies.Count <= 5)
		{
			string anchorPath = "Scene/Anchors/" + Enemies.Count + "Anchor"; 
			// Boss takes precedence over miniboss. Two enemies including a boss load
			// '2AnchorBoss', two with only a miniboss load '2AnchorMiniboss', and any other pair
			// loads '2AnchorEnemy'.
			if (IsBossWave)
			{
				anchorPath += "Boss";
			}
			else if (IsBossOrMiniBossWave)
			{
				anchorPath += "Miniboss";
			}
			else
			{
				anchorPath += "Enemy";
			}
			
			GameObject goAnchor = (GameObject)UnityEngine.GameObject.Instantiate(Resources.Load(anchorPath));
			GameLoop.getThis().makeObjectPersistent(goAnchor);
			goAnchor.GetComponent<SceneAnchors>().create(Enemies, mGOObject, true, mGOEnemyAvatar);
			if (mGOEnemiesAnchor != null)
			{
				UnityEngine.Object.DestroyImmediate (mGOEnemiesAnchor);
			}
			mGOEnemiesAnchor = goAnchor;
		}
	}
	#endregion

	#region LEVEL_METHODS
	public bool levelLoaded()
	{
		// The level counts as loaded once it is past the waiting, init and both preview states.
		// The intro and every later state count as loaded.
		return mCurrentState != Scene.eGameState.E_WAITING_TO_LOAD && mCurrentState != Scene.eGameState.E_INIT && mCurrentState != Scene.eGameState.E_PREVIEW && mCurrentState != Scene.eGameState.E_WAIT_PREVIEW_FINISH;
	}
	// Load levels by calling this methods.
	public void loadLevel(string _levelSku, string _difficultyLevelSku, List<string> _allySkus, bool _allyAvatar, bool _enemyAvatar, SceneSimulationData _simulationData, bool _performanceTest = false)
	{
		mSimulationData = _simulationData;
		mSceneConfig = new SceneConfig(_levelSku, _difficultyLevelSku);
		// setUp fills the enemy manager, scene object and enemy avatar through the ref fields
		// before any allies exist, so __LoadLevel can place the enemies first.
		mSceneConfig.setUp(this, ref mEnemiesMgr, ref mGOObject, _enemyAvatar, ref mGOEnemyAvatar, string.Empty);

		mIsPerformanceTest = _performanceTest;
		if (mIsPerformanceTest) 
		{
			// Take the allies from the first wave
			List<string> newAllySkus = new List<string> ();
			
			LevelManager.TDifficultyLevel difficultyLevel = LevelManager.Instance.getDifficultyLevel(_difficultyLevelSku);
			if (difficultyLevel != null && difficultyLevel.CountWaves > 0)
			{
				string wavesSku = difficultyLevel.getWaveSkuAt(0);
				if (wavesSku != null && wavesSku != string.Empty)
				{
					LevelManager.TWave firstWave = LevelManager.Instance.getWave(wavesSku);
					if (firstWave != null)
					{
						// In a performance test the first wave's enemy string supplies the allies.
						// Entries 'ally:sku', separated by ';', become the ally list, and entries
						// with other keys are ignored.
						string d = firstWave.Enemies;
						string[] pairs = d.Split(';');
						foreach (string p in pairs)
						{
							string[] attr = p.Split(':');
							if (attr.Length == 2)
							{
								if (attr[0] == "ally")
									newAllySkus.Add(attr[1]);
							}
						}
					}
				}
			}
			
			if (newAllySkus.Count > 0)
			{
				// When a list was passed in, it is cleared and refilled in place, so the caller
				// sees the replaced SKUs.
				if (_allySkus == null) _allySkus = new List<string>();
				_allySkus.Clear();
				foreach (string ns in newAllySkus)
					_allySkus.Add(ns);
			}
		}

		__LoadLevel(_allySkus);
		// Reapplied after loading so the newly built managers get the stored multiplier.
		setTimeForCharacterActions(m_fCharacterActionsMultiplier);
	}
	// Load levels by calling this methods.
	public void loadLevel(string _levelSku, string _difficultyLevelSku, List<string> _allySkus, string _enemySkus, bool _enemyAvatar, bool _simulator = false)				// this methods allows to create enmies with Skus passed as by parameter.
	{
		// Unlike the overload above, the enemy SKU string goes to setUp, and mSimulationData and
		// mIsPerformanceTest are left as they were.
		mSceneConfig = new SceneConfig(_levelSku, _difficultyLevelSku);
		mSceneConfig.setUp(this, ref mEnemiesMgr, ref mGOObject, _enemyAvatar, ref mGOEnemyAvatar, _enemySkus);
		__LoadLevel(_allySkus);
		
		setTimeForCharacterActions(m_fCharacterActionsMultiplier);
	}
	public void loadLevelPVPBattle(List<string> _allySkus, bool _autoBattle) 
	{
		mSceneConfig = new SceneConfig(PVPManager.LEVEL_SKU, PVPManager.DIFFICULTY_LEVEL_SKU);
		mSceneConfig.setUp(this, ref mEnemiesMgr, ref mGOObject, ref mGOEnemyAvatar, _autoBattle);
		__LoadLevel(_allySkus);
		setTimeForCharacterActions(m_fCharacterActionsMultiplier);

		// These flags make the victory and failure transitions send an empty ally list.
		if (_autoBattle)
		{
			mIsPVPAutoBattle = true;
		}
		else
		{
			mIsPVPBattle = true;
		}
	}
	private void __LoadLevel(List<string> _allySkus)																		
	{
		// SET ENEMIES ANCHOR
		__setEnemiesAnchors();
		__playIdleAnimCreatures(Enemies);
		
		// CREATE ALLIES
		if (_allySkus == null)
		{
			// Without a list, allies are picked automatically by CreatureManager up to the
			// config's ally count. That choice is kept in mSelectedAllies for restarts.
			List<string> kAllies = CreatureManager.Instance.autoSelectFromBase(mSceneConfig.NumAllies);
			__createAllies(kAllies);
			mSelectedAllies = kAllies;
		}
		else
		{
			__createAllies(_allySkus);
			mSelectedAllies = _allySkus;
		}
		
		// INIT AVATAR AS IDLE
		if (mGOEnemyAvatar != null)
		{	
			// __playAvatarIdleAnim reads the turn order's next avatar to choose between the ready
			// idle and the plain idle.
			__playAvatarIdleAnim(true, false);
		}
		if (mGOAllyAvatar != null)
		{	
			__playAvatarIdleAnim(false, false);
		}
	}
	private void __createAllies(List<string> _skus)
	{
		// CREATE AVATAR
		if (mGOAllyAvatar != null)
		{
			// Destroy removes the old avatar at the end of the frame, while the field is
			// overwritten with the new one below.
			UnityEngine.Object.Destroy(mGOAllyAvatar);
		}
		
		// CONFIGURE AVATAR
		mGOAllyAvatar = (GameObject)UnityEngine.GameObject.Instantiate(Resources.Load("Scene/Avatar"));
		// Head and overhead are stored as strings and parsed here. A non-numeric value makes
		// int.Parse throw.
		Avatar.configure(this, mGOAllyAvatar, false, false, AvatarManager.Instance.Genre, AvatarManager.Instance.getVisual(null), int.Parse(AvatarManager.Instance.Head), int.Parse(AvatarManager.Instance.Overhead), AvatarManager.Instance.EyesColor, AvatarManager.Instance.HairColor, AvatarManager.Instance.SkinColor, AvatarManager.Instance.SecondaryColor);
		
		// CONFIGURE ALLIES AVATARS
		if (mAlliesMgr != null)
		{
			mAlliesMgr.destroy();
		}
		mAlliesMgr = new CharactersManager();
		mAlliesMgr.createAllies(this, _skus);
		
		// SET ALLIES ANCHOR
		__setAlliesAnchors();
		__playIdleAnimCreatures(Allies);

		// Called last so the optimiser sees the final ally objects.
		SceneOptimiser.SharedInstance.UpdateAllies ();
	}
	
	public void destroy()
	{
		if (mSceneConfig != null)
		{
			mSceneConfig.destroy();
			mSceneConfig = null;
		}

		if (mAlliesMgr != null)
		{
			mAlliesMgr.destroy();
			mAlliesMgr = null;
		}

		if (mEnemiesMgr != null)
		{
			mEnemiesMgr.destroy();
			mEnemiesMgr = null;
		}

		// The UI is closed without a check. Every other object below is released only if present.
		ScreenManager.Instance.close(mGOUI);
		mGOUI = null;

		if (mGOAllySelected != null)
		{
			UnityEngine.Object.Destroy (mGOAllySelected);
		}
		mGOAllySelected = null;

		if (mGOEnemySelected != null)
		{
			UnityEngine.Object.Destroy (mGOEnemySelected);
		}
		mGOEnemySelected = null;
		
		if (mGOEnemiesAnchor != null)
		{
			UnityEngine.Object.Destroy (mGOEnemiesAnchor);
			mGOEnemiesAnchor = null;
		}

		if (mGOAlliesAnchor != null)
		{
			UnityEngine.Object.Destroy (mGOAlliesAnchor);
			mGOAlliesAnchor = null;
		}

		if (mGOCameraShake != null)
		{
			UnityEngine.Object.DestroyImmediate (mGOCameraShake);
			mGOCameraShake = null;
		}

		if (mGOEffectsPreviewer != null)
		{
			UnityEngine.Object.Destroy (mGOEffectsPreviewer);
			mGOEffectsPreviewer = null;
		}

		if (GlobalConfiguration.PRE_LOADING_ENABLED)
		{
			ActionsManager.SharedInstance.UnloadPreloadedSounds();
		}
		// Undoes the SetEnabledSubCameras(true) call made in the constructor.
		QualitySettingsManager.SharedInstance.SetEnabledSubCameras(false);
	}

	public void destroyPreviewer()
	{
		if (GlobalConfiguration.PRE_LOADING_ENABLED)
		{
			if (mGOEffectsPreviewer != null)
			{
				UnityEngine.Object.Destroy (mGOEffectsPreviewer);
			}
		}
	}

	private void previewNumbers()
	{
		// The child name works as a marker: a previewer that already has 'CriticalBackground' is
		// not given a second one.
		if (GlobalConfiguration.PRE_LOADING_ENABLED && mGOEffectsPreviewer != null && mGOEffectsPreviewer.transform.FindChild ("CriticalBackground") == null)
		{
			Texture tex = Resources.Load<Texture>("UI/Assets/InGame/critical-splatter");
			if (tex != null)
			{
				GameObject go = new GameObject();
				go.AddComponent<RawImage>();
				go.GetComponent<RawImage>().texture = tex;
				go.transform.SetParent(mGOEffectsPreviewer.transform);
				go.name = "CriticalBackground";
			}
		}
	}

	private void removePreviewParticles()
	{
		if (GlobalConfiguration.PRE_LOADING_ENABLED && mGOEffectsPreviewer != null && mGOEffectsPreviewer.transform.childCount > 0)
		{
			foreach(Transform t in mGOEffectsPreviewer.transform)
			{
				// Everything under the previewer except its camera is destroyed, so the camera
				// remains for the next preload.
				if (t != mGOEffectsPreviewerCamera.transform)
				{
					UnityEngine.Object.Destroy (t.gameObject);
				}
			}
		}
	}
	#endregion
}
