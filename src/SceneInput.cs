/*
 * Handles taps on the 3D battle scene and the end-of-battle transitions. The three tap helpers
 * cast a ray from the scene camera through the mouse position against layers 14, 16 and 18. They
 * compare the hit object's parent with creatures or with the scene object. __tap stores the hit in
 * mGOTappedEnemy or mGOTappedAlly for the update loop to read. The popup methods send the game
 * flow to victory or failure. In simulation mode they instead record the result and either show
 * the statistics or restart the wave for the next run.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Scene	// Retains all Input and taping logic
{
	#region INPUT_METHODS
	/// <summary>
	/// Needs mGOAllySelected, the current scenario and mGOUI to exist. fullUI is passed on to the
	/// screen UI's visibility call.
	/// </summary>
	private void __hide(bool fullUI = false)
	{
		mGOAllySelected.GetComponent<CreatureSelection>().disable();
		mSceneConfig.CurrentScenario.unselect(Allies);
		hideCounters();
		mGOUI.GetComponent<ScreenUI>().setVisibility(false, fullUI);
	}

	private void __lifebarsVisible(bool _visible)
	{
		foreach (GameObject go in Enemies)
		{
			// Dead creatures are skipped, so their life bars stay as they were.
			if (go != null && go.GetComponent<Creature>() != null && !go.GetComponent<Creature>().IsDead)
			{
				go.GetComponent<Creature>().LifeBarVisible = _visible;
			}
		}
		foreach (GameObject go in Allies)
		{
			if (go != null && go.GetComponent<Creature>() != null && !go.GetComponent<Creature>().IsDead)
			{
				go.GetComponent<Creature>().LifeBarVisible = _visible;
			}
		}
	}

	private void __inCombat(bool _inCombat)
	{
		foreach (GameObject go in Enemies)
		{
			if (go != null && go.GetComponent<Creature>() != null && !go.GetComponent<Creature>().IsDead)
			{
				go.GetComponent<Creature>().IsInCombat = _inCombat;
			}
		}
		foreach (GameObject go in Allies)
		{
			if (go != null && go.GetComponent<Creature>() != null && !go.GetComponent<Creature>().IsDead)
			{
				go.GetComponent<Creature>().IsInCombat = _inCombat;
			}
		}
		if (mGOAllyAvatar != null && mGOAllyAvatar.GetComponent<Avatar>()) 
		{
			mGOAllyAvatar.GetComponent<Avatar>().IsInCombat = _inCombat;	
		}
		if (mGOEnemyAvatar != null && mGOEnemyAvatar.GetComponent<Avatar>()) 
		{
			mGOEnemyAvatar.GetComponent<Avatar>().IsInCombat = _inCombat;	
		}
	}
	
	private void __victoryPopup()
	{
		if (!IsSimulator)
		{
			if (!mIsPVPBattle && !mIsPVPAutoBattle)			// We don't have to show the rewards in PVP.
			{
				// The ally SKU list is joined with commas into one argument, so ["a","b"] becomes
				// "a,b". The PVP branch sends an empty string in that place.
				ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_VICTORY, null, string.Join(",", mSelectedAllies.ToArray()), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
			else
			{
				ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_VICTORY, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
		}
		else
		{
			mSimulationData.addResult(true);

			// Each finished fight counts as one iteration. Until TotalIterations is reached, the
			// wave restarts and auto mode is set again so the next run plays without input.
			if (mSimulationData.areAllIterationsDone())
			{
				GameObject go;
				// A balancing popup that is already open takes the results. Otherwise a result
				// popup is queued, but only if one is registered.
				if ((go = PopupManager.Instance.get("GameplaySimBalancing")) != null)
				{
					go.GetComponent<PopupGamePlaySimBalancing>().showResults();			// if it is the balancing system
				}
				else if (PopupManager.Instance.exists ("GameplaySimResult"))
				{
					GameObject resultPopup = PopupManager.Instance.enqueue("GameplaySimResult", "GameplaySimResult");
					if (resultPopup != null)
					{
						resultPopup.GetComponent<PopupGameplaySimResult>().setStats(Allies, Enemies);
					}
				}
			}
			else
			{
				restartCurrentWave();
				mGOUI.GetComponent<ScreenUI>().setAutoMode();
			}
		}
	}

	private void __defeatPopup()
	{
		if (!IsSimulator)
		{
			if (!mIsPVPBattle && !mIsPVPAutoBattle)
			{
				ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_FAILURE, null, string.Join(",", mSelectedAllies.ToArray()), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
			else
			{
				ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_FAILURE, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
		}
		else
		{
			mSimulationData.addResult(false);
			
			if (mSimulationData.areAllIterationsDone())
			{
				GameObject go;
				if ((go = PopupManager.Instance.get("GameplaySimBalancing")) != null)
				{
					go.GetComponent<PopupGamePlaySimBalancing>().showResults();			// if it is the balancing system
				}
				else if (PopupManager.Instance.exists ("GameplaySimResult"))
				{
					GameObject resultPopup = PopupManager.Instance.enqueue("GameplaySimResult", "GameplaySimResult");
					if (resultPopup != null)
					{
						resultPopup.GetComponent<PopupGameplaySimResult>().setStats(Allies, Enemies);
					}
				}
			}
			else
			{
				restartCurrentWave();
				mGOUI.GetComponent<ScreenUI>().setAutoMode();
			}
		}
	}

	private void __showWaveIntroScreen(int _waveOffset = 0)
	{
		// The scenario file name is the fallback title. A level SKU found in LevelManager, or
		// failing that in SpecialDungeonManager, replaces it with that level's display name.
		string levelName = mSceneConfig.CurrentScenario.File;
		if (ScreenManager.Instance.exists("UI"))
		{
			GameObject go = ScreenManager.Instance.enqueue("UI");
			if (go != null && go.GetComponent<ScreenUI>() != null)
			{
				string levelSku = go.GetComponent<ScreenUI>().GameScene.LevelSku;
				if (levelSku.Length > 0 && LevelManager.Instance.existsLevel(levelSku))
				{
					if (LevelManager.Instance.getLevel(levelSku) != null)
					{
						levelName = LevelManager.Instance.getLevel(levelSku).Name;
					}
				}
				else if (levelSku.Length > 0 && SpecialDungeonManager.Instance.existsLevel(levelSku))
				{
					if (SpecialDungeonManager.Instance.getLevel(levelSku) != null)
					{
						levelName = SpecialDungeonManager.Instance.getLevel(levelSku).Name;
					}
				}
                if (!IsSimulator && !mIsPerformanceTest)
                {
                    // Waves are shown 1-based: wave index 0 with offset 0 is displayed as wave 1
                    // of TotalWaves.
                    go.GetComponent<ScreenUI>().setFlag(mSceneConfig.Wave + 1 + _waveOffset, mSceneConfig.TotalWaves);
                }
			}
		}
		if (!IsSimulator && !mIsPerformanceTest)
		{
			mTXMgr.addWaveIntro(2.0f, 0, levelName, mSceneConfig.Wave + 1 + _waveOffset, mSceneConfig.TotalWaves);
		}
	}


	private bool __tap(bool _selectEnemy)				// Returns a creature selected by the inputTapping
	{
		int selCreature = __getCharacter(false);
		Creature creature = null;
		CreatureActiveSpell spell = null;

		if (selCreature != -1)
		{
			creature = Allies[selCreature].GetComponent<Creature>();
			spell = creature.getSpellAt(mGOUI.GetComponent<ScreenUI>().Selected);
		}

		if (PopupManager.Instance.PopupsOpen)			// To close the GameOver Popup.
		{
			return false;
		}

		if (Input.GetMouseButton(0)) 				// Method 2 - Prevent clicks in other areas.. 
		{
			// The ray length is the camera's far clip distance minus its near clip distance, so
			// planes at 0.3 and 1000 give 999.7.
			float distance = CameraManager.SharedInstance.SceneCam.farClipPlane - CameraManager.SharedInstance.SceneCam.nearClipPlane;
			Ray ray = CameraManager.SharedInstance.SceneCam.ScreenPointToRay(Input.mousePosition);
			
			RaycastHit hit;  		
			if (Physics.Raycast(ray, out hit, distance, (1 << 14) | (1 << 16) | (1 << 18)))
			{
				// The parent of the hit transform, not the collider's own object, is what each
				// creature is asked about.
				GameObject coll = hit.transform.parent.gameObject;
				if (coll != null)
				{
					List<GameObject> creatures = __getCreatures(_selectEnemy);
					foreach (GameObject c in creatures)
					{
						// A tap is accepted only when two conditions hold. The ally's selected
						// spell must be off cooldown, with RemainingTurns at 0. The tapped
						// creature's dead state must match whether the spell revives: dead targets
						// for revive spells, living ones otherwise.
						if (c.GetComponent<Creature>().contains(coll) && spell != null && spell.RemainingTurns == 0 && c.GetComponent<Creature>().IsDead == spell.containsRevive())	// spell is null if no ally has been selected yet.
						{
							if (_selectEnemy)
							{
								// Under taunt only the taunting creature can be chosen. Tapping
								// another enemy still returns true but leaves mGOTappedEnemy
								// unchanged.
								if (creature.tauntTarget() == null || creature.tauntTarget() == c.GetComponent<Creature>())
								{
									mGOTappedEnemy = c;
								}
							}
							else
							{
								mGOTappedAlly = c;
							}
							return true;
						}
					}
				}
			}
		} 
		return false;
	}

	private bool  __tapObject()										// Returns true if the scene object has been tapped
	{
		if (Input.GetMouseButton(0)) 								// Method 2 - Prevent clicks in other areas. 
		{
			float distance = CameraManager.SharedInstance.SceneCam.farClipPlane - CameraManager.SharedInstance.SceneCam.nearClipPlane;
			Ray ray = CameraManager.SharedInstance.SceneCam.ScreenPointToRay(Input.mousePosition);
			
			RaycastHit hit;  		
			if (Physics.Raycast(ray, out hit, distance, (1 << 14) | (1 << 16) | (1 << 18)))
			{
				GameObject coll = hit.transform.parent.gameObject;
				// True only when a scene object exists, carries an AnimatedObject, and that object
				// contains the hit parent.
				if (coll != null && mGOObject != null && mGOObject.GetComponent<AnimatedObject>() != null && mGOObject.GetComponent<AnimatedObject>().contains(coll))
				{
					return true;
				}
			}
		}
		return false;
	}
	
	private GameObject __tapEnemy() 							// Returns the tapped opponent
	{
		if (Input.GetMouseButton(0)) 							// Method 2 - Prevent clicks in other areas. 
		{
			float distance = CameraManager.SharedInstance.SceneCam.farClipPlane - CameraManager.SharedInstance.SceneCam.nearClipPlane;
			Ray ray = CameraManager.SharedInstance.SceneCam.ScreenPointToRay(Input.mousePosition);
			
			RaycastHit hit;  		
			if (Physics.Raycast(ray, out hit, distance, (1 << 14) | (1 << 16) | (1 << 18)))
			{
				GameObject coll = hit.transform.parent.gameObject;
				if (coll != null )
				{
					List<GameObject> creatures = __getCreatures(true);
					foreach (GameObject c in creatures)
					{
						if (c.GetComponent<Creature>().contains(coll))
						{
							return c;
						}
					}
				}
			}
		}
		return null;
	}
	#endregion
}
