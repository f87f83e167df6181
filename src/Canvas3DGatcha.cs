/*
 * Shows a caller-supplied object in a tactile canvas that does not rotate, starting at 180 degrees
 * on Y. configureScene stores the prefab folder and name that __loadResources needs, adopts the
 * given object as the base and moves it to the canvas layer, then runs the base setup. The clone's
 * lights are limited to the canvas layer, and __getBase leaves the adopted base in place.
 */
using UnityEngine;

public class Canvas3DGatcha : ICanvas3D {
	private string mPrefab;
	private string mPrefabFolder;
	protected override ICanvas3D.eToLoad Type {
		get {
			return ICanvas3D.eToLoad.E_GATCHA;
		}
	}
	protected override bool HasTactile {
		get {
			return true;
		}
	}
	protected override bool AllowXRotation {
		get {
			return false;
		}
	}
	protected override bool AllowYRotation {
		get {
			return false;
		}
	}
	protected override float AutoRotateX {
		get {
			return 0.0f;
		}
	}
	protected override float InitialYAngle {
		get {
			return 180.0f;
		}
	}

	public void configureScene(GameObject _goParent, string _prefabFolder, string _prefab, int _offset) {
		mPrefabFolder = _prefabFolder;
		mPrefab = _prefab;
		// The passed object becomes the base, and __destroy later destroys it.
		mGOBase = _goParent;
		// Set before the scene setup so the object is on the canvas layer when its lights and
		// camera are configured.
		UIUtils.setLayer (mGOBase, mLayer, null, -1, false);
		__configCreatureCanvas3DExtractFX ();
		__configureScene(_offset);
		if (mGOPrefab != null) {
			CharacterHelper.PostCreateAnimator(mGOBase, true, mGOPrefab.transform.Find ("Light"));
		} else {
			CharacterHelper.PostCreateAnimator(mGOBase, true, null);
		}
	}

	protected override GameObject __loadResources() {
		return Resources.Load ("Scene/Canvas Objects/" + mPrefabFolder + "/" + mPrefab) as GameObject;
	}

	protected override void __destroy() {
		// Destroys the caller's object, not a copy.
		if (mGOBase != null) {
			GameObject.Destroy (mGOBase);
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
	protected override void __setupLights () {
		Light[] lights = mGOPrefab.GetComponentsInChildren<Light> ();
		foreach (Light light in lights) {
			light.cullingMask = 1 << LayerMask.NameToLayer (mLayer);
		}
	}
	protected override void __getBase () {

	}
	protected override void __update () {

	}
	protected void __createGround()
	{
	}

}
