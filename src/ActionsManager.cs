/*
 * Queues character actions for playback on AEEventsController timelines, tracks battle creatures
 * to compute battle bounds, preloads particle, projectile and sound assets named by action events,
 * and expands an action's hit events into a flat list of expected hits. PlayAction builds a
 * CachedActionToPlay, queues it and tries UpdateCachedActions at once; Update keeps retrying each
 * frame until the controller's action time reaches the cached time plus the offset. The preload
 * methods fill m_kPreloadingRequests under a mutex, and Update then starts loading coroutines,
 * attaches textures to the container and removes each request when its timer ends, updating
 * progress. GetActionHitInfo groups sorted hit events into normal and repeater fragments, then
 * unrolls them per target and per repeat count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using System.Threading;

public class ActionsManager : MonoBehaviour {

	/// <summary>
	/// Paths of sounds already handled by the sound branch of the load coroutine, so each clip's
	/// audio data is loaded once; UnloadPreloadedSounds removes these clips, and
	/// ResetPreloadedRequests clears the list when bForceCleanSounds is true.
	/// </summary>
	private List<string> m_kPreloadedSounds = new List<string>();

	/// <summary>
	/// One expected hit produced by GetActionHitInfo. While fragments are being built, the same
	/// type also records a hit's classification, its repeat count, and later hits of the same type
	/// nested in m_kHitsInfoInternal; the flattened output uses only target, type and ingredient
	/// flag.
	/// </summary>
	public class HitInfo {
		/// <summary>
		/// NORMAL marks a hit outside any repeater. REPEATER_TARGET means the enclosing repeater
		/// has AllTargets set, REPEATER_N means the hit lies inside the repeat window with Repeats
		/// &gt; 0, and TARGET_AND_N means both. E_HIT_REPEATER is the fragment type and the type of
		/// every unrolled repeater hit; UNKNOWN is the unset starting value.
		/// </summary>
		public enum eHitType {
			E_HIT_NORMAL = 0,
			E_HIT_REPEATER = 1,
			E_HIT_REPEATER_TARGET = 2,
			E_HIT_REPEATER_N = 3,
			E_HIT_REPEATER_TARGET_AND_N = 4,
			E_HIT_UNKNOWN = 5
		}

		public eHitType m_eHitType;
		public GameObject m_kTarget;
		/// <summary>
		/// Copied from the hit effect's optional HitOnlyIngredients JSON flag; false when the key
		/// is absent.
		/// </summary>
		public bool m_bIsOnlyForIngredients;
		/// <summary>
		/// Extra executions beyond the first, set only for the _N types; a value of 2 yields 3
		/// executions when unrolled.
		/// </summary>
		public int m_iNumRepeats;
		/// <summary>
		/// Later hits of the same type within one repeater fragment collect here instead of in the
		/// fragment list; each one adds a hit per execution of this entry when flattened.
		/// </summary>
		public List<HitInfo> m_kHitsInfoInternal;

		public HitInfo() {
			m_kTarget = null;
			m_kHitsInfoInternal = new List<HitInfo>();
		}
	}

	/// <summary>
	/// Run of consecutive hits that are either all outside repeaters (NORMAL) or all inside the
	/// same repeater event (REPEATER, with m_kRelatedRepeater set to that event).
	/// </summary>
	private class ActionsFragment {
		public HitInfo.eHitType m_eActionsFragmentType;
		public ActionEvent m_kRelatedRepeater;
		public List<HitInfo> m_kHitsInfo;
		
		public ActionsFragment() {
			m_eActionsFragmentType = HitInfo.eHitType.E_HIT_UNKNOWN;
			m_kRelatedRepeater = null;
			m_kHitsInfo = new List<HitInfo>();
		}
	}

	/// <summary>
	/// Deferred PlayAction request. m_fCurrentTimeCached is the controller's action time when the
	/// request was made, so the request becomes due once that controller's time has advanced by
	/// m_fTimeOffset.
	/// </summary>
	private class CachedActionToPlay {
		public GameObject m_kModel;
		public List<GameObject> m_kTargets;
		public AEEventsController m_kEventsControllerToUse;
		public CharacterAction m_kActionToPlay;
		public float m_fTimeScale;
		public float m_fTimeOffset;
		public string m_strJSONParams;
		public bool m_bKillAllPreviousActions;
		public bool m_bOnlyIfNothingIsPlaying;
		public bool m_bIsCritical;
		public double m_fCurrentTimeCached;

		public CachedActionToPlay(double fCurrentTimeCached) {
			m_fCurrentTimeCached = fCurrentTimeCached;
		}
	}

	private List<ActionsFragment> m_kActionsFragments;
	List<CachedActionToPlay> m_kCachedActionsToPlay;

	/// <summary>
	/// Request types take the distinct bit values 1, 2 and 4; PRELOADER_REQUESTS starts with only
	/// the sound bit set.
	/// </summary>
	public static readonly int E_PRELOADING_REQUEST_PARTICLE = 1;
	public static readonly int E_PRELOADING_REQUEST_PROJECTILE = 2;
	public static readonly int E_PRELOADING_REQUEST_SOUND = 4;
	public static int PRELOADER_REQUESTS = ActionsManager.E_PRELOADING_REQUEST_SOUND;

	/// <summary>
	/// One asset to preload. Its flags advance in order: Processed when Update starts the
	/// coroutine, Loaded when the coroutine ends, Preloading when Update has handled the loaded
	/// asset; Update removes the request once Preloading is set and its timer reports finished.
	/// </summary>
	private class PreloadingRequest {
		/// <summary>
		/// Duration passed to m_kPreloadingTimer.Start after a particle or projectile's textures
		/// are attached, keeping the request queued until it elapses.
		/// </summary>
		public static readonly float PRELOAD_TIME = 100f;

		public int m_kPreloadingType;
		public GameObject m_kPreloadingContainer;
		public DeltaTimer m_kPreloadingTimer;
		public GameObject m_kPreloadingGameObject;

		public bool m_bPreloadingRequestProcessed;
		public bool m_bPreloadingRequestLoaded;
		public bool m_bPreloading;
		public string m_strPreloadingPath;
		/// <summary>
		/// Bundle ID from the preload call, kept only when the effect's FromModel flag is set;
		/// otherwise empty.
		/// </summary>
		public string m_strPreloadingBundleID;

		/// <summary>
		/// UTC tick count when Update started this request, stored as a double; m_iNeededTime holds
		/// the elapsed milliseconds computed from it.
		/// </summary>
		public double m_iStartTimeLoad;
		public double m_iNeededTime;

		public PreloadingRequest() {
			m_kPreloadingType = -1;
			m_bPreloading = false;
			m_kPreloadingGameObject = null;
			m_kPreloadingContainer = null;
			m_strPreloadingPath = string.Empty;
			m_strPreloadingBundleID = string.Empty;
			m_bPreloadingRequestProcessed = false;
			m_bPreloadingRequestLoaded = false;
			m_kPreloadingTimer = new DeltaTimer (false);
		}
	}

	/// <summary>
	/// Pending preload work. The __Preload helpers add to it and Update drains it, and both take
	/// m_kPreloadingRequestsMutex before touching the list.
	/// </summary>
	private List<PreloadingRequest> m_kPreloadingRequests = new List<PreloadingRequest>();

	Mutex m_kPreloadingRequestsMutex;
	/// <summary>
	/// Running count of requests queued by Preload calls since the last reset, used as the
	/// denominator of the progress fraction; for example, 40 in total with 10 left gives 0.75.
	/// </summary>
	int m_iPreloadingRequestTotal;
	float m_fPreloadingProgressPercentage;

	private static ActionsManager s_pInstance = null;

	/// <summary>
	/// Creates the component through GameContext.AddMainComponent on first access and returns the
	/// same instance afterwards.
	/// </summary>
	public static ActionsManager SharedInstance {
		get {
			if (s_pInstance == null) {
				s_pInstance = GameContext.AddMainComponent<ActionsManager>();
			}
			return s_pInstance;
		}
	}

	/// <summary>
	/// Tests for an instance without the side effect of SharedInstance, which would create one.
	/// </summary>
	public static bool IsAlive() {
		return (s_pInstance != null);
	}

	/// <summary>
	/// Coroutine that loads one request. Particles and projectiles are loaded asynchronously from
	/// Resources and instantiated under the container unless a child named after the asset plus
	/// "(Clone)" (the name Instantiate gives the copy) already exists, so each asset is kept once
	/// per container. Sounds get their clip data loaded once per path.
	/// </summary>
	private IEnumerator LoadPloadingGOAsync(PreloadingRequest kRequest) {
		 
		if (kRequest.m_kPreloadingType == E_PRELOADING_REQUEST_PARTICLE || kRequest.m_kPreloadingType == E_PRELOADING_REQUEST_PROJECTILE) {
			ResourceRequest kResourceRequest = Resources.LoadAsync (kRequest.m_strPreloadingPath);
			// Suspends the coroutine until the asynchronous load completes.
			yield return kResourceRequest;
			if (kResourceRequest.asset != null && kRequest.m_kPreloadingContainer != null && kRequest.m_kPreloadingContainer.transform.FindChild (kResourceRequest.asset.name + "(Clone)") == null) {
				kRequest.m_kPreloadingGameObject = Instantiate (kResourceRequest.asset) as GameObject;
				kRequest.m_kPreloadingGameObject.transform.SetParent (kRequest.m_kPreloadingContainer.transform, false);
			}
		}
		if (kRequest.m_kPreloadingType == E_PRELOADING_REQUEST_SOUND) {
			if (!m_kPreloadedSounds.Contains(kRequest.m_strPreloadingPath)) {
				AudioClip kClip = GameAudioManager.SharedInstance.GetAudioClip(kRequest.m_strPreloadingPath);	
				if (kClip != null) {
					Debug.LogWarning("E_PRELOADING_REQUEST_SOUND: " + kRequest.m_strPreloadingPath);
					kClip.LoadAudioData();
				}
				// The path is recorded even when no clip is found, so a missing sound is not
				// looked up again.
				m_kPreloadedSounds.Add(kRequest.m_strPreloadingPath);
			}
		}

		// Set even when nothing was instantiated, so Update can still advance and remove the
		// request.
		kRequest.m_bPreloadingRequestLoaded = true;
	}

	[HideInInspector]
	public double m_fLastUpdateTime;

	/// <summary>
	/// Creates the lists, bounds and mutex that the other methods use without null checks, so those
	/// methods need Awake to have run first.
	/// </summary>
	void Awake() {
		m_kCachedActionsToPlay = new List<CachedActionToPlay>();
		m_kBattleCreatures = new List<GameObject> ();
		m_kTemporaryTargets = new List<GameObject>();
		m_kHitEvents = new List<ActionEvent>();
		m_kRepeaterEvents = new List<ActionEvent>();
		m_kActionsFragments = new List<ActionsFragment>();
		m_kBattleBounds = new AABB();
		m_kBattleCreaturesBounds = new AABB();

		m_kPreloadingRequestsMutex = new Mutex ();
	}

	void Start () {
	}

	/// <summary>
	/// Rebuilds m_kBattleCreaturesBounds from each creature's box collider placed at the creature's
	/// position, and adds the same collider bounds to m_kBattleBounds at the origin. Both sizes are
	/// then rotated by a single rotation and have x and z made positive before SetRotatedSize.
	/// </summary>
	void UpdateBattleBounds() {
		m_kBattleCreaturesBounds.Empty();

		Quaternion kBoundsRot = Quaternion.identity;

		for (int i=0; i<m_kBattleCreatures.Count; i++) {
			BoxCollider kBoxCollider = m_kBattleCreatures[i].GetComponentInChildren<BoxCollider>();
			if (kBoxCollider) {
				m_kBattleBounds.AddBounds (Vector3.zero, kBoxCollider.bounds, Quaternion.identity);
				m_kBattleCreaturesBounds.AddBounds (m_kBattleCreatures[i].transform.position, kBoxCollider.bounds, Quaternion.identity);
			}
			// Only the last creature in the list supplies the rotation, and only if it has a
			// parent; otherwise the identity rotation is used.
			if (i == (m_kBattleCreatures.Count - 1) && m_kBattleCreatures[i].transform.parent != null) {
				kBoundsRot = m_kBattleCreatures[i].transform.parent.rotation;
			}
		}

		Vector3 kBattleBoundsSize = m_kBattleBounds.GetBounds().size;
		// Rotating a size vector can make components negative; a 90 degree turn about y maps
		// (2,1,4) to (4,1,-2), so x and z are made positive again while y is left as rotated.
		kBattleBoundsSize = kBoundsRot * kBattleBoundsSize;
		kBattleBoundsSize.x = Mathf.Abs(kBattleBoundsSize.x);
		kBattleBoundsSize.z = Mathf.Abs(kBattleBoundsSize.z);
		m_kBattleBounds.SetRotatedSize(kBattleBoundsSize);

		Vector3 kBattleBoundsSizeCreatures = m_kBattleCreaturesBounds.GetBounds().size;
		kBattleBoundsSizeCreatures = kBoundsRot * kBattleBoundsSizeCreatures;
		kBattleBoundsSizeCreatures.x = Mathf.Abs(kBattleBoundsSizeCreatures.x);
		kBattleBoundsSizeCreatures.z = Mathf.Abs(kBattleBoundsSizeCreatures.z);
		m_kBattleCreaturesBounds.SetRotatedSize(kBattleBoundsSizeCreatures);
	}

	/// <summary>
	/// Hands a due cached action to its controller, starting at the controller's current action
	/// time. The optional clearing runs before the playing check, so it decides the branch: if an
	/// action is still playing, the new one is layered with AddSecondaryAction; otherwise it
	/// becomes the main action through AddAction.
	/// </summary>
	void PlayActionInternal(CachedActionToPlay kCachedAction) {
		if (kCachedAction.m_bKillAllPreviousActions) {
			kCachedAction.m_kEventsControllerToUse.CleanActions();
		}

		bool bFirstActionToPlay = true;
		AEEventsController.AETimeLineAction kCurrentAction = GetCurrentPlayingAction(kCachedAction.m_kModel, kCachedAction.m_kEventsControllerToUse);

		if (kCurrentAction != null) {
			kCachedAction.m_kEventsControllerToUse.AddSecondaryAction(kCachedAction.m_kActionToPlay,   kCachedAction.m_kTargets, kCachedAction.m_strJSONParams,
			                                            kCachedAction.m_bIsCritical,  kCachedAction.m_fTimeScale, kCachedAction.m_kEventsControllerToUse.m_fCurrentActionsTime);
			bFirstActionToPlay = false;
		}

		if (bFirstActionToPlay) {
			kCachedAction.m_kEventsControllerToUse.AddAction(kCachedAction.m_kActionToPlay,   kCachedAction.m_kTargets, kCachedAction.m_strJSONParams,
			                                   kCachedAction.m_bIsCritical,  kCachedAction.m_fTimeScale, kCachedAction.m_kEventsControllerToUse.m_fCurrentActionsTime);
		}
	}

	/// <summary>
	/// Walks the queue backwards so RemoveAt does not skip entries. An entry fires when its
	/// controller's time reaches the cached time plus the offset (cached at 3.0 with offset 0.5, it
	/// waits until 3.5); with m_bOnlyIfNothingIsPlaying it also waits until the controller has no
	/// current action. Entries not yet due stay queued for the next call.
	/// </summary>
	void UpdateCachedActions() {
		for (int i=m_kCachedActionsToPlay.Count-1; i>=0; i--) {
			CachedActionToPlay kCachedAction = m_kCachedActionsToPlay[i];

			if (kCachedAction.m_kEventsControllerToUse.m_fCurrentActionsTime >= kCachedAction.m_fCurrentTimeCached + kCachedAction.m_fTimeOffset) {
				if (!kCachedAction.m_bOnlyIfNothingIsPlaying || (kCachedAction.m_bOnlyIfNothingIsPlaying && (kCachedAction.m_kEventsControllerToUse.GetCurrentPlayingAction() == null)  )) {
					PlayActionInternal(kCachedAction);
					m_kCachedActionsToPlay.RemoveAt(i);
				}
			}
		}
	}

	// The idea is that if the action is the replacement of another while the other is running
	// this method re-calculates the duration rages of this action with which the previous one
	// is playing right now.
	public static void StretchActionEvents(ref List<ActionEvent> kActionEvents, float fCurrentActionTime, float fNewActionTime) {
		for (int i=0; i<kActionEvents.Count; i++) {
			// Start and duration are fractions of the action, with 1.0 as its end. The factor is
			// the running action's length over the new one's; for example, 2 over 4 gives 0.5,
			// which halves every start and duration.
			float fStretchFactor = fCurrentActionTime/fNewActionTime;
			kActionEvents[i].m_fDurationTime = kActionEvents[i].m_fDurationTime * fStretchFactor;
			kActionEvents[i].m_fStartingTime = kActionEvents[i].m_fStartingTime * fStretchFactor;

			// An event that ends past 1.0 after scaling is clipped to end exactly at 1.0 when the
			// overrun is under 0.01, and keeps stretching; a larger overrun keeps the scaled times
			// but disables stretching. For example, start 0.6 with duration 0.405 overruns by
			// 0.005 and becomes duration 0.4.
			if (kActionEvents[i].m_fStartingTime + kActionEvents[i].m_fDurationTime > 1.0f) {

				float fExcessDuration = kActionEvents[i].m_fStartingTime + kActionEvents[i].m_fDurationTime - 1.0f;
				if (fExcessDuration < 0.01f) {
					kActionEvents[i].m_fDurationTime = 1.0f - kActionEvents[i].m_fStartingTime;
					kActionEvents[i].m_bStretchEnabled = true;
				}
				else {
					kActionEvents[i].m_bStretchEnabled = false;
				}
			}
			else {
				kActionEvents[i].m_bStretchEnabled = true;
			}

			// recalculate repeaters positions
			if (kActionEvents[i].m_strAEEffectName == "AEEffectRepeater") {
				// Repeater windows scale by the same factor and are capped at the event's new end.
				// The JSON is serialised back into the event, so GetActionHitInfo later reads the
				// updated RepeatLPos and RepeatRPos.
				JSONNode kParams = JSONNode.Parse(kActionEvents[i].m_strAEEffectJSONData);
				float fLeftRepeatingPos = kParams["RepeatLPos"].AsFloat * fStretchFactor;
				float fRightRepeatingPos = kParams["RepeatRPos"].AsFloat * fStretchFactor;
				if (fLeftRepeatingPos > kActionEvents[i].m_fStartingTime + kActionEvents[i].m_fDurationTime) {
					fLeftRepeatingPos = kActionEvents[i].m_fStartingTime + kActionEvents[i].m_fDurationTime;
				}
				if (fRightRepeatingPos > kActionEvents[i].m_fStartingTime + kActionEvents[i].m_fDurationTime) {
					fRightRepeatingPos = kActionEvents[i].m_fStartingTime + kActionEvents[i].m_fDurationTime;
				}
				// Written as strings built by concatenation; SimpleJSON's AsFloat parses them
				// back.
				kParams["RepeatLPos"] = string.Empty + fLeftRepeatingPos;
				kParams["RepeatRPos"] = string.Empty + fRightRepeatingPos;
			
				kActionEvents[i].m_strAEEffectJSONData = kParams.ToString();
			}
		}
	}


	/// <summary>
	/// With no targets, a new empty temporary list is passed on.
	/// </summary>
	public CharacterAction PlayAction(GameObject kModel, string strActionName, bool bIsCritical, float fTimeScale=1.0f,
									  float fTimeOffset=0.0f, bool bKillAllPreviousActions=false, bool bOnlyIfNothingIsPlaying=false, int iForcedControllerIdx=-1, string strJSONParams="{}") {
		// A fresh list is made for each call because the queued action keeps this reference until
		// it fires; clearing a shared list would change the targets of actions still waiting.
		m_kTemporaryTargets = new List<GameObject>();
		return PlayAction(kModel, m_kTemporaryTargets, strActionName, bIsCritical, fTimeScale,
		                  fTimeOffset, bKillAllPreviousActions, bOnlyIfNothingIsPlaying, iForcedControllerIdx, strJSONParams);
	}

	/// <summary>
	/// Wraps the single target in a new list, for the same reason, and forwards to the list
	/// overload.
	/// </summary>
	public CharacterAction PlayAction(GameObject kModel, GameObject kTarget, string strActionName, bool bIsCritical, float fTimeScale=1.0f,
	                                  float fTimeOffset=0.0f, bool bKillAllPreviousActions=false, bool bOnlyIfNothingIsPlaying=false, int iForcedControllerIdx=-1, string strJSONParams="{}") {
		m_kTemporaryTargets = new List<GameObject>();
		m_kTemporaryTargets.Add(kTarget);
		return PlayAction(kModel, m_kTemporaryTargets, strActionName, bIsCritical, fTimeScale,
		                  fTimeOffset, bKillAllPreviousActions, bOnlyIfNothingIsPlaying, iForcedControllerIdx, strJSONParams);
	}

	/// <summary>
	/// Picks the controller (the first AEEventsController in the children, or the
	/// iForcedControllerIdx-th one), looks up the named action, and queues a CachedActionToPlay
	/// stamped with the controller's current time. UpdateCachedActions runs right away, so a
	/// zero-offset action can start within this call. Returns the action even if it is still
	/// waiting, or null with a warning when the model, controller or action is missing.
	/// </summary>
	public CharacterAction PlayAction(GameObject kModel, List<GameObject> kTargets, string strActionName, bool bIsCritical, float fTimeScale=1.0f,
									  float fTimeOffset=0.0f, bool bKillAllPreviousActions=false, bool bOnlyIfNothingIsPlaying=false, int iForcedControllerIdx=-1, string strJSONParams="{}") {

		if (kModel != null) {
			AEEventsController pEventsControllerToUse = null;

			if (iForcedControllerIdx == -1) {
				pEventsControllerToUse = kModel.GetComponentInChildren<AEEventsController>();
			}
			else {
				AEEventsController[] pEventsControllers = kModel.GetComponentsInChildren<AEEventsController>();
				// An index past the number of controllers logs a warning and leaves no controller
				// selected.
				if (pEventsControllers != null && iForcedControllerIdx < pEventsControllers.Length) {
					pEventsControllerToUse = pEventsControllers[iForcedControllerIdx];
				}
				else {
					Debug.LogWarning("Trying to play an action (" + strActionName + ") but pEventsControllerToUse is not found.\npEventsControllers = " + pEventsControllers + "\niForcedControllerIdx = " + iForcedControllerIdx);
				}
			}

			if (pEventsControllerToUse != null) {
				// GetActionByName picks the controller again with the same index, so the action
				// comes from the controller chosen here.
				CharacterAction kActionToPlay = GetActionByName(kModel, strActionName, iForcedControllerIdx);
				if (kActionToPlay != null) {
					CachedActionToPlay kCachedAction = new CachedActionToPlay(pEventsControllerToUse.m_fCurrentActionsTime);
					kCachedAction.m_kEventsControllerToUse = pEventsControllerToUse;
					kCachedAction.m_kActionToPlay = kActionToPlay;
					kCachedAction.m_fTimeOffset = fTimeOffset;
					kCachedAction.m_fTimeScale = fTimeScale;

					kCachedAction.m_kModel = kModel;
					kCachedAction.m_kTargets = kTargets;
					kCachedAction.m_strJSONParams = strJSONParams;

					kCachedAction.m_bKillAllPreviousActions = bKillAllPreviousActions;
					kCachedAction.m_bOnlyIfNothingIsPlaying = bOnlyIfNothingIsPlaying;
					kCachedAction.m_bIsCritical = bIsCritical;


					m_kCachedActionsToPlay.Add(kCachedAction);	

					UpdateCachedActions();
					return kActionToPlay;
				}
				else {
					Debug.LogWarning("Trying to play an action (" + strActionName + ") that doesn't exist in model. Ask Gameplay/Designers");
				}
			}

		}
		// Reached on every failure path, including after the more specific warnings above.
		Debug.LogWarning("Trying to play an action (" + strActionName + ") but it couldn't be played");
		return null;
	}

	/// <summary>
	/// Creatures whose box colliders define both battle bounds; AddBattleCreature keeps them free
	/// of duplicates.
	/// </summary>
	List<GameObject> m_kBattleCreatures;
	AABB m_kBattleBounds;
	AABB m_kBattleCreaturesBounds;

	/// <summary>
	/// Ignores a creature already in the list and recomputes the bounds only when one is actually
	/// added.
	/// </summary>
	public void AddBattleCreature(GameObject pCreatureGO) {
		bool bAdd = true;
		for (int i=0; i<m_kBattleCreatures.Count; i++) {
			if (m_kBattleCreatures[i] == pCreatureGO) {
				bAdd = false;
				break;
			}
		}
		if (bAdd) {
			m_kBattleCreatures.Add (pCreatureGO);	
			UpdateBattleBounds();
		}
	}

	/// <summary>
	/// Removes the first match and recomputes the bounds; a creature not in the list changes
	/// nothing.
	/// </summary>
	public void RemoveBattleCreature(GameObject pCreatureGO) {
		for (int i=0; i<m_kBattleCreatures.Count; i++) {
			if (m_kBattleCreatures[i] == pCreatureGO) {
				m_kBattleCreatures.RemoveAt(i);

				UpdateBattleBounds();
				break;
			}
		}
	}

	/// <summary>
	/// Drops all pending requests and resets the progress total. With bForceCleanSounds the record
	/// of preloaded sounds is also cleared, so those paths load again on the next sound preload;
	/// the clips themselves are unloaded only by UnloadPreloadedSounds.
	/// </summary>
	public void ResetPreloadedRequests(bool bForceCleanSounds = true) {
		if (m_kPreloadingRequestsMutex.WaitOne ()) {
			if (bForceCleanSounds) {
				m_kPreloadedSounds.Clear ();		
			}
			m_kPreloadingRequests.Clear ();
			m_iPreloadingRequestTotal = 0;
		}
	}

	/// <summary>
	/// Does nothing while a performance test is running. Otherwise, for every AEEventsController
	/// under the object, it queues particle and projectile requests from both the element and the
	/// regular action lists.
	/// </summary>
	public void PreloadParticleSpells(GameObject pGameObject, GameObject container, string bundleID) {
		if (PerformanceTestManager.mInstance == null
		    || (PerformanceTestManager.mInstance != null && !PerformanceTestManager.Instance.IsPeformanceTestBeingExecuted())) {

			AEEventsController[] pEventsControllers = pGameObject.GetComponentsInChildren<AEEventsController> ();
			foreach (AEEventsController pEventsController in pEventsControllers) {
				CharacterAction kActionToPlay = null;
				if (pEventsController.m_kElementActionsData != null){
					List<CharacterAction> kElementCharacterActions = pEventsController.m_kElementActionsData.m_kCharacterActions;
				
					for (int i = 0; i < kElementCharacterActions.Count; ++i) {
						kActionToPlay = kElementCharacterActions [i];
						__PreloadParticleSpells (container, kActionToPlay, bundleID);
					}
				}
				if (pEventsController.m_kActionsData != null){
					List<CharacterAction> kCharacterActions = pEventsController.m_kActionsData.m_kCharacterActions;
				
					for (int i = 0; i < kCharacterActions.Count; ++i) {
						kActionToPlay = kCharacterActions [i];
						__PreloadParticleSpells (container, kActionToPlay, bundleID);
					}
				}
			}

			// The total grows by the whole queue size, not only by this call's additions; with 5
			// requests still pending and 3 new ones, it grows by 8.
			m_iPreloadingRequestTotal += m_kPreloadingRequests.Count;
			m_fPreloadingProgressPercentage = 0.0f;
		}
	}
	
	/// <summary>
	/// Turns each particle or projectile event of one action into a request whose path joins the
	/// JSON path and the selected name, so "FX/" and "Spark" give "FX/Spark". Events with empty
	/// JSON or other effect names are skipped. Matching uses Contains, so any effect name that
	/// includes AEEffectParticle or AEEffectProjectile qualifies.
	/// </summary>
	void __PreloadParticleSpells(GameObject container, CharacterAction characterAction,  string bundleID) {

		for (int k = 0; k < characterAction.m_kActionEvents.Count; ++k){
			string strParticlePath, strParticleName;
			bool bFromModel;
			ActionEvent kActionEvent = characterAction.m_kActionEvents[k];

			JSONNode pEffectParams = JSON.Parse(kActionEvent.m_strAEEffectJSONData);
			if (!string.IsNullOrEmpty(kActionEvent.m_strAEEffectJSONData)){
				pEffectParams = JSON.Parse(kActionEvent.m_strAEEffectJSONData);
			} else {
				continue;
			}
			int preloaderType = -1;
			if (kActionEvent.m_strAEEffectName.Contains("AEEffectParticle")) {
				strParticlePath = (string) pEffectParams["ParticlePath"];
				strParticleName = (string) pEffectParams["ParticleSelected"];
				bFromModel = pEffectParams["ParticleFromModel"].AsBool;
				preloaderType = E_PRELOADING_REQUEST_PARTICLE;
			} else if (kActionEvent.m_strAEEffectName.Contains("AEEffectProjectile")) {
				strParticleName = (string) pEffectParams["ProjectileSelected"];
				strParticlePath = (string) pEffectParams["ProjectilePath"];
				bFromModel = pEffectParams["ProjectileFromModel"].AsBool;
				preloaderType = E_PRELOADING_REQUEST_PROJECTILE;
			} else {
				continue;
			}

			// Each request is built and added while holding the mutex that Update also takes
			// before it touches the list.
			if (m_kPreloadingRequestsMutex.WaitOne ()) {
				PreloadingRequest pRequest = new PreloadingRequest ();
				pRequest.m_kPreloadingType = preloaderType;
				pRequest.m_kPreloadingContainer = container;
				pRequest.m_strPreloadingPath = strParticlePath + strParticleName;
				pRequest.m_strPreloadingBundleID = bFromModel ? bundleID : string.Empty;

				// Requests with an empty combined path are dropped.
				if (pRequest.m_strPreloadingPath != null &&
				    pRequest.m_strPreloadingPath.Length > 0) {
					m_kPreloadingRequests.Add (pRequest);
				}

				m_kPreloadingRequestsMutex.ReleaseMutex ();
			}
		}
	}

	/// <summary>
	/// Same walk and total and progress bookkeeping as PreloadParticleSpells, but it queues sound
	/// requests.
	/// </summary>
	public void PreloadSounds(GameObject pGameObject, GameObject container, string bundleID) {
		if (PerformanceTestManager.mInstance == null
		    || (PerformanceTestManager.mInstance != null && !PerformanceTestManager.Instance.IsPeformanceTestBeingExecuted())) {
			
			AEEventsController[] pEventsControllers = pGameObject.GetComponentsInChildren<AEEventsController>();
			foreach(AEEventsController pEventsController in pEventsControllers) {
				CharacterAction kActionToPlay = null;
				if (pEventsController.m_kElementActionsData != null){
					List<CharacterAction> kElementCharacterActions = pEventsController.m_kElementActionsData.m_kCharacterActions;
					
					for (int i = 0; i < kElementCharacterActions.Count; ++i) {
						kActionToPlay = kElementCharacterActions [i];
						__PreloadSounds (container, kActionToPlay, bundleID);
					}
				}
				if (pEventsController.m_kActionsData != null){
					List<CharacterAction> kCharacterActions = pEventsController.m_kActionsData.m_kCharacterActions;
					
					for (int i = 0; i < kCharacterActions.Count; ++i) {
						kActionToPlay = kCharacterActions [i];
						__PreloadSounds (container, kActionToPlay, bundleID);
					}
				}
			}
			
			m_iPreloadingRequestTotal += m_kPreloadingRequests.Count;
			m_fPreloadingProgressPercentage = 0.0f;
		}
	}
	
	/// <summary>
	/// Both path and name are read from SoundSelected and only the path is used, so the request
	/// path is the selected sound key itself, which the load coroutine passes to
	/// GameAudioManager.GetAudioClip.
	/// </summary>
	void __PreloadSounds(GameObject container, CharacterAction characterAction, string bundleID) {
		for (int k = 0; k < characterAction.m_kActionEvents.Count; ++k){
			string strParticlePath, strParticleName;
			bool bFromModel;
			
			ActionEvent kActionEvent = characterAction.m_kActionEvents[k];
			
			JSONNode pEffectParams = JSON.Parse(kActionEvent.m_strAEEffectJSONData);
			if (!string.IsNullOrEmpty(kActionEvent.m_strAEEffectJSONData)){
				pEffectParams = JSON.Parse(kActionEvent.m_strAEEffectJSONData);
			} else {
				continue;
			}
			int preloaderType = -1;
			if (kActionEvent.m_strAEEffectName.Contains("AEEffectSound")) {
				strParticlePath = (string) pEffectParams["SoundSelected"];
				strParticleName = (string) pEffectParams["SoundSelected"];
				bFromModel = pEffectParams["SoundFromModel"].AsBool;
				preloaderType = E_PRELOADING_REQUEST_SOUND;
			} else {
				continue;
			}
			
			if (m_kPreloadingRequestsMutex.WaitOne ()) {
				PreloadingRequest pRequest = new PreloadingRequest ();
				pRequest.m_kPreloadingType = preloaderType;
				pRequest.m_kPreloadingContainer = container;
				pRequest.m_strPreloadingPath = strParticlePath;
				pRequest.m_strPreloadingBundleID = bFromModel ? bundleID : string.Empty;
				
				if (pRequest.m_strPreloadingPath != null &&
				    pRequest.m_strPreloadingPath.Length > 0) {
					m_kPreloadingRequests.Add (pRequest);
				}
				
				m_kPreloadingRequestsMutex.ReleaseMutex();
			}
		}
	}

	/// <summary>
	/// Removes every clip recorded by the sound preload from GameAudioManager, then forgets the
	/// paths so they can be preloaded again.
	/// </summary>
	public void UnloadPreloadedSounds() {
		if (m_kPreloadedSounds != null && m_kPreloadedSounds.Count > 0 ) {
			for (int i=0; i<m_kPreloadedSounds.Count; i++) {
				GameAudioManager.SharedInstance.RemoveAudioClip(m_kPreloadedSounds[i]);
			}
			m_kPreloadedSounds.Clear ();
		}
	}

	/// <summary>
	/// Inserts before the first event with a strictly later start, so events with equal starts keep
	/// their insertion order; inserting 0.5 into [0.2, 0.5, 0.8] places it after the existing 0.5.
	/// </summary>
	void AddActionEventInSortedList(ref List<ActionEvent> kSortedList, ref ActionEvent kActionEvent) {
		bool bInserted = false;
		for (int i=0; i<kSortedList.Count; i++) {
			if (kActionEvent.m_fStartingTime < kSortedList[i].m_fStartingTime) {
				kSortedList.Insert(i, kActionEvent);
				bInserted = true;
				break;
			}
		}
		if (!bInserted) {
			kSortedList.Add(kActionEvent);
		}
	}

	/// <summary>
	/// Scratch lists reused by GetActionHitInfo for the sorted hit and repeater events of the
	/// action it is analysing; their contents are only meaningful during that call.
	/// </summary>
	List<ActionEvent> m_kHitEvents;
	List<ActionEvent> m_kRepeaterEvents;

	/// <summary>
	/// Searches the element actions first and the regular actions only if nothing matched. Within a
	/// list the last entry with a matching m_strAssignedGameAction wins, because the loop does not
	/// stop at the first match. Returns null for a null model, an out-of-range controller index or
	/// an unknown name.
	/// </summary>
	public CharacterAction GetActionByName(GameObject kModel, string strActionName, int iForcedControllerIdx=-1) {
		if (kModel != null) {
			AEEventsController pEventsControllerToUse = null;
			
			if (iForcedControllerIdx == -1) {
				pEventsControllerToUse = kModel.GetComponentInChildren<AEEventsController>();
			}
			else {
				AEEventsController[] pEventsControllers = kModel.GetComponentsInChildren<AEEventsController>();
				if (pEventsControllers != null && iForcedControllerIdx < pEventsControllers.Length) {
					pEventsControllerToUse = pEventsControllers[iForcedControllerIdx];
				}
			}
			
			if (pEventsControllerToUse != null) {
				CharacterAction pActionToPlay = null;

				if(pEventsControllerToUse.m_kElementActionsData != null) {
					List<CharacterAction> pCharacterActions = pEventsControllerToUse.m_kElementActionsData.m_kCharacterActions;
					
					// Look for the action among the elemental actions Ej: CAST_SPELL
					for (int i=0; i<pCharacterActions.Count; i++) {
						if (strActionName == pCharacterActions[i].m_strAssignedGameAction) {
							pActionToPlay = pCharacterActions[i];
						}
					}
				}

				if (pActionToPlay == null && pEventsControllerToUse.m_kActionsData != null) {
					// Look for the action among "match" actions. Ie: ATTACK, BLOCK, LAUGH, etc.
					List<CharacterAction> pCharacterActions = pEventsControllerToUse.m_kActionsData.m_kCharacterActions;
					for (int i=0; i<pCharacterActions.Count; i++) {
						if (strActionName == pCharacterActions[i].m_strAssignedGameAction) {
							pActionToPlay = pCharacterActions[i];
						}
					}
				}
				return pActionToPlay;
			}
		}
	
		return null;
	}

	/// <summary>
	/// Uses the forced controller when one is given, otherwise the first AEEventsController under
	/// the model; null if the model is null or has no controller.
	/// </summary>
	public AEEventsController.AETimeLineAction GetCurrentPlayingAction(GameObject kModel, AEEventsController pEventsControllerForced = null) {
		if (kModel != null) {
			AEEventsController pEventsController = null;
			if (pEventsControllerForced != null) {
				pEventsController = pEventsControllerForced;
			}
			else {
				pEventsController = kModel.GetComponentInChildren<AEEventsController>();
			}
			
			if (pEventsController) {
				return pEventsController.GetCurrentPlayingAction();
			}
		}
		return null;
	}

	/// <summary>
	/// True only when the request list is empty, including before anything has been queued; false
	/// while the mutex does not yet exist, that is, before Awake.
	/// </summary>
	public bool IsPreloadingFinished() {
		bool bIsPreloadingFinished = false;
		if (m_kPreloadingRequestsMutex != null) {
			if (m_kPreloadingRequestsMutex.WaitOne ()) {
				
				bIsPreloadingFinished = (m_kPreloadingRequests.Count == 0);
				m_kPreloadingRequestsMutex.ReleaseMutex ();
			}
		}
		return bIsPreloadingFinished;
	}

	/// <summary>
	/// True while any queued action for this model has not yet fired; entries leave the queue only
	/// in UpdateCachedActions.
	/// </summary>
	public bool HasCachedActions(GameObject kModel) {
		for (int i=0; i<m_kCachedActionsToPlay.Count; i++) {
			if (m_kCachedActionsToPlay[i].m_kModel == kModel) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Holds the list created by the most recent single-target or no-target PlayAction call.
	/// </summary>
	List<GameObject> m_kTemporaryTargets;

	/// <summary>
	/// Each frame, deferred actions are retried first; then the preload requests are drained under
	/// the mutex. The loop runs from the end so removal is safe, starts at most 10 coroutines per
	/// frame, and stops the pass after moving 50 loaded requests into preloading.
	/// </summary>
	void Update () {
		UpdateCachedActions();

		if (m_kPreloadingRequestsMutex.WaitOne ()) {
			if (m_kPreloadingRequests.Count > 0) {
				int requestedItems = 10;
				int loadedItems = 50;
				for (int i=m_kPreloadingRequests.Count-1; i>=0; i--) {
					// A request is started once; the Processed flag stops it from being started
					// again while its coroutine is still running.
					if (!m_kPreloadingRequests[i].m_bPreloadingRequestProcessed && requestedItems > 0) {
						m_kPreloadingRequests[i].m_iStartTimeLoad = DateTime.UtcNow.Ticks;

						// StartCoroutine runs the coroutine up to its first yield at once, so a
						// sound request, which never yields, is already loaded when the check
						// below runs in this same iteration.
						StartCoroutine (LoadPloadingGOAsync(m_kPreloadingRequests [i]));
							
						m_kPreloadingRequests[i].m_bPreloadingRequestProcessed = true;
						// time in milliseconds taken to start the preloading task
						m_kPreloadingRequests [i].m_iNeededTime = (DateTime.UtcNow.Ticks - m_kPreloadingRequests [i].m_iStartTimeLoad) / 10000d;
						--requestedItems;
					}

					// For a loaded particle or projectile, each renderer's main texture is
					// attached to the container as a RawImage named after the texture, once per
					// texture name, and the request timer starts; sound requests skip straight to
					// the preloading state.
					if (m_kPreloadingRequests[i].m_bPreloadingRequestLoaded && !m_kPreloadingRequests[i].m_bPreloading) {
						if (m_kPreloadingRequests[i].m_kPreloadingType == E_PRELOADING_REQUEST_PARTICLE
							|| m_kPreloadingRequests[i].m_kPreloadingType == E_PRELOADING_REQUEST_PROJECTILE) {

							if (m_kPreloadingRequests[i].m_kPreloadingGameObject != null) {

								Renderer[] renders = m_kPreloadingRequests[i].m_kPreloadingGameObject.GetComponentsInChildren<Renderer>(true);
								for (int j=0;j<renders.Length;j++){
									Material mat = null;
									// sharedMaterial comes first because Renderer.material creates
									// a copy per renderer, so that property is only read when no
									// shared material exists.
									if (renders[j].sharedMaterial != null){
										mat = renders[j].sharedMaterial;
									} else if (renders[j].material != null){
										mat = renders[j].material;
									}
									
									if (mat != null) {

										Texture txtr = mat.mainTexture;
										
										if (txtr != null &&
											m_kPreloadingRequests[i].m_kPreloadingContainer != null &&
										    m_kPreloadingRequests[i].m_kPreloadingContainer.transform.FindChild(txtr.name) == null) {
											GameObject pRawImageGO = new GameObject();
											pRawImageGO.transform.SetParent(m_kPreloadingRequests[i].m_kPreloadingContainer.transform, false);
											RawImage image = pRawImageGO.AddComponent<RawImage>();
											image.texture = txtr;
											pRawImageGO.name = txtr.name;
										}
									}
								}

								// The timer starts only when an instance was created.
								m_kPreloadingRequests[i].m_kPreloadingTimer.Start (PreloadingRequest.PRELOAD_TIME);
							}
						}

						m_kPreloadingRequests[i].m_bPreloading = true;

						// Counts requests moved into preloading; reaching the cap ends the whole
						// pass, including starts and removals for the lower indices.
						--loadedItems;
						if (loadedItems == 0) {
							break;
						}
					}
					else if (m_kPreloadingRequests[i].m_bPreloading && m_kPreloadingRequests[i].m_kPreloadingTimer.IsFinished()) {
						// A request is dropped once it is preloading and its timer has finished.
						m_kPreloadingRequests.RemoveAt(i);

						// Progress is the share of the accumulated total no longer queued; a total
						// of 20 with 5 left gives 0.75.
						m_fPreloadingProgressPercentage = (float) (m_iPreloadingRequestTotal - m_kPreloadingRequests.Count) / (float) m_iPreloadingRequestTotal;
					}
				}
			}

			m_kPreloadingRequestsMutex.ReleaseMutex();
		}
	}

	/// <summary>
	/// Predicts the hits an action will deliver, writing one HitInfo per expected hit into
	/// kHitsInfo after clearing it. Non-muted AEEffectHit and AEEffectRepeater events are sorted by
	/// start time, and each hit is classified against every repeater whose span contains its start.
	/// Consecutive hits are grouped into fragments, which are then unrolled: normal hits once each,
	/// repeater fragments per target and per repeat count.
	/// </summary>
	public void GetActionHitInfo(GameObject kModel, List<GameObject> kTargets, string strActionName, ref List<HitInfo> kHitsInfo) {
		kHitsInfo.Clear();

		if (kModel != null) {
			AEEventsController pEventsControllerToUse = kModel.GetComponentInChildren<AEEventsController>();
			
			if (pEventsControllerToUse != null) {
				CharacterAction kElementAction = GetActionByName(kModel, strActionName);

				if (kElementAction != null) {

					// The scratch lists are shared between calls, so they are rebuilt each time.
					m_kHitEvents.Clear();
					m_kRepeaterEvents.Clear();
					for (int i=0; i<kElementAction.m_kActionEvents.Count; i++) {
						ActionEvent kActionEvent = kElementAction.m_kActionEvents[i];
						if (!kActionEvent.m_bMuted) {
							if (kActionEvent.m_strAEEffectName.CompareTo("AEEffectHit") == 0) {
								AddActionEventInSortedList(ref m_kHitEvents, ref kActionEvent);
							}
							else if (kActionEvent.m_strAEEffectName.CompareTo("AEEffectRepeater") == 0) {
								AddActionEventInSortedList(ref m_kRepeaterEvents, ref kActionEvent);
							}
						}
					}

					m_kActionsFragments.Clear();

					ActionsFragment kCurrentFragment = null;
					for (int i=0; i<m_kHitEvents.Count; i++) {
						bool bIsInRepeater = false;
						// A hit that falls inside several overlapping repeaters is handled once
						// per repeater, so it can be added more than once.
						for (int j=0; j<m_kRepeaterEvents.Count; j++) {
							// The span test includes the start and excludes the end: a repeater at
							// 0.2 lasting 0.3 covers hits that start in [0.2, 0.5).
							if (m_kHitEvents[i].m_fStartingTime >= m_kRepeaterEvents[j].m_fStartingTime &&
							    m_kHitEvents[i].m_fStartingTime < m_kRepeaterEvents[j].m_fStartingTime + m_kRepeaterEvents[j].m_fDurationTime) {

								HitInfo.eHitType eType = HitInfo.eHitType.E_HIT_UNKNOWN;

								JSONNode pEffectParams = JSON.Parse(m_kRepeaterEvents[j].m_strAEEffectJSONData);
								bool bAppliesToAllTargets =  pEffectParams["AllTargets"].AsBool;
								if (bAppliesToAllTargets) {
									eType = HitInfo.eHitType.E_HIT_REPEATER_TARGET;
								}
								int iRepeats = 0;
								float fRepeatStartingTime = 0.0f;
								float fRepeatEndingTime = 0.0f;

								if (pEffectParams["Repeats"] != null) {
									iRepeats =  pEffectParams["Repeats"].AsInt;
								}
								// Repeats counts only when it is positive, and then only for hits
								// that start inside [RepeatLPos, RepeatRPos). A hit inside the
								// repeater but outside that window, without AllTargets, stays
								// UNKNOWN and is treated as a normal hit unless another repeater
								// classifies it.
								if (iRepeats > 0) {
									fRepeatStartingTime = pEffectParams["RepeatLPos"].AsFloat;
									fRepeatEndingTime = pEffectParams["RepeatRPos"].AsFloat;

									if (m_kHitEvents[i].m_fStartingTime >= fRepeatStartingTime &&
									    m_kHitEvents[i].m_fStartingTime < fRepeatEndingTime) {
										
										if (eType == HitInfo.eHitType.E_HIT_UNKNOWN) {
											eType = HitInfo.eHitType.E_HIT_REPEATER_N;
										}
										else if (eType == HitInfo.eHitType.E_HIT_REPEATER_TARGET) {
											eType = HitInfo.eHitType.E_HIT_REPEATER_TARGET_AND_N;
										}
									}
								}

								if (eType != HitInfo.eHitType.E_HIT_UNKNOWN) {
									bIsInRepeater = true;
								}
								if (bIsInRepeater) {
									// A new repeater fragment starts after a normal fragment, or
									// when the hit belongs to a different repeater than the open
									// fragment; the finished fragment is saved first.
									bool bCreateNewFragment = false;
									if (kCurrentFragment != null) {
										if (kCurrentFragment.m_eActionsFragmentType == HitInfo.eHitType.E_HIT_NORMAL) {
											bCreateNewFragment = true;
										}
										else if (kCurrentFragment.m_eActionsFragmentType == HitInfo.eHitType.E_HIT_REPEATER &&
											     kCurrentFragment.m_kRelatedRepeater != m_kRepeaterEvents[j]) {
											bCreateNewFragment = true;
										}
									}
									else {
										bCreateNewFragment = true;
									}

									if (bCreateNewFragment) {
										if (kCurrentFragment != null) {
											m_kActionsFragments.Add(kCurrentFragment);
										}

										kCurrentFragment = new ActionsFragment();
										kCurrentFragment.m_eActionsFragmentType = HitInfo.eHitType.E_HIT_REPEATER;
										kCurrentFragment.m_kRelatedRepeater = m_kRepeaterEvents[j];
									}

									// The fragment's last top-level entry decides nesting: a hit
									// of the same type is nested as an internal hit, and a hit of
									// a different type becomes a new top-level entry.
									HitInfo kLastHitInfo = null;
									if (kCurrentFragment.m_kHitsInfo.Count > 0) {
										kLastHitInfo = kCurrentFragment.m_kHitsInfo[kCurrentFragment.m_kHitsInfo.Count - 1];
									}

									bool bIsOnlyForIngredients = false;
									// HitOnlyIngredients is optional and defaults to false.
									JSONClass pHitEffectParams = (JSONClass) JSONNode.Parse(m_kHitEvents[i].m_strAEEffectJSONData);
									if (pHitEffectParams.ContainsKey("HitOnlyIngredients")) {
										bIsOnlyForIngredients = pHitEffectParams["HitOnlyIngredients"].AsBool;
									}

									HitInfo kHitInfo = new HitInfo();
									kHitInfo.m_eHitType = eType;
									kHitInfo.m_bIsOnlyForIngredients = bIsOnlyForIngredients;
									// Only hits inside the repeat window keep the repeat count;
									// TARGET-only hits run once per target.
									if (eType == HitInfo.eHitType.E_HIT_REPEATER_N ||
									    eType == HitInfo.eHitType.E_HIT_REPEATER_TARGET_AND_N) {
										kHitInfo.m_iNumRepeats = iRepeats;
									}

									if (kLastHitInfo == null) {
										kCurrentFragment.m_kHitsInfo.Add(kHitInfo);
									}
									else {
										if (eType != kLastHitInfo.m_eHitType) {
											kCurrentFragment.m_kHitsInfo.Add(kHitInfo);
										}
										else {
											kLastHitInfo.m_kHitsInfoInternal.Add(kHitInfo);
										}
									}
								}
							}
						}

						// A normal hit extends an open normal fragment, or closes any repeater
						// fragment and starts a new normal one.
						if (!bIsInRepeater) {
							bool bCreateNewFragment = false;
							if (kCurrentFragment != null) {
								if (kCurrentFragment.m_eActionsFragmentType != HitInfo.eHitType.E_HIT_NORMAL) {
									bCreateNewFragment = true;
								}
							}
							else {
								bCreateNewFragment = true;
							}
							
							if (bCreateNewFragment) {
								if (kCurrentFragment != null) {
									m_kActionsFragments.Add(kCurrentFragment);
								}
								
								kCurrentFragment = new ActionsFragment();
								kCurrentFragment.m_eActionsFragmentType = HitInfo.eHitType.E_HIT_NORMAL;
							}
							bool bIsOnlyForIngredients = false;
							JSONClass pHitEffectParams = (JSONClass) JSONNode.Parse(m_kHitEvents[i].m_strAEEffectJSONData);
							if (pHitEffectParams.ContainsKey("HitOnlyIngredients")) {
								bIsOnlyForIngredients = pHitEffectParams["HitOnlyIngredients"].AsBool;
							}


							HitInfo kHitInfo = new HitInfo();
							kHitInfo.m_eHitType = HitInfo.eHitType.E_HIT_NORMAL;
							kHitInfo.m_bIsOnlyForIngredients = bIsOnlyForIngredients;

							kCurrentFragment.m_kHitsInfo.Add(kHitInfo);
						}
					}

					// Saves the last open fragment, since the loop adds a fragment only when a
					// later hit starts a new one.
					if (kCurrentFragment != null) {
						m_kActionsFragments.Add(kCurrentFragment);
						kCurrentFragment = null;
					}

					// Flattening example: a repeater fragment whose first entry is TARGET_AND_N
					// with 2 repeats and one internal hit, over 3 targets, yields 3 × (1+2) ×
					// (1+1) = 18 hits.
					for (int i=0; i<m_kActionsFragments.Count; i++) {
						if (m_kActionsFragments[i].m_eActionsFragmentType == HitInfo.eHitType.E_HIT_NORMAL) {
							if (m_kActionsFragments[i].m_kHitsInfo.Count > 0) {
								for (int j=0; j<m_kActionsFragments[i].m_kHitsInfo.Count; j++) {
									HitInfo kHitInfo = new HitInfo();
									kHitInfo.m_eHitType = HitInfo.eHitType.E_HIT_NORMAL;
									kHitInfo.m_kTarget = null;
									kHitInfo.m_bIsOnlyForIngredients = m_kActionsFragments[i].m_kHitsInfo[j].m_bIsOnlyForIngredients;
									kHitsInfo.Add(kHitInfo);
								}
							}
						}
						else if (m_kActionsFragments[i].m_eActionsFragmentType == HitInfo.eHitType.E_HIT_REPEATER) {
							int iLoops = 1;
							bool bForEachTarget = false;
							// Only the fragment's first entry decides per-target looping; without
							// it the fragment runs once with a null target.
							if (m_kActionsFragments[i].m_kHitsInfo[0].m_eHitType == HitInfo.eHitType.E_HIT_REPEATER_TARGET ||
							    m_kActionsFragments[i].m_kHitsInfo[0].m_eHitType == HitInfo.eHitType.E_HIT_REPEATER_TARGET_AND_N) {
								iLoops = kTargets.Count;
								bForEachTarget = true;
							}

							for (int j=0; j<iLoops; j++) {
								GameObject kTarget = null;
								if (bForEachTarget) {
									kTarget = kTargets[j];
								}
								for (int k=0; k<m_kActionsFragments[i].m_kHitsInfo.Count; k++) {
									int iNumExecutions = 1;
									if (m_kActionsFragments[i].m_kHitsInfo[k].m_eHitType == HitInfo.eHitType.E_HIT_REPEATER_N ||
									    m_kActionsFragments[i].m_kHitsInfo[k].m_eHitType == HitInfo.eHitType.E_HIT_REPEATER_TARGET_AND_N) {
										// The repeat count is added to the one base execution.
										iNumExecutions += m_kActionsFragments[i].m_kHitsInfo[k].m_iNumRepeats;
									}
									for (int l=0; l<iNumExecutions; l++) {
										HitInfo kHitInfo = new HitInfo();
										kHitInfo.m_eHitType = HitInfo.eHitType.E_HIT_REPEATER;
										kHitInfo.m_kTarget = kTarget;
										kHitInfo.m_bIsOnlyForIngredients = m_kActionsFragments[i].m_kHitsInfo[k].m_bIsOnlyForIngredients;
										kHitsInfo.Add(kHitInfo);

										// Each internal hit adds one REPEATER hit per execution of
										// its parent, with the parent's target.
										for (int m=0; m<m_kActionsFragments[i].m_kHitsInfo[k].m_kHitsInfoInternal.Count; m++) {
											HitInfo kInternalHitInfo = new HitInfo();
											kInternalHitInfo.m_eHitType = HitInfo.eHitType.E_HIT_REPEATER;
											kInternalHitInfo.m_kTarget = kTarget;
											kHitsInfo.Add(kInternalHitInfo);
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Bounds as last set by UpdateBattleBounds, which runs only when creatures are added or
	/// removed.
	/// </summary>
	public Bounds GetBattleBounds() {
		return m_kBattleBounds.GetBounds ();
	}

	/// <summary>
	/// Built from the collider bounds placed at each creature's own position rather than at the
	/// origin.
	/// </summary>
	public Bounds GetBattleCreaturesBounds() {
		return m_kBattleCreaturesBounds.GetBounds ();
	}

	/// <summary>
	/// Fraction set by Update as requests are removed, and reset to 0 by each Preload call.
	/// </summary>
	public float GetPreloadingProgress() {
		return m_fPreloadingProgressPercentage;
	}
}
