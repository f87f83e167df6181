/*
 * Shows an animated character model inside a 3D canvas and drives which animation it plays.
 * Derived canvases fill mActions and mAnimator, and the base workflow calls the overridden hooks
 * to clone the camera prefab, restrict lights to the canvas layer and take the model as its base.
 * Each __update advances the visual effects, cycles to the next action on a short tap over the
 * render texture, and schedules hello or dizzy reactions from the TactileController. When nothing
 * is playing, it falls back to idle. A dictionary of preloaded animators lets a subclass swap
 * models without building them on demand.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Canvas3DAnimator : ICanvas3D {
	protected List<string>	mActions = null;
	protected int			mCurrentAction = 0;
	protected AnimatorManager mAnimator;
	protected VisualFXManager mFXs = null;
	private GameObject mGOGroundPlane = null;
	/// <summary>
	/// Records whether idle was the last action requested, so __update asks for idle only once and
	/// does not restart it every frame.
	/// </summary>
	private bool mLastWasIdle = false;
	/// <summary>
	/// Tap window started on mouse down. It lives until it reports Finished, so a mouse up counts
	/// as a tap only while it is still set.
	/// </summary>
	private Crono mCrono = null;
	/// <summary>
	/// Countdown to the next hello animation. It is null whenever the model is being spun with
	/// inertia.
	/// </summary>
	private Crono mHelloCrono = null;
	protected abstract override ICanvas3D.eToLoad Type {
		get;
	}
	protected abstract override bool HasTactile {
		get;
	}
	protected abstract override bool AllowXRotation {
		get;
	}
	protected abstract override bool AllowYRotation {
		get;
	}
	protected abstract override float AutoRotateX {
		get;
	}
	protected abstract override float InitialYAngle {
		get;
	}
	protected abstract override GameObject __loadResources();
	/// <summary>
	/// Releases the action list, the animator and the ground plane, clearing each reference so a
	/// second call does nothing.
	/// </summary>
	protected override void __destroy() {
		if (mActions != null) {
			mActions.Clear ();
			mActions = null;
		}
		if (mAnimator != null) {
			mAnimator.destroy ();
			mAnimator = null;
		}
		if (mGOGroundPlane != null) {
			GameObject.Destroy (mGOGroundPlane);
			mGOGroundPlane = null;
		}
	}
	protected override void __instantiateResources (GameObject _res) {
		if (_res != null) {
			mGOPrefab = GameObject.Instantiate<GameObject> (_res);
			if (mGOPrefab != null) {
				mGOCam = mGOPrefab.GetComponentInChildren<Camera> ();
			}
		}
	}
	/// <summary>
	/// Gives every light in the cloned prefab a culling mask with only the canvas layer's bit set,
	/// so they light only that layer.
	/// </summary>
	protected override void __setupLights () {
		Light[] lights = mGOPrefab.GetComponentsInChildren<Light> ();
		foreach (Light light in lights) {
			light.cullingMask = 1 << LayerMask.NameToLayer (mLayer);
		}
	}
	/// <summary>
	/// Reads mAnimator.Prefab, so mAnimator must already be assigned.
	/// </summary>
	protected override void __getBase () {
		mGOBase = mAnimator.Prefab;
	}
	protected override void __update () {
		if (mFXs != null) {
			mFXs.update ();
		}
		if (mActions != null && mAnimator != null) {
			if (mActions.Count > 0) {
				// Mouse down opens a 0.2 window, and only when no window is already running.
				if (Input.GetMouseButtonDown (0) && mCrono == null) {
					mCrono = new Crono (0.2f);
				}
				// A tap that ends over this canvas's render texture moves to the next action in
				// mActions.
				if (Input.GetMouseButtonUp (0) && mCrono != null) {
					GameObject go = UIUtils.getUnderMouseUIGO ();
					if (go == mGORenderTexture) {
						__playNextAnimation ();
					}
				}
				// Cleared after the release check, so a release in the same frame the window
				// finishes still counts as a tap.
				if (mCrono != null && mCrono.Finished) {
					mCrono = null;
				}
			}
			// Set when a hello or dizzy animation starts this frame, so the idle fallback below
			// does not override it.
			bool bPlayHello = false;
			AEEventsController.AETimeLineAction action = ActionsManager.SharedInstance.GetCurrentPlayingAction (mAnimator.Prefab);
			if (action == null && mGORenderTexture != null && mGORenderTexture.GetComponent<TactileController> () != null) {
				if (HasHelloAnimation) {
					if (!mGORenderTexture.GetComponent<TactileController> ().HasIntertia) {
						if (mHelloCrono == null) {
							mHelloCrono = new Crono (Random.Range (6.0f, 8.0f));
						} else {
							if (mHelloCrono.Finished) {
								float duration = __playHelloAnimation ();
								bPlayHello = true;
								// The played duration is scaled by 0.001 and added to a fresh 6 to
								// 8 wait. For example, a duration of 2000 gives a next wait of 8
								// to 10.
								mHelloCrono = new Crono (duration * 0.001f + Random.Range (6.0f, 8.0f));
							}
						}
					} else {
						mHelloCrono = null;
					}
				}
				// A dizzy state stops the tactile spin first, then plays dizzy.
				if (HasDizzyAnimation && mGORenderTexture.GetComponent<TactileController> ().IsDizzy) {
					mGORenderTexture.GetComponent<TactileController> ().stop ();
					__playDizzyAnimation ();
					bPlayHello = true;
				}
			}
			// Queried again because the hello or dizzy branch may have just started an action.
			action = ActionsManager.SharedInstance.GetCurrentPlayingAction (mAnimator.Prefab);
			if (!bPlayHello && action == null && !mLastWasIdle) {
				__playIdleAnimation ();
			}
		}
		if (mAnimator != null) {
			mAnimator.update ();
		}
	}
	/// <summary>
	/// Loads the plane mesh only once, but reparents it on every call with local position zero, so
	/// it follows whichever model mAnimator currently holds.
	/// </summary>
	protected void __createGround() {
		if (mGOGroundPlane == null) {
			GameObject goPlane = Resources.Load<GameObject>("Utils/Meshes/Plane");
			mGOGroundPlane = GameObject.Instantiate (goPlane);
		}
		if (mGOGroundPlane != null) {
			mGOGroundPlane.transform.SetParent (mAnimator.Prefab.transform, false);
			mGOGroundPlane.transform.localPosition = Vector3.zero;
		}
	}
	/// <summary>
	/// Does nothing when mCurrentAction is outside mActions. Otherwise it optionally clears queued
	/// actions and plays the current entry, updating the idle flag to match its name.
	/// </summary>
	protected void __playCurrentAnimation (bool _cleanning = true) {
		if (mActions != null && mActions.Count > 0 && mCurrentAction < mActions.Count) {
			if (_cleanning) {
				mAnimator.Prefab.GetComponent<AEEventsController> ().CleanActions ();
			}
			ActionsManager.SharedInstance.PlayAction (mAnimator.Prefab, mActions [mCurrentAction], false);
			if (mActions [mCurrentAction] == "ACTION_IDLE") {
				mLastWasIdle = true;
			} else {
				mLastWasIdle = false;
			}
		}
	}
	private void __playNextAnimation () {
		if (!IsNear) {
			// Wraps around the list. With 3 actions, index 2 becomes (2 + 1) % 3 = 0. It is
			// skipped entirely while IsNear is true.
			mCurrentAction = (mCurrentAction + 1) % mActions.Count;
			__playCurrentAnimation ();
		}
	}
	/// <summary>
	/// Returns the duration of the action now playing, or 0 when near, when there is no animator,
	/// or when no action is reported.
	/// </summary>
	protected float __playHelloAnimation () {
		if (!IsNear && mAnimator != null) {
			mAnimator.Prefab.GetComponent<AEEventsController> ().CleanActions ();
			ActionsManager.SharedInstance.PlayAction (mAnimator.Prefab, "ACTION_FUNNY_IDLE", false);
			mLastWasIdle = false;
			AEEventsController.AETimeLineAction action = ActionsManager.SharedInstance.GetCurrentPlayingAction(mAnimator.Prefab);
			if (action != null) {
				return action.m_fDurationTime;
			}
		}
		return 0.0f;
	}
	protected void __playDizzyAnimation () {
		if (mAnimator != null) {
			mAnimator.Prefab.GetComponent<AEEventsController> ().CleanActions ();
			ActionsManager.SharedInstance.PlayAction (mAnimator.Prefab, "ACTION_DIZZY", false);
			mLastWasIdle = false;
		}
	}
	protected void __playVictoryAnimation () {
		if (mAnimator != null) {
			mAnimator.Prefab.GetComponent<AEEventsController> ().CleanActions ();
			ActionsManager.SharedInstance.PlayAction (mAnimator.Prefab, "ACTION_VICTORY", false);
			mLastWasIdle = false;
		}
	}
	/// <summary>
	/// Unlike the other play methods, this one does not clear queued actions first.
	/// </summary>
	protected void __playIdleAnimation () {
		if (mAnimator != null) {
			ActionsManager.SharedInstance.PlayAction (mAnimator.Prefab, "ACTION_IDLE", false);
			mLastWasIdle = true;
		}
	}

	public void playAnimation (string _animationName) {
		if (mAnimator != null) {
			mAnimator.Prefab.GetComponent<AEEventsController> ().CleanActions ();
			ActionsManager.SharedInstance.PlayAction (mAnimator.Prefab, _animationName, false);
			if (_animationName == "ACTION_IDLE") {
				mLastWasIdle = true;
			} else {
				mLastWasIdle = false;
			}
		}
	}
	protected abstract bool HasHelloAnimation {
		get;
	}
	protected abstract bool HasDizzyAnimation {
		get;
	}
	protected abstract bool IsNear {
		get;
	}

	/// <summary>
	/// Creates ready in background any creature configuration
	/// </summary>
	protected Dictionary<CreatureData,AnimatorManager> mModelsPreloaded = null;
	/// <summary>
	/// Builds a fully set-up animator for a creature configuration ahead of time, with height
	/// modifiers removed as for a shown model.
	/// </summary>
	public void preload(CreatureData _cd) {
		if (mModelsPreloaded == null) {
			mModelsPreloaded = new Dictionary<CreatureData, AnimatorManager> ();
		}
		AnimatorManager animator = CharacterHelper.CreateAnimatorManager (_cd, false, true);
		CharacterHelper.PostCreateAnimator(animator.Prefab, true, null);
		animator.setPositionAndScale (1.0f);
		CharacterHeightModifier[] cmhs = animator.Prefab.GetComponentsInChildren<CharacterHeightModifier>();
		foreach (CharacterHeightModifier cmh in cmhs) {
			GameObject.Destroy (cmh);
		}
		// Dictionary.Add throws if the same CreatureData is preloaded twice.
		mModelsPreloaded.Add (_cd, animator);
	}

	public void changeToGhost () {
		if (mAnimator != null) {
			mAnimator.changeToGhost ();
		}
	}
}
