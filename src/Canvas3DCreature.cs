/*
 * Shows a creature model in a canvas that rotates on X and lets a tap cycle through idle, funny
 * idle and victory. configureScene stores the prefab name that __loadResources needs, builds an
 * animator from the CreatureData, runs the base scene setup, and then installs the model through
 * __reconfigureScene. That installer lifts the model to its default height, moves it to the canvas
 * layer and plays victory. replace swaps in a model built earlier by preload.
 */
using System.Collections.Generic;
using UnityEngine;

public class Canvas3DCreature : Canvas3DAnimator {

	private string mPrefab;
	protected override ICanvas3D.eToLoad Type {
		get {
			return ICanvas3D.eToLoad.E_CREATURE;
		}
	}
	protected override bool HasTactile {
		// Comes from the base class field rather than being fixed.
		get{
			return mAddTactile;
		}
	}
	protected override bool AllowXRotation {
		get {
			return true;
		}
	}
	protected override bool AllowYRotation {
		get {
			return false;
		}
	}
	protected override float AutoRotateX {
		get {
			return 30.0f;
		}
	}
	protected override float InitialYAngle {
		get {
			return 180.0f;
		}
	}
	protected override bool HasHelloAnimation {
		get {
			return false;
		}
	}
	protected override bool HasDizzyAnimation {
		get {
			return false;
		}
	}
	protected override bool IsNear {
		get {
			return false;
		}
	}
	public void configureScene(CreatureData _cd, string _prefab, int _offset) {
		// Must be set before the base setup loads resources, since __loadResources builds its path
		// from it.
		mPrefab = _prefab;
		mActions = new List<string> ();
		mActions.Add ("ACTION_IDLE");
		mActions.Add ("ACTION_FUNNY_IDLE");
		mActions.Add ("ACTION_VICTORY");
		if (mAnimator != null) {
			mAnimator.destroy ();
			mAnimator = null;
		}
		// Kept in a local until __reconfigureScene, so mAnimator stays null during
		// __configureScene.
		AnimatorManager animator = CharacterHelper.CreateAnimatorManager (_cd, false, true);
		__configCreatureCanvas3DExtractFX ();
		__configureScene(_offset);
		__reconfigureScene(animator);
		__createGround ();
	}

	private void __reconfigureScene(AnimatorManager _animMgr) {
		mAnimator = _animMgr;
		if (mGOPrefab != null) {
			CharacterHelper.PostCreateAnimator(mAnimator.Prefab, true, mGOPrefab.transform.Find ("Light"));
		} else {
			CharacterHelper.PostCreateAnimator(mAnimator.Prefab, true, null);
		}
		mAnimator.setPositionAndScale (1.0f);
		CharacterHeightModifier[] cmhs = mAnimator.Prefab.GetComponentsInChildren<CharacterHeightModifier>();
		foreach (CharacterHeightModifier cmh in cmhs) {
			GameObject.Destroy (cmh);
		}
		// Raises the Model child by the actions data's default height. A model at y 0.2 with a
		// default height of 0.5 ends up at 0.7.
		AEEventsController events = mAnimator.Prefab.transform.GetComponent<AEEventsController> ();
		if (events != null && events.m_kActionsData != null) {
			float defaultHeight = events.m_kActionsData.m_fModelDefaultHeight;
			Transform model = events.transform.Find ("Model");
			if (model != null) {
				Vector3 pos = model.transform.localPosition;
				pos.y += defaultHeight;
				model.transform.localPosition = pos;
			}
		}
		//change all layers
		UIUtils.setLayer(mAnimator.Prefab, mLayer, null, -1, false);
		// Every newly installed model, whether new or swapped in, starts with victory.
		__playVictoryAnimation ();
		__configCreatureCanvas3DExtractFX ();
	}

	protected override GameObject __loadResources() {
		return Resources.Load ("Scene/Canvas Objects/" + mPrefab + "/" + mPrefab) as GameObject;
	}

	public void replace(CreatureData _cd) {
		// Only configurations passed to preload can be swapped in. Any other CreatureData leaves
		// the current model untouched.
		if (mModelsPreloaded != null && mModelsPreloaded.ContainsKey(_cd)) {
			mAnimator.destroy();
			__reconfigureScene(mModelsPreloaded[_cd]);
		}
	}
}
