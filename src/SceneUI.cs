/*
 * Runs the battle's turn loop and the helpers around it: turn queries for the UI, enemy collider
 * forcing, the game-state enum, creature lookup, wave restart and advance, dead-creature removal,
 * and update. Each update first ticks the hit manager, config, transitions and effects. Once every
 * scene object exists, it advances the turn order, checks for victory or defeat, handles auto-mode
 * targets and summon animations, and runs the case for mCurrentState. A turn goes from
 * E_WAIT_TURN_BARS through start-of-turn passives, an ally or enemy branch, spell launch and wait,
 * and E_STABILIZE with after-attack and end-of-turn passives, then back again.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Scene	// Retains UI
{
	#region SWAPS
	public bool IsAllyAttacking
	{
		get
		{
			// True only while an ally creature's or the ally avatar's spell is still playing out.
			return (mCurrentState == Scene.eGameState.E_WAIT_ALLY_SPELLS_END || mCurrentState == Scene.eGameState.E_WAIT_AVATAR_ALLY_SPELLS_END);
		}
	}

	public bool IsAvatarsTurn
	{
		get
		{
			Avatar avatar = mCreatureSort.NextAvatar;
			// Both turn properties require E_WAIT_FOR_SELECTION, so they are false while spells
			// resolve even if the sort already names an ally.
			return (mCurrentState == Scene.eGameState.E_WAIT_FOR_SELECTION && avatar != null && !avatar.IsEnemy);
		}
	}

	public bool IsAllysTurn
	{
		get
		{
			Creature creature = mCreatureSort.NextCreature;
			return (mCurrentState == Scene.eGameState.E_WAIT_FOR_SELECTION && creature != null && !creature.IsEnemy);
		}
	}

	public void ForceEnemyCreatureSelection(int position)
	{
		for (int i = 0; i < Enemies.Count; ++i)
		{
			GameObject ekey = Enemies[i];
			// Position -1 enables every enemy collider. Any other value leaves only that index
			// tappable, so 2 disables colliders 0, 1, 3 and 4.
			if (position == i || position == -1)
			{
				ekey.transform.parent.GetComponentInChildren<BoxCollider>().enabled = true;
			}
			else
			{
				ekey.transform.parent.GetComponentInChildren<BoxCollider>().enabled = false;
			}
		}
	}

	public void forceAllyAvatarTurn()
	{
		if (AllyAvatar != null && mCreatureSort != null)
		{
			Avatar avatar = AllyAvatar.GetComponent<Avatar>();
			// Read before reTurn changes the progress, so the ready idle knows whether the
			// avatar's turn is newly granted.
			bool turnNotSet = mCreatureSort.getAvatarProgress(false) < 1;
			mCreatureSort.reTurn(avatar);
			__playAvatarIdleAnim(false, turnNotSet);
			mGOUI.GetComponent<ScreenUI>().__configureSpells ();
		}
	}

	/// <summary>
	/// update runs the case for the current state once per call, so most transitions take effect on
	/// the next call.
	/// </summary>
	private enum eGameState
	{
		E_WAITING_TO_LOAD = 0,

		E_INIT,
		E_PREVIEW,
		E_WAIT_PREVIEW_FINISH,
		E_INTRO,
		E_WAIT_INTRO_FINISH,
		E_SHOW_INTRO_ANIMATION,

		E_WAIT_TURN_BARS,

		E_AFTER_START_OF_TURN,
		E_WAIT_START_OF_TURN_TRIGGERS,

		E_DO_ATTACK,					// Select which attacker
		
		E_DO_ENEMY_ATTACK,				// Select the creature to attack with to (enemy) 
		E_DO_ALLY_ATTACK,				// Select the creature to attach width to (ally) 
		E_WAIT_FOR_SELECTION,			// Select the attack to do with to (ally) 

		E_WAIT_ALLY_SPELLS_END,			// Wait the animation 
		E_WAIT_AVATAR_ALLY_SPELLS_END,	// Wait the animation 
		E_WAIT_ENEMY_SPELLS_END,		// Wait the animation 
		E_WAIT_ENEMY_AVATAR_SPELLS_END,	// Wait the animation 
		
		E_FINISH_ENEMY_ATTACK,
		E_FINISH_ALLY_ATTACK,
		
		E_PERFORM_ACTION,

		E_LAUNCH_SPELL,
		E_LAUNCH_AVATAR_SPELL,

		E_STABILIZE,

		E_BEFORE_END_OF_TURN,
		E_WAIT_END_OF_TURN_TRIGGERS,
		E_END_OF_TURN,

		E_OUTTRO,
		E_NEXT_WAVE,
		E_NEXT_WAVE_ANIMS,
		E_OUTTRO_NEXT_WAVE,
		E_IDLE,
		E_WON_AND_WAIT_ANIMATIONS,
		E_WON_AND_WAIT_ANIMATIONS2,
		E_WON_AND_WAIT_INTERACTION,
		E_WAIT_FINISH_ENEMY_INTRO_ANIMS,
		E_COUNTER_ATTACK,
		E_PERFORM_PASSIVE_TRIGGER,
		E_WAIT_PASSIVE_TRIGGER,
	};
	#endregion

	#region CHARACTERS
	public GameObject selectAliveCharacter(bool _enemy)
	{
		List<GameObject> chars = __getCreatures(_enemy);
		if (_enemy)
		{
			if (CountAliveEnemies == 0)
			{
				// When no creature on the side is alive, the first entry is returned as it is,
				// dead or not, so the retry loop below is never reached.
				return chars[0];
			}
		}
		else
		if (CountAliveAllies == 0)
		{
			return chars[0];
		}
		
		int idx = -1;
		while (idx == -1)
		{
			// The int overload of Random.Range excludes its maximum, so every index from 0 to
			// Count-1 can be drawn. Dead picks are retried until a living one comes up.
			idx = UnityEngine.Random.Range(0, chars.Count);
			if (chars[idx].GetComponent<Creature>().IsDead)
			{
				idx = -1;
			}
		}
		return chars[idx];
	}

	public GameObject selectAliveCharacter(List<GameObject> _characters)
	{
		// The retry loop ends only if the list holds at least one living creature. An empty list
		// throws on the first index.
		int idx = -1;
		while (idx == -1)
		{
			idx = UnityEngine.Random.Range(0, _characters.Count);
			if (_characters[idx].GetComponent<Creature>().IsDead)
			{
				idx = -1;
			}
		}
		return _characters[idx];
	}

	private void __removeDead()															// remove dead characters for the queue
	{
		if (mEnemiesMgr != null)
		{
			mEnemiesMgr.removeDead();
		}
		if (mAlliesMgr != null)
		{
			mAlliesMgr.removeDead();
		}
	}

	private int __getCharacter(bool _enemy)												// Returns either the character in _chars or _allies that has to do an attack.
	{
		// The attacker is found by reference among the chosen team. Asking the wrong side returns
		// -1, and several callers check for -1 before indexing.
		if (mNextAttacker != null)														// Checks if there is a next character assigned, and return its index.
		{
			List<GameObject> chars = __getCreatures(_enemy);
			for(int i = 0; i < chars.Count; i++)
			{
				if(chars[i] != null && chars[i].GetComponent<Creature>() == mNextAttacker)
				{
					return i;
				}
			}
		}
		return -1;																		// or returns not found
	}

	private List<GameObject> __getCreatures(bool _enemy)
	{
		return _enemy ? Enemies : Allies;
	}
	#endregion

	#region WAVES
	public void restart(int _currentWave = 0)																					// Restart the level if it has been created
	{
		if (mGOCameraShake != null)
		{
			// Unity's overloaded == treats the destroyed object as null, so enableCameraShake
			// creates a new one.
			UnityEngine.Object.DestroyImmediate (mGOCameraShake);
		}

		// Recreate sort list
		mCreatureSort = new CreatureSort();
		
		// Recreate allies		
		if (mSelectedAllies == null)
		{
			List<string> kAllies = CreatureManager.Instance.autoSelectFromBase(mSceneConfig.NumAllies);
			__createAllies(kAllies);
		}
		else 
		{
			__createAllies(mSelectedAllies);		// note this line was doing almost the same __LoadLevel function does.
		}

		// The old enemy manager is destroyed before restart refills mEnemiesMgr with the wave
		// given by _currentWave.
		mEnemiesMgr.destroy();
		mSceneConfig.restart(this, ref mEnemiesMgr, ref mGOObject, _currentWave);
		__setEnemiesAnchors();
		__setAlliesAnchors();
		__playIdleAnimCreatures(Enemies);
		// Marks the wave as rebuilt. E_INIT then skips effect preloading, and E_INTRO skips the
		// scenario intro and the enemy summon animation.
		mCurrentWaveFromRestart = true;
		mCanUpdateCooldownSpells = true;
		mSceneConfig.CurrentScenario.updateSceneAnchors(mGOEnemiesAnchor, mGOAlliesAnchor);
		mSceneConfig.CurrentScenario.CurrentBattlePosition = 0;
		
		// GameState
		if (mCurrentState != Scene.eGameState.E_WAITING_TO_LOAD)
		{
			mCurrentState = Scene.eGameState.E_INIT;
		}

		setTimeForCharacterActions(m_fCharacterActionsMultiplier);
	}

	public void restartCurrentWave()																							// Restart the level if it has been created
	{
		if (mGOCameraShake != null)
		{
			UnityEngine.Object.DestroyImmediate (mGOCameraShake);
		}

		// Set first here, unlike in restart, so even a scene still waiting to load goes straight
		// to E_INIT.
		mCurrentState = Scene.eGameState.E_INIT;

		// Recreate sort list
		mCreatureSort = new CreatureSort();

		// Recreate allies		
		if (mSelectedAllies == null)
		{
			List<string> kAllies = CreatureManager.Instance.autoSelectFromBase(mSceneConfig.NumAllies);
			__createAllies(kAllies);
		}
		else 
		{
			__createAllies(mSelectedAllies);		// note this line was doing almost the same __LoadLevel function does.
		}
		
		mEnemiesMgr.destroy();
		// An increment of 0 rebuilds the same wave rather than advancing, and the scenario is
		// rewound as well.
		mSceneConfig.incWave(this, ref mEnemiesMgr, ref mGOObject, 0);
		mSceneConfig.CurrentScenario.restart ();
		__setEnemiesAnchors();
		__setAlliesAnchors();
		mCurrentWaveFromRestart = true;
		mCanUpdateCooldownSpells = true;
		mSceneConfig.CurrentScenario.updateSceneAnchors(mGOEnemiesAnchor, mGOAlliesAnchor);
		setTimeForCharacterActions(m_fCharacterActionsMultiplier);
	}

	public void nextWave()																										// Load the next wave of enemies, if its possible.
	{
		// Read before the flag is set for the new wave, so the camera choice below compares the
		// finished wave with the new one.
		bool wasLastWaveBossWave = mIsCurrentWaveBossWave;

		if (mGOCameraShake != null)
		{
			UnityEngine.Object.DestroyImmediate (mGOCameraShake);
		}

		if (mCreatureSort != null)
		{
			// Enemies are removed from the turn order before their manager is destroyed. Allies
			// keep their entries.
			mCreatureSort.clearEnemies();
		}
		mEnemiesMgr.destroy ();
		mSceneConfig.incWave(this, ref mEnemiesMgr, ref mGOObject, 1);
		__setEnemiesAnchors ();
		__playIdleAnimCreatures (Enemies);
		mIsCurrentWaveBossWave = IsBossOrMiniBossWave;

		for (int i = 0; i < Allies.Count; ++i)
		{
			Allies[i].GetComponent<Creature>().resetActions ();
		}

		if (mGOAllyAvatar != null)
		{
			mGOAllyAvatar.GetComponent<Avatar>().resetActions ();
		}

		__playAlliesIdleAnim();
		__setAlliesAnchors ();
		mSceneConfig.CurrentScenario.updateSceneAnchors(mGOEnemiesAnchor, mGOAlliesAnchor);
		__playIdleAnimCreatures (Allies);
		// Done after the allies are reset and repositioned, so no spell from the previous wave
		// stays on any creature.
		__removeSpells();

		if (mAlliesMgr != null)
		{
			foreach (GameObject ally in Allies)
			{
				// Each remaining ally receives the config's life increment for changing waves.
				ally.GetComponent<Creature>().changeLife(mSceneConfig.LifeIncrementAfterWaveEnds, Creature.eLifeAddType.E_BY_WAVE_CHANGE, false);
			}
		}

		__lifebarsVisible(false);
		// A boss wave plays the boss show animation and hides the full UI. A miniboss wave plays
		// boss-in only if the previous wave was not already a boss or miniboss wave. A plain wave
		// that follows such a wave plays boss-out.
		if (IsBossWave)
		{
			__playBossWaveShowAnim();
			mGOUI.GetComponent<ScreenUI>().setVisibility(false, true);
		}
		else if (IsBossOrMiniBossWave)
		{
			__playEnemiesMoveInTransformations ();							// This methods call Fx ManagersHere !
			__playWaveShowAnim();
			if (!wasLastWaveBossWave)
			{
				playCameraAction(Scenario.eCameraType.E_CAMERA_BOSS_IN, Scenario.SPEED_FOR_CAMERA_BOSS_IN);
			}
		}
		else
		{
			__playEnemiesMoveInTransformations ();							// This methods call Fx ManagersHere !
			__playWaveShowAnim();
			if (wasLastWaveBossWave)
			{
				playCameraAction(Scenario.eCameraType.E_CAMERA_BOSS_OUT, Scenario.SPEED_FOR_CAMERA_BOSS_OUT);
			}
		}
		__inCombat(false);

		// Throw scene in combat line.
		mCreatureSort.resetAllTurnTimes(true);
		mCreatureSort.removeDead();

		// Turn-time updates are switched back on for the new wave, after the turn times were reset
		// and dead entries dropped just above.
		mCreatureSort.CanUpdateTurnTime = true;
		mCanUpdateCooldownSpells = true;
		setTimeForCharacterActions(m_fCharacterActionsMultiplier);
		
		//Update music after changing wave.
		if (mGOUI.GetComponent<ScreenUI>().AudioObject != null) 
		{
			// Sends the new wave index as a string, so wave 2 sends "2".
			mGOUI.GetComponent<ScreenUI>().AudioObject.onEvent("changeWave", new string[]{mSceneConfig.Wave.ToString()});
		}
	}

	private void __fadeOutDeadCreatures()
	{
		List<GameObject> kLIst = Enemies;
		for (int i = kLIst.Count - 1; i >= 0; --i)
		{
			Creature kCreature = kLIst[i].GetComponent<Creature>();
			if (kCreature.IsDead)
			{
				kCreature.playAction(null, "ACTION_DEATH", false, 1.0f, 0, false, false);	// Double death here !
				ModelsUtils.changeToGhost(kCreature.Anim.Prefab, false);
				// Dead models get ghost materials and are passed to showModel. Enemies also replay
				// their death action first, allies do not.
				kCreature.Anim.showModel(1, -1, 0, 0);
			}
		}
		List<GameObject> kLIst1 = Allies;
		for (int i = kLIst1.Count - 1; i >= 0; --i)
		{
			Creature kCreature = kLIst1[i].GetComponent<Creature>();
			if (kCreature.IsDead)
			{
				ModelsUtils.changeToGhost(kCreature.Anim.Prefab, false);
				kCreature.Anim.showModel(1, -1, 0, 0);
			}
		}
	}

	private void __removeDeadCreatures()
	{
		List<GameObject> kLIst = Enemies;
		// Iterates backwards so that RemoveAt does not shift indices still to be visited.
		for (int i = kLIst.Count-1; i >= 0; --i)
		{
			Creature kCreature = kLIst[i].GetComponent<Creature>();
			if (kCreature.IsDead)
			{
				// The events controller is destroyed before the object. The slot is then set to
				// null and removed.
				kCreature.Anim.Prefab.GetComponent<AEEventsController>().destroy();
				UnityEngine.Object.Destroy(kLIst[i]);
				kLIst[i] = null;
				kLIst.RemoveAt(i);
			}
		}

		List<GameObject> kLIst1 = Allies;
		for (int i = kLIst1.Count-1; i >= 0; --i)
		{
			Creature kCreature = kLIst1[i].GetComponent<Creature>();
			if (kLIst1[i].GetComponent<Creature>().IsDead)
			{
				kCreature.Anim.Prefab.GetComponent<AEEventsController>().destroy();
				UnityEngine.Object.Destroy(kLIst1[i]);
				kLIst1[i] = null;
				kLIst1.RemoveAt(i);
			}
		}
	}
	#endregion

	#region UPDATE
	public void update()
	{
		CharacterHitManager.Instance.update();					// Update counter attack manager.
		
		if(mSceneConfig != null)
		{
			mSceneConfig.update();
		}
		
		if(mTXMgr != null)
		{	
			mTXMgr.update();
		}

		if(mCharacterFXManager != null)
		{	
			mCharacterFXManager.update();
		}
		
		// The turn loop and state machine run only once everything they touch exists. Before that,
		// update only ticks the managers above.
		if (mCreatureSort != null && mGOEnemiesAnchor != null && mGOAlliesAnchor != null && mSceneConfig != null && mSceneConfig.CurrentScenario != null && mGOUI != null && mEnemiesMgr != null && mAlliesMgr != null)
		{	
			float initialAvatarProgress = mCreatureSort.getAvatarProgress(false);
			mCreatureSort.update();
			float finalAvatarProgress = mCreatureSort.getAvatarProgress(false);
			
			// The ally avatar switches to its ready idle, with _new true, when its progress
			// crosses 1.0 during this tick.
			if (AllyAvatar != null && initialAvatarProgress < 1.0f && finalAvatarProgress >= 1.0f)
			{
				__playAvatarIdleAnim(false, true);
			}
			
			// Victory means all enemies are dead, or, in a special dungeon, the boss is dead even
			// if others live.
			if (!mEnemiesMgr.AreAlive || (IsSpecialDungeon && GetBossCreature() != null && GetBossCreature().IsDead))
			{
				if (!mSceneConfig.IsLastWave)
				{
					// On a wave that is not the last, the outtro starts only from E_DO_ATTACK, so
					// a turn already under way finishes first.
					if (mCurrentState == Scene.eGameState.E_DO_ATTACK)
					{
						mCurrentState = Scene.eGameState.E_OUTTRO;
						TrackingStatesManager.TrackRuneWaveOver(TrackingStatesManager.eBattleResult.Victory);
					}
				}
				else
				{
					// With no scene object the win plays out on timers: dead removal, then the
					// victory animation, then the popup. With an object, the player must tap it to
					// continue.
					if(mGOObject == null)
					{
						// The state checks keep the tracking call and the new timer from repeating
						// on every frame once the win has been noted.
						if(mCurrentState != Scene.eGameState.E_WON_AND_WAIT_ANIMATIONS && mCurrentState != Scene.eGameState.E_WON_AND_WAIT_ANIMATIONS2 && mCurrentState != Scene.eGameState.E_IDLE)
						{
							mCrono = new Crono(3.0f);
							mCurrentState = Scene.eGameState.E_WON_AND_WAIT_ANIMATIONS;
							TrackingStatesManager.TrackRuneWaveOver(TrackingStatesManager.eBattleResult.Victory);
						}
						
					}
					else
					{
						// Reward by interaction
						if(mCurrentState != Scene.eGameState.E_WON_AND_WAIT_INTERACTION && mCurrentState != Scene.eGameState.E_IDLE)
						{
							mCurrentState = Scene.eGameState.E_WON_AND_WAIT_INTERACTION;
							mCrono = new Crono(0.0f);
							TrackingStatesManager.TrackRuneWaveOver(TrackingStatesManager.eBattleResult.Victory);
						}
					}
				}
			}
			else if(!IsPlayerAlive)
			{
				// Defeat goes straight to E_WON_AND_WAIT_ANIMATIONS2. Because IsPlayerAlive is
				// false there, that state opens the failure popup when its timer ends.
				if (mCurrentState != Scene.eGameState.E_WON_AND_WAIT_ANIMATIONS2 && mCurrentState != Scene.eGameState.E_IDLE)
				{
					mCrono = new Crono(3.0f);
					mCurrentState = Scene.eGameState.E_WON_AND_WAIT_ANIMATIONS2;
					TrackingStatesManager.TrackRuneWaveOver(TrackingStatesManager.eBattleResult.Lost);
				}
			}
			
			if (mGOUI.GetComponent<ScreenUI>().AutoMode)
			{
				if (mGOSelectedEnemyAutoMode != null)
				{
					EnemySelectedCircleVisible = true;
					// The circle is attached to the chosen enemy on every frame and dropped once
					// that enemy dies.
					mGOEnemySelected.GetComponent<CreatureSelection>().enable(mGOSelectedEnemyAutoMode.GetComponent<Creature>());
					
					if (mGOSelectedEnemyAutoMode.GetComponent<Creature>().IsDead)
					{
						mGOSelectedEnemyAutoMode = null;
						EnemySelectedCircleVisible = false;
					}
				}
				
				if (UIUtils.hasPressed())
				{
					GameObject enemy = __tapEnemy();
					// Tapping the enemy already chosen clears the choice. Tapping another enemy
					// picks it, and tapping nothing clears the choice too.
					if (enemy == mGOSelectedEnemyAutoMode)
					{
						mGOSelectedEnemyAutoMode = null;
						EnemySelectedCircleVisible = false;
					}
					else
					{
						mGOSelectedEnemyAutoMode = __tapEnemy();
						if (mGOSelectedEnemyAutoMode == null)
						{
							EnemySelectedCircleVisible = false;
						}
					}
				}
			}
			else
			{
				if (mGOSelectedEnemyAutoMode != null)
				{
					mGOSelectedEnemyAutoMode = null;
					EnemySelectedCircleVisible = false;
				}
			}

			if (mAlliesSummonAnimation != null)
			{
				// A finished summon animation is released, so the null checks in
				// E_WAIT_INTRO_FINISH can see that it is done.
				if (mAlliesSummonAnimation.IsFinished())
				{
					mAlliesSummonAnimation = null;
				}
				else
				{
					mAlliesSummonAnimation.Update();
				}
			}

			if (mEnemiesSummonAnimation != null)
			{
				if (mEnemiesSummonAnimation.IsFinished())
				{
					mEnemiesSummonAnimation = null;
				}
				else
				{
					mEnemiesSummonAnimation.Update();
				}
			}

			switch(mCurrentState)
			{																														
				case Scene.eGameState.E_WAITING_TO_LOAD:
					if(mSceneConfig != null && mSceneConfig.levelLoaded())
					{
						mCurrentState = Scene.eGameState.E_INIT;
					}
					break;
				case Scene.eGameState.E_INIT:			
					// Resets the per-wave UI and hit state, and stops turn-time updates until
					// E_SHOW_INTRO_ANIMATION turns them back on.
					mSceneConfig.CurrentScenario.updateSceneAnchors(mGOEnemiesAnchor, mGOAlliesAnchor);
					mGOUI.GetComponent<ScreenUI>().configureSwaps(mSceneConfig.NumSwaps);
					mCreatureSort.CanUpdateTurnTime = false;
					__lifebarsVisible(false);
					CharacterHitManager.Instance.reset();

					// Preloading runs only for a wave that was not rebuilt by a restart. The
					// previewer sits 1000 units up, with its own camera 10 units behind it at
					// depth -100.
					if (GlobalConfiguration.PRE_LOADING_ENABLED && !mCurrentWaveFromRestart)
					{
						if (mGOEffectsPreviewer == null)
						{
							mGOEffectsPreviewer = new GameObject();
							Vector3 v = mGOEffectsPreviewer.transform.position;
							v.y += 1000;
							mGOEffectsPreviewer.transform.position = v;
							mGOEffectsPreviewer.name = "EffectsPreviewer";
							
							mGOEffectsPreviewerCamera = new GameObject();
							mGOEffectsPreviewerCamera.transform.SetParent(mGOEffectsPreviewer.transform, false);
							mGOEffectsPreviewerCamera.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
							mGOEffectsPreviewerCamera.name = "EffectsPreviewerCamera";
							Camera kCam = mGOEffectsPreviewerCamera.AddComponent<Camera>();
							kCam.depth = -100;
						}
						mCurrentState = Scene.eGameState.E_PREVIEW;
					}
					else
					{
						mCurrentState = Scene.eGameState.E_INTRO;
					}

					// Runs on both branches: the allies are hidden, and their ghost-swapped
					// materials are saved for __restoreMaterials.
					__hideAllyCharacters();
					break;
				case Scene.eGameState.E_PREVIEW:
					// Preview effects
					if (GlobalConfiguration.PRE_LOADING_ENABLED && mGOEffectsPreviewer != null)
					{
						ActionsManager.SharedInstance.ResetPreloadedRequests(true);
						mAlliesMgr.preloadCreatureAssets(mGOEffectsPreviewer);
						mEnemiesMgr.preloadCreatureAssets(mGOEffectsPreviewer);
						
						if (mGOAllyAvatar != null)
						{
							// PRELOADER_REQUESTS is a bit set. Each flag tested with & turns
							// particle or sound preloading for the avatar on or off.
							if ((ActionsManager.PRELOADER_REQUESTS & ActionsManager.E_PRELOADING_REQUEST_PARTICLE) != 0)
							{
								mGOAllyAvatar.GetComponent<Avatar>().preloadAllParticleSpells(mGOEffectsPreviewer);
							}
							if ((ActionsManager.PRELOADER_REQUESTS & ActionsManager.E_PRELOADING_REQUEST_SOUND) != 0)
							{
								mGOAllyAvatar.GetComponent<Avatar>().preloadAllSounds(mGOEffectsPreviewer);
							}
						}

						previewNumbers();
					}

					mCurrentState = Scene.eGameState.E_WAIT_PREVIEW_FINISH;
					break;
				case Scene.eGameState.E_WAIT_PREVIEW_FINISH:
					if (GlobalConfiguration.PRE_LOADING_ENABLED && mGOEffectsPreviewer != null)
					{
						// Checked on each update until ActionsManager reports every preload done.
						// Without preloading, the state passes straight to E_INTRO.
						if (ActionsManager.SharedInstance.IsPreloadingFinished())
						{
							destroyPreviewer();
							mCurrentState = Scene.eGameState.E_INTRO;
						}
					}
					else
					{
						mCurrentState = Scene.eGameState.E_INTRO;
					}
					break;
				case Scene.eGameState.E_INTRO:																// wait the scene configuration for the intro maneouvre.
					// The tracked duration is the time since battle loading started, truncated to
					// an int, so 12.7 becomes 12.
					TrackingStatesManager.TrackRuneGameState(TrackingStatesManager.eGameState.Battle, TrackingStatesManager.eGameState.Map, (int)(TimeUtils.NowDouble() - TrackingStatesManager.Instance.StartLoadingBattleTimeStamp));
					PersistenceManager.Instance.LastMapPlayed = mSceneConfig.LevelSku;

					__hide();
					if (!IsSimulator && mGOUI != null)
					{
						if (mGOUI.GetComponent<ScreenUI>().Speed != PersistenceManager.Instance.SpeedSelected)
						{
							mGOUI.GetComponent<ScreenUI>().Speed = PersistenceManager.Instance.SpeedSelected;
						}
						mGOUI.GetComponent<ScreenUI>().AutoMode = false;
					}

					// After a restart the scenario intro is not started again, but the state still
					// waits for the intro to be finished.
					if (mSceneConfig.CurrentScenario.IntroIsSet)
					{
						if (!mCurrentWaveFromRestart)
						{
							mSceneConfig.CurrentScenario.restart ();
							mSceneConfig.CurrentScenario.startIntro();
						}
						mCurrentState = Scene.eGameState.E_WAIT_INTRO_FINISH;
					}
					else
					{
						mCurrentState = Scene.eGameState.E_WAIT_TURN_BARS;
					}

					// The ally summon animation always plays. After a restart the enemies are
					// already placed and only return to idle.
					mAlliesSummonAnimation = SummonAnimation.GetSummonAnimation(this, mSceneConfig, true);
					if (!mCurrentWaveFromRestart)
					{
						mEnemiesSummonAnimation = SummonAnimation.GetSummonAnimation(this, mSceneConfig, false);
					}
					else
					{
						__playEnemiesIdleAnim();
					}
					break;

				case Scene.eGameState.E_WAIT_INTRO_FINISH:
					// The simulator skips waiting for the intro and summon animations, so runs
					// advance without the visuals finishing.
					if((mSceneConfig.CurrentScenario.FinishedIntro && mAlliesSummonAnimation == null && mEnemiesSummonAnimation == null) || IsSimulator)
					{
						mCurrentState = Scene.eGameState.E_SHOW_INTRO_ANIMATION;
					}
					break;
				
				case Scene.eGameState.E_SHOW_INTRO_ANIMATION:
					__showWaveIntroScreen(0);
					mCreatureSort.CanUpdateTurnTime = true;
					__lifebarsVisible(true);
					mCurrentState = Scene.eGameState.E_WAIT_TURN_BARS;
					break;

				case Scene.eGameState.E_WAIT_TURN_BARS:															// In Combat loop -- Wait until one character has to do its attack.
					// Each visit marks everyone as in combat, drops dead creatures and obsolete
					// spells, and forgets the last turn's choices before asking the sort for the
					// next creature. The state stays here while no creature is due.
					__inCombat(true);
					__removeDead();
					__removeObsoleteSpells ();
					
					removePreviewParticles();
					
					mNextSpellIdx = -1;
					mNextAlly = null;
					mNextTarget = null;
					mNextAttacker = mCreatureSort.NextCreature;
					if(mNextAttacker != null)
					{	
						mCurrentState = Scene.eGameState.E_DO_ATTACK;
					}
					break;

				case Scene.eGameState.E_DO_ATTACK:
					if (mNextAttacker != null)
					{
						// Cooldowns tick at the start of a creature's turn, unless the previous
						// action was an avatar spell, which cleared the flag.
						if (mCanUpdateCooldownSpells)
						{
							mNextAttacker.updateCooldownSpells();
						}
						mCurrentState = Scene.eGameState.E_AFTER_START_OF_TURN;
					}
					break;
				case Scene.eGameState.E_AFTER_START_OF_TURN:
					__launchPassiveSpells(Spell.eLaunchCondition.AFTER_TURN_STARTS);
					mCurrentState = Scene.eGameState.E_WAIT_START_OF_TURN_TRIGGERS;
					break;
				case Scene.eGameState.E_WAIT_START_OF_TURN_TRIGGERS:
					{
						bool isUpdating = __isGameStateUpdating();
						if (!isUpdating)
						{
							// Start-of-turn passives must finish before the attacker acts. The
							// attacker's side then picks the enemy or the ally branch.
							mCurrentState = mNextAttacker.IsEnemy ? Scene.eGameState.E_DO_ENEMY_ATTACK : Scene.eGameState.E_DO_ALLY_ATTACK;
						}
					}
					break;

				case Scene.eGameState.E_DO_ENEMY_ATTACK:														// Let AI decide what to do.
					if (CanPerformActionByGameState)
					{
						__setBossSpells();
						// Relies on the attacker being an enemy; E_WAIT_START_OF_TURN_TRIGGERS
						// chooses this state only when IsEnemy is set.
						int sel1 = __getCharacter(true);
						Creature kCreature = Enemies[sel1].GetComponent<Creature>();

						if (!kCreature.isFrozen())
						{
							Avatar kAvatar = mCreatureSort.NextAvatar;
							// A due enemy avatar acts before the creature. When the AI uses the
							// avatar, the creature's own action waits for a later pass through
							// E_WAIT_TURN_BARS.
							if (kAvatar != null && kAvatar.IsEnemy)
							{
								if (AI.getBestMovementAvatar(kAvatar, Enemies, Allies))
								{
									mCreatureSort.resetTurnTime(kAvatar);
									mCurrentState = Scene.eGameState.E_WAIT_ENEMY_AVATAR_SPELLS_END;
									break;
								}
							}
									
							// A confused enemy gets the two team lists in reverse order compared
							// with the normal call below, so its own team takes the opponents'
							// place.
							if (kCreature.isConfused())
							{
								if (AI.getBestMovement (kCreature, Allies, Enemies, this))
								{
									mCurrentState = Scene.eGameState.E_PERFORM_ACTION;
								}
								else
								{
									mCreatureSort.resetTurnTime(mNextAttacker);
									mCurrentState = Scene.eGameState.E_STABILIZE;
								}
							}
							else if (AI.getBestMovement (kCreature, Enemies, Allies, this))
							{
								mCurrentState = Scene.eGameState.E_PERFORM_ACTION;
							}
							else
							{
								mCreatureSort.resetTurnTime(mNextAttacker);
								mCurrentState = Scene.eGameState.E_STABILIZE;
							}
						}
						else
						{
							// A frozen enemy loses its turn: its turn time resets and it goes
							// straight to the spell update.
							mCreatureSort.resetTurnTime(mNextAttacker);
							mCurrentState = Scene.eGameState.E_FINISH_ENEMY_ATTACK;
						}
					}
					break;

				case Scene.eGameState.E_WAIT_ENEMY_SPELLS_END:									// The spell animation is processed...
				{
					bool isUpdating = false;
					if (mNextAttacker != null)
					{
						isUpdating |= mNextAttacker.GetComponent<Creature>().hasSpellAbilitiesUpdating();
					}
					if (mGOEnemyAvatar != null && mGOEnemyAvatar.GetComponent<Avatar>() != null) 
					{
						isUpdating |= mGOEnemyAvatar.GetComponent<Avatar>().hasSpellIngredientsUpdating();
					}

					// Besides the attacker's and the enemy avatar's spells, hits still pending in
					// the hit manager keep the state waiting.
					if (!isUpdating && !CharacterHitManager.Instance.hasPending())				// Waits until all animation events are totally processed.
					{
						mCurrentState = Scene.eGameState.E_FINISH_ENEMY_ATTACK;
					}
					break;
				}

				case Scene.eGameState.E_WAIT_ENEMY_AVATAR_SPELLS_END:									// The spell animation is processed...
				{
					bool isUpdating = false;
					if (mGOEnemyAvatar != null && mGOEnemyAvatar.GetComponent<Avatar>() != null) 
					{
						isUpdating |= mGOEnemyAvatar.GetComponent<Avatar>().hasSpellIngredientsUpdating();
					}

					if (!isUpdating)				// Waits until all animation events are totally processed.
					{
						// After an enemy avatar spell the loop returns to the turn bars, where the
						// creature that was due is picked up again.
						mCurrentState = Scene.eGameState.E_WAIT_TURN_BARS;
					}
					break;
				}
				
				case Scene.eGameState.E_FINISH_ENEMY_ATTACK:													// End of the enemy attack. update cooldown spells
					int sel2 = __getCharacter(true);
					// Spell cooldowns advance once the enemy has finished. If the attacker is no
					// longer in Enemies, the state does not move.
					if (sel2 != -1)
					{
						Enemies[sel2].GetComponent<Creature>().updateSpells();
						mCurrentState = Scene.eGameState.E_STABILIZE;
					}
					break;

				case Scene.eGameState.E_DO_ALLY_ATTACK:														// Ally attack, update the UI and wait for the Ally to select its attack.
				{
					int sel3 = __getCharacter(false);
					Creature kCreature = null;
					CreatureActiveSpell kSpell = null;
					if (sel3 != -1)
					{
						kCreature = Allies[sel3].GetComponent<Creature>();
						kSpell = kCreature.getSpellAt(mGOUI.GetComponent<ScreenUI>().Selected);
						// If the UI's selected slot holds no spell for this ally, slots are tried
						// from 0 up to CreatureSpells, and the first one with a spell becomes the
						// selection.
						if (kSpell == null)
						{
							for (int i = 0 ; i < mGOUI.GetComponent<ScreenUI>().CreatureSpells ; i++)
							{
								mGOUI.GetComponent<ScreenUI>().Selected = i;
								kSpell = kCreature.getSpellAt(mGOUI.GetComponent<ScreenUI>().Selected);
								if(kSpell != null)
								{
									break;
								}
							}
						}
					}
					
					Creature kAlly = mNextAttacker;
					// Taps from the previous turn are cleared so they cannot choose this turn's
					// target.
					mGOTappedEnemy = mGOTappedAlly = null;
					if (kAlly.isFrozen())
					{
						mCreatureSort.resetTurnTime(mNextAttacker);
						kAlly.updateSpells();
						mCurrentState = Scene.eGameState.E_STABILIZE;
					}
					else
					{
						if (!mGOUI.GetComponent<ScreenUI>().AutoMode)
						{
							mGOAllySelected.GetComponent<CreatureSelection>().enable(kAlly);
						}
						mGOUI.GetComponent<ScreenUI>().configureSpells(kAlly, mGOAllyAvatar);
						__setBossSpells();
						mGOUI.GetComponent<ScreenUI>().enableSelected(kAlly);
						mGOUI.GetComponent<ScreenUI>().setVisibility(true, true);
						
						// An ally with no valid spell loses its turn the same way a frozen one
						// does.
						if (!kAlly.hasValidSpells())
						{
							mCreatureSort.resetTurnTime(mNextAttacker);
							kAlly.updateSpells();
							mCurrentState = Scene.eGameState.E_STABILIZE;
						}
						else
						{
							// This second visibility call shows the selection UI only when auto
							// mode is off.
							mGOUI.GetComponent<ScreenUI>().setVisibility(!mGOUI.GetComponent<ScreenUI>().AutoMode, false);
							mSceneConfig.CurrentScenario.updateLightForSelectedModel (Allies, kAlly);
							mCurrentState = Scene.eGameState.E_WAIT_FOR_SELECTION; 								// Once is ready, wait for the ally attack.					
						}
					}
				}
					break;

				case Scene.eGameState.E_WAIT_FOR_SELECTION:													// Wait until one spell is selected. 
				{
					if(CanPerformActionByGameState)
					{
						// Once the state timer finishes while the player is still choosing, a
						// random creature plays its funny idle and the timer is reset.
						if (mCurrentStateChrono.Finished)
						{
							__showRandomFunnyAnimation();
							mCurrentStateChrono.reset(-1);
						}
						
						int sel = __getCharacter(false);
						if(sel != -1)
						{
							Creature kAlly = Allies[sel].GetComponent<Creature>();
							if(kAlly != null)
							{
								if(mGOUI.GetComponent<ScreenUI>().AutoMode)													// AutoMode (Warning - AISys)
								{
									Avatar avatar = mCreatureSort.NextAvatar;
									// In auto mode the ally avatar acts first when it is due and
									// the AI takes it. Turn-time updates pause until its spell
									// finishes.
									if (avatar != null && !avatar.IsEnemy && AI.getBestMovementAvatar(avatar, Allies, Enemies))
									{
										mCreatureSort.resetTurnTime(avatar);
										mCreatureSort.CanUpdateTurnTime = false;
										mCurrentState = Scene.eGameState.E_WAIT_AVATAR_ALLY_SPELLS_END;
									}
									else if (AI.getBestMovement (kAlly, Allies, Enemies, this))
									{
										mCreatureSort.CanUpdateTurnTime = false;
										mCurrentState = Scene.eGameState.E_PERFORM_ACTION;
										// The ally's life bar is hidden while it acts; E_STABILIZE
										// shows the life bars again.
										kAlly.LifeBarVisible = false;
									}
									else
									{
										mCreatureSort.resetTurnTime(mNextAttacker);
										kAlly.updateSpells();
										mCurrentState = Scene.eGameState.E_STABILIZE;
									}
									__hide(false);
								}
								else if (kAlly.isConfused())
								{
									// A confused ally is moved by the AI with the team lists
									// reversed, like a confused enemy, and its turn time resets
									// before it acts.
									mCreatureSort.resetTurnTime(mNextAttacker);
									if (AI.getBestMovement (kAlly, Enemies, Allies, this))
									{
										mCurrentState = Scene.eGameState.E_PERFORM_ACTION;
									}
									else
									{
										mCurrentState = Scene.eGameState.E_STABILIZE;
									}
									__hide(false);
								}
								else
								{
									mCreatureSort.CanUpdateTurnTime = false;
									mGOUI.GetComponent<ScreenUI>().updateAlly(kAlly);											// Non-AutoMode - Ally spell selected...
									
									if (mGOUI.GetComponent<ScreenUI>().Selected != -1)
									{
										bool targetsOpp = kAlly.getSpellAt(mGOUI.GetComponent<ScreenUI>().Selected).targetsOpponent();
										// An avatar spell skips tapping and targets the first
										// entry of Enemies.
										if (IsAvatarSpellSelected && mGOAllyAvatar.GetComponent<Avatar>().getSpellAt(mGOUI.GetComponent<ScreenUI>().Selected) != null)
										{
											// Target the first opponent
											targetsOpp = true;
											mGOTappedEnemy = __getCreatures(true)[0];
											setCombatTarget(mGOTappedEnemy.GetComponent<Creature>());
											setSpellIdxSelected(mGOUI.GetComponent<ScreenUI>().Selected);
											mCurrentState = Scene.eGameState.E_PERFORM_ACTION;
											__hide(false);
										}
										else
										{
											// __tap fills mGOTappedEnemy or mGOTappedAlly only on
											// an accepted tap. While neither is set, the state
											// stays here and checks again on the next update.
											__tap(targetsOpp);
											if (targetsOpp)
											{
												// The spell decides whether the tapped creature is a
												// valid target. An invalid target leaves the state
												// unchanged, so the player can tap again.
												if (mGOTappedEnemy != null && kAlly.getSpellAt(mGOUI.GetComponent<ScreenUI>().Selected).IsValidTarget(kAlly, mGOTappedEnemy.GetComponent<Creature>()))
												{
													setCombatTarget(mGOTappedEnemy.GetComponent<Creature>());
													setSpellIdxSelected(mGOUI.GetComponent<ScreenUI>().Selected);
													mCurrentState = Scene.eGameState.E_PERFORM_ACTION;
													__hide(false);
												}
											}
											else if (mGOTappedAlly != null && kAlly.getSpellAt(mGOUI.GetComponent<ScreenUI>().Selected).IsValidTarget(kAlly, mGOTappedAlly.GetComponent<Creature>()))
											{
												setAllyTarget(mGOTappedAlly.GetComponent<Creature>());
												setSpellIdxSelected(mGOUI.GetComponent<ScreenUI>().Selected);
												mCurrentState = Scene.eGameState.E_PERFORM_ACTION;
												__hide(false);
											}
										}
									}
								}
							}
						}
						// Any move out of selection stops funny idles that are still playing.
						if (mCurrentState != Scene.eGameState.E_WAIT_FOR_SELECTION)
						{
							__stopRandomFunnyAnimation();
						}
					}
					break;
				}

				case Scene.eGameState.E_PERFORM_ACTION:															// Checks if there's a passive spell and then performs de action.
				{
					if (IsAvatarSpellSelected)
					{
						mCurrentState = Scene.eGameState.E_LAUNCH_AVATAR_SPELL;
					}
					else
					{
						// A creature spell resets the attacker's turn time before it runs. Attack
						// spells first queue the attacker's BEFORE_ATTACK_INGREDIENT passive and
						// reach E_LAUNCH_SPELL only after it has been handled.
						mCreatureSort.resetTurnTime(mNextAttacker);
						if (mNextAttacker.getSpellAt(mNextSpellIdx).containsAttack())
						{
							{
								TTrigger kAttackerTrigger = new TTrigger();
								kAttackerTrigger.launchCondition = Spell.eLaunchCondition.BEFORE_ATTACK_INGREDIENT;
								kAttackerTrigger.launchers.Clear();
								kAttackerTrigger.launchers.Add(mNextAttacker);

								mPassiveTriggerInfo.triggers.Clear();
								mPassiveTriggerInfo.triggers.Add(kAttackerTrigger);

								mPassiveTriggerInfo.nextState = Scene.eGameState.E_LAUNCH_SPELL;
								mCurrentState = Scene.eGameState.E_PERFORM_PASSIVE_TRIGGER;
							}
						}
						else
						{
							mCurrentState = Scene.eGameState.E_LAUNCH_SPELL;
						}
					}
				}
				break;
				
				case Scene.eGameState.E_LAUNCH_AVATAR_SPELL:														// Launch spell.
				{
					if (mGOAllyAvatar != null && mGOAllyAvatar.GetComponent<Avatar>() != null)
					{
						mCreatureSort.resetTurnTime(mGOAllyAvatar.GetComponent<Avatar>());
						Avatar kAvatar = mGOAllyAvatar.GetComponent<Avatar>();
						// An avatar spell then waits in E_WAIT_AVATAR_ALLY_SPELLS_END and clears
						// the UI selection. It also clears mCanUpdateCooldownSpells, so the next
						// creature turn does not tick cooldowns.
						kAvatar.getSpellAt(mNextSpellIdx).execute(kAvatar, mNextAlly ? (GameObject)mNextAlly.gameObject : null, mNextTarget ? (GameObject)mNextTarget.gameObject : null, true);
						mCurrentState = Scene.eGameState.E_WAIT_AVATAR_ALLY_SPELLS_END;
						mGOUI.GetComponent<ScreenUI>().unselect();
						mCanUpdateCooldownSpells = false;
					}
				}
				break;
				
				case Scene.eGameState.E_LAUNCH_SPELL:																// Launch spell.
				{
					// Bosses keep their life bar visible while acting; other attackers hide
					// theirs.
					if (!mNextAttacker.IsBoss)
					{
						mNextAttacker.LifeBarVisible = false;
					}
					mNextAttacker.getSpellAt(mNextSpellIdx).execute(mNextAttacker, mNextAlly ? (GameObject)mNextAlly.gameObject : null, mNextTarget ? (GameObject)mNextTarget.gameObject : null, true);
					
					if (mNextAttacker.IsEnemy)
					{
						mCurrentState = Scene.eGameState.E_WAIT_ENEMY_SPELLS_END;
					}
					else
					{
						mCurrentState = Scene.eGameState.E_WAIT_ALLY_SPELLS_END;
					}

					mCanUpdateCooldownSpells = true;
					break;
				}
				
				case Scene.eGameState.E_WAIT_AVATAR_ALLY_SPELLS_END:												// Wait until the launch event is processed and the spells are finished by Hit Manager.
				{
					bool isUpdating = false;
					if (mGOAllyAvatar != null && mGOAllyAvatar.GetComponent<Avatar>() != null) 
					{
						isUpdating |= mGOAllyAvatar.GetComponent<Avatar>().hasSpellIngredientsUpdating();
					}

					if (!isUpdating)
					{
						mCreatureSort.CanUpdateTurnTime = true;
						// Turn-time updates resume, and the UI returns to the first creature spell
						// slot.
						mGOUI.GetComponent<ScreenUI>().resetToCreatureSpell(0);
						mCurrentState = Scene.eGameState.E_WAIT_TURN_BARS;
					}
					break;
				}

				case Scene.eGameState.E_WAIT_ALLY_SPELLS_END:														// Wait until the launch event is processed and the spells are finished by Hit Manager.
				{
					bool isUpdating = __isGameStateUpdating();
					
					if(!isUpdating)
					{
						mCurrentState = Scene.eGameState.E_FINISH_ALLY_ATTACK;
					}
					break;
				}
				case Scene.eGameState.E_FINISH_ALLY_ATTACK:															// Ally attack, restore the UI and go back to the main sort list (loop).
					mCreatureSort.CanUpdateTurnTime = true;
					int sel4 = __getCharacter(false);
					if (sel4 != -1)
					{
						Allies[sel4].GetComponent<Creature>().updateSpells();
					}
					mCurrentState = Scene.eGameState.E_STABILIZE;
					break;

				case Scene.eGameState.E_STABILIZE:																		// Final stage of the spell cicle, remove the dead, stabilize the extra effects produced by spells.
					__lifebarsVisible(true);
					__removeDead();
					__removeObsoleteSpells();

					// mNextSpellIdx is reset to -1 in E_WAIT_TURN_BARS. It stays -1 unless a spell
					// index was stored this turn, and in that case the after-attack triggers are
					// skipped.
					if (mNextSpellIdx >= 0)
					{
						if (mNextAttacker.getSpellAt(mNextSpellIdx).containsAttack())
						{
							mPassiveTriggerInfo.triggers.Clear();
							// On a critical hit, the attacker's AFTER_ATTACK_IS_CRITICAL is
							// queued, then the target's AFTER_ATTACK_IS_RECEIVED_CRITICAL.
							// Otherwise only the target's AFTER_ATTACK_IS_RECEIVED is queued. A
							// kill appends the attacker's AFTER_ATTACK_KILLED_CREATURE last.
							if (mNextAttacker.wasLastAttackCritical(mNextSpellIdx))
							{
								{
									TTrigger kAttackerTrigger = new TTrigger();
									kAttackerTrigger.launchCondition = Spell.eLaunchCondition.AFTER_ATTACK_IS_CRITICAL;
									kAttackerTrigger.launchers.Add(mNextAttacker);
									mPassiveTriggerInfo.triggers.Add(kAttackerTrigger);
								}
								{
									TTrigger kTargetTrigger = new TTrigger();
									kTargetTrigger.launchCondition = Spell.eLaunchCondition.AFTER_ATTACK_IS_RECEIVED_CRITICAL;
									kTargetTrigger.launchers.Add(mNextTarget);
									mPassiveTriggerInfo.triggers.Add(kTargetTrigger);
								}
							}
							else
							{
								{
									TTrigger kTargetTrigger = new TTrigger();
									kTargetTrigger.launchCondition = Spell.eLaunchCondition.AFTER_ATTACK_IS_RECEIVED;
									kTargetTrigger.launchers.Add(mNextTarget);
									mPassiveTriggerInfo.triggers.Add(kTargetTrigger);
								}
							}

							// mNextTarget must be set whenever the chosen spell contains an
							// attack.
							if (mNextTarget.IsDead)
							{
								TTrigger kTrigger = new TTrigger();
								kTrigger.launchCondition = Spell.eLaunchCondition.AFTER_ATTACK_KILLED_CREATURE;
								kTrigger.launchers.Add(mNextAttacker);
								mPassiveTriggerInfo.triggers.Add(kTrigger);
							}

							mPassiveTriggerInfo.nextState = Scene.eGameState.E_BEFORE_END_OF_TURN;
							mCurrentState = Scene.eGameState.E_PERFORM_PASSIVE_TRIGGER;
						}
						else
						{
							mCurrentState = Scene.eGameState.E_BEFORE_END_OF_TURN;
						}
					}
					else
					{																						
						mCurrentState = Scene.eGameState.E_BEFORE_END_OF_TURN;
					}
					break;

				case Scene.eGameState.E_BEFORE_END_OF_TURN:
					__launchPassiveSpells(Spell.eLaunchCondition.BEFORE_TURN_ENDS);
					mCurrentState = Scene.eGameState.E_WAIT_END_OF_TURN_TRIGGERS;
					break;

				case Scene.eGameState.E_WAIT_END_OF_TURN_TRIGGERS:
					{
						bool isUpdating = __isGameStateUpdating();
						if (!isUpdating)
						{
							mCurrentState = Scene.eGameState.E_END_OF_TURN;
						}
					}
					break;

				case Scene.eGameState.E_END_OF_TURN:
					// The end of the turn waits until the scenario intro has finished before the
					// turn's choices are cleared.
					if(mSceneConfig.CurrentScenario.FinishedIntro)
					{
						__lifebarsVisible(true);
						__removeDead();
						__removeObsoleteSpells();

						mNextAttacker = null;
						mNextAlly = null;
						mNextTarget = null;
						
						mCurrentState = Scene.eGameState.E_WAIT_TURN_BARS;
						mGOUI.GetComponent<ScreenUI>().resetToCreatureSpell(0);
					}
					break;

				case Scene.eGameState.E_OUTTRO:																// Having a wave won, we have to destroy the enemies.
					// Both delays read the state timer, which restarts on entering each state. The
					// outtro waits past 1.0 before handling the dead, then past 1.0 again before
					// removing them.
					if (mCurrentStateChrono.CurrentTime > 1.0f)
					{
						__fadeOutDeadCreatures();
						mCurrentState = Scene.eGameState.E_NEXT_WAVE_ANIMS;
					}
					break;
					
				case Scene.eGameState.E_NEXT_WAVE_ANIMS:
					if (mCurrentStateChrono.CurrentTime > 1.0f)
					{
						__removeDeadCreatures();
						mCurrentState = Scene.eGameState.E_NEXT_WAVE;
						
						if (GlobalConfiguration.PRE_LOADING_ENABLED)
						{
							// Preloads the next wave's enemy assets into the previewer.
							ActionsManager.SharedInstance.ResetPreloadedRequests(false);
							mEnemiesMgr.preloadCreatureAssets(mGOEffectsPreviewer);
						}
					}
					break;

				case Scene.eGameState.E_NEXT_WAVE:
					// Cleared so that a later pass through the intro states treats the wave as a
					// fresh one.
					mCurrentWaveFromRestart = false;
					nextWave();
					mCurrentState = Scene.eGameState.E_WAIT_FINISH_ENEMY_INTRO_ANIMS;
					break;

				case Scene.eGameState.E_WAIT_FINISH_ENEMY_INTRO_ANIMS:
					bool allFinished = __animationsFinished(false);
					if (allFinished)
					{
						mGOUI.GetComponent<ScreenUI>().setVisibility(true, true);
						mGOUI.GetComponent<ScreenUI>().setVisibility(false, false);
						__showWaveIntroScreen(0);
						if (IsBossWave)
						{
							playCameraAction (Scenario.eCameraType.E_CAMERA_BOSS_IN, Scenario.SPEED_FOR_CAMERA_BOSS_IN);
						}
						if (mGOEnemyAvatar)
						{
							__playAvatarIdleAnim(false, false);
						}
						mCurrentState = Scene.eGameState.E_OUTTRO_NEXT_WAVE;
					}
					break;

				case Scene.eGameState.E_OUTTRO_NEXT_WAVE:
					if(mSceneConfig.CurrentScenario.FinishedWaveTransition)
					{
						mCurrentState = Scene.eGameState.E_WAIT_TURN_BARS;
						__lifebarsVisible(true);
						__restoreMaterials();
					}
					break;

				case Scene.eGameState.E_IDLE:
					break;
				case Scene.eGameState.E_WON_AND_WAIT_ANIMATIONS:
					// Fires only on the frame in which the timer's time passes 2.0: the time minus
					// this frame's delta is still below 2.0.
					if (mCrono.CurrentTime > 2.0f && mCrono.CurrentTime - UnityEngine.Time.deltaTime < 2.0f)
					{
						__fadeOutDeadCreatures();
					}
					if (mCrono != null && mCrono.Finished)
					{
						__removeDeadCreatures();
						// After removal, a fresh timer created with 3.0 covers the victory
						// animation before the popup state.
						mCrono = new Crono(3.0f);
						__playAlliesVictoryAnim();		//Allies Win animation.
						mCurrentState = Scene.eGameState.E_WON_AND_WAIT_ANIMATIONS2;
					}
					break;
				case Scene.eGameState.E_WON_AND_WAIT_ANIMATIONS2:
					// && binds before ||, so the simulator leaves at once while normal play waits
					// for the timer. The popup chosen depends on whether any ally is alive.
					if (mCrono != null && mCrono.Finished || IsSimulator)
					{
						mCurrentState = Scene.eGameState.E_IDLE;
						if (IsPlayerAlive)
						{
							__victoryPopup();
						}
						else
						{
							__defeatPopup();
						}	
					}
					break;
				case Scene.eGameState.E_WON_AND_WAIT_INTERACTION:
					{
						// Entering this state sets a zero-length timer. When it is done and the
						// object is not updating, the object is given clean and idle and the timer
						// is set to null. A null timer then plays the victory animation and starts
						// a wait of 5 to 15. The cycle repeats until __tapObject reports a tap.
						if (mCrono == null)
						{
							mCrono = new Crono(UnityEngine.Random.Range(5.0f, 15.0f));
							__playAlliesVictoryAnim();
						}
						else if (mCrono != null && mCrono.Finished && !mGOObject.GetComponent<AnimatedObject>().Updating)
						{
							mGOObject.GetComponent<AnimatedObject>().clean();
							mGOObject.GetComponent<AnimatedObject>().idle(0);
							mCrono = null;
						}
						
						if(__tapObject())
						{
							mCurrentState = Scene.eGameState.E_IDLE;
							__victoryPopup();
						}
						break;
					}
				case Scene.eGameState.E_PERFORM_PASSIVE_TRIGGER:
					// Handles one launcher per visit. It takes the front launcher of the first
					// trigger, drops the trigger once it is empty, and waits for the spell before
					// the next one. Triggers [critical: attacker] and [received critical: target]
					// take two visits before nextState.
					if (mPassiveTriggerInfo.triggers.Count > 0)
					{
						TTrigger kTrigger = mPassiveTriggerInfo.triggers[0];
						if (kTrigger.launchers.Count > 0)
						{
							Creature kCreatureTriggered = kTrigger.launchers[0];
							kTrigger.launchers.RemoveAt(0);
							if (kTrigger.launchers.Count == 0)
							{
								mPassiveTriggerInfo.triggers.RemoveAt(0);
							}

							// Launch passive spell
							CreaturePassiveSpell passiveSpell = kCreatureTriggered.getPassiveSpell();
							if (passiveSpell != null)
							{
								// Executability is tested with the turn's attacker and target,
								// while the triggered creature is the one passed as caster to
								// execute.
								if (passiveSpell.isExecutable(kTrigger.launchCondition, mNextAttacker, mNextTarget))
								{
									passiveSpell.execute(kCreatureTriggered, mNextAlly ? (GameObject)mNextAlly.gameObject : null, mNextTarget ? (GameObject)mNextTarget.gameObject : null, true);
								}
							}
							mCurrentState = Scene.eGameState.E_WAIT_PASSIVE_TRIGGER;
						}
					}
					else
					{
						mCurrentState = mPassiveTriggerInfo.nextState;
					}
					break;

				case Scene.eGameState.E_WAIT_PASSIVE_TRIGGER:
					if (!__isGameStateUpdating())
					{
						mCurrentState = Scene.eGameState.E_PERFORM_PASSIVE_TRIGGER;
					}
					break;
			}
		}
	}
	#endregion
}
