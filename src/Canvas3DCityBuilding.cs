/*
 * Shows a city scene in a canvas with no touch control and no rotation. __loadResources picks the
 * full or low-quality scene name from the saved performance setting and returns the camera prefab.
 * __instantiateResources then loads that scene additively and clones the camera. The scene's
 * object named Main becomes the base, its lights are restricted to the canvas layer, and the scene
 * is unloaded on destroy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Canvas3DCityBuilding : ICanvas3D {

	private string mSceneName;

	protected override ICanvas3D.eToLoad Type {
		get {
			return ICanvas3D.eToLoad.E_CITY_BUILDING;
		}
	}
	protected override bool HasTactile {
		get {
			return false;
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
			return 0.0f;
		}
	}

	public void configureScene(int _offset) {
		__configureScene (_offset);
	}

	protected override GameObject __loadResources() {
		string sceneName = "CityBuilding";
		// A saved performance level of 2 or higher uses the full scene. Lower levels use the scene
		// name with _Low added.
		if (QualitySettingsManager.SharedInstance.GetSavedPerformanceConfiguration () >= 2) {

			mSceneName = sceneName;
		} else {
			mSceneName = sceneName + "_Low";
		}
		// The camera prefab path always uses the base name, whatever quality was chosen.
		return Resources.Load ("Scene/Canvas Objects/" + sceneName + "/" + sceneName + "Camera") as GameObject;
	}

	protected override void __instantiateResources (GameObject _res) {
		// City Load
		AsyncOperation op = SceneManager.LoadSceneAsync (mSceneName, LoadSceneMode.Additive);
		op.allowSceneActivation = true;
		op.priority = 100;
		// Camera
		if (_res != null) {
			mGOPrefab = GameObject.Instantiate<GameObject> (_res);
			if (mGOPrefab != null) {
				mGOCam = mGOPrefab.GetComponentInChildren<Camera> ();
			}
		}
	}

	protected override void __setupLights () {
		// Lights come from the scene's base object, not from the camera prefab.
		Light[] lights = mGOBase.GetComponentsInChildren<Light> ();
		foreach (Light light in lights) {
			light.cullingMask = 1 << LayerMask.NameToLayer (mLayer);
		}
	}
	protected override void __getBase () {

		// Looks up Main by name among the loaded scenes.
		mGOBase = GameObject.Find ("Main");
	}


	protected override void __destroy() {
		// Unloads the scene chosen by __loadResources.
		if (mSceneName != string.Empty) {
			SceneManager.UnloadScene (mSceneName);
		}
	}
	protected override void __update () {
	}
}
