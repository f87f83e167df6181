/*
 * Loads an arena scene by name and, through repeated update() calls, waits until objects named
 * "Arena" and "Arena/Configuration" exist. It then loads a camera prefab and its action data from
 * an asset bundle or from Resources, and reads children named Wave1, Wave2 and so on into per-wave
 * anchor points for the camera, enemies and allies. Callers set CurrentBattlePosition before
 * startIntro or updateSceneAnchors apply a wave's anchors. playCameraAction, setCamera and restart
 * share the CameraSet flag that FinishedIntro reports. The private helpers merge meshes by
 * material, group same-named children, and add glow and decorations under the arena.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Scenario
{
	/// <summary>
	/// Holds the three anchor points read from one WaveN configuration object; each stays null
	/// until a child with the matching name is found.
	/// </summary>
	public class Wave
	{
		/// <summary>
		/// Values come from the localPosition, localEulerAngles and localScale of configuration
		/// children, but startIntro and updateSceneAnchors write them to world position and
		/// eulerAngles.
		/// </summary>
		public class AnchorPoint
		{
			public Vector3 mPosition;
			public Vector3 mRotation;
			public Vector3 mScale;
			
			public AnchorPoint(Vector3 _position, Vector3 _rotation, Vector3 _scale)
			{
				mPosition = _position;
				mRotation = _rotation;
				mScale = _scale;
			}
		}

		AnchorPoint mCameraPoint;
		AnchorPoint mEnemiesPoint;
		AnchorPoint mAlliesPoint;

		public Wave()
		{
			
		}

		/// <summary>
		/// Creates the point on the first call and overwrites it in place afterwards; scale is
		/// always stored as Vector3.one, whatever the source scale.
		/// </summary>
		public void setCameraPoint(Vector3 _position, Vector3 _rotation)
		{
			if(mCameraPoint == null)
			{
				mCameraPoint = new AnchorPoint(_position, _rotation, Vector3.one);
			}
			else
			{
				mCameraPoint.mPosition = _position;
				mCameraPoint.mRotation = _rotation;
				mCameraPoint.mScale = Vector3.one;
			}
		}
		/// <summary>
		/// If a wave has several children named Enemies, later calls overwrite earlier ones, so the
		/// last one in hierarchy order wins.
		/// </summary>
		public void setEnemiesAnchorPoint(Vector3 _position, Vector3 _rotation, Vector3 _scale)
		{
			if(mEnemiesPoint == null)
			{
				mEnemiesPoint = new AnchorPoint(_position, _rotation, _scale);
			}
			else
			{
				mEnemiesPoint.mPosition = _position;
				mEnemiesPoint.mRotation = _rotation;
				mEnemiesPoint.mScale = _scale;
			}
		}
		
		public void setAlliesAnchorPoint(Vector3 _position, Vector3 _rotation, Vector3 _scale)
		{
			if(mAlliesPoint == null)
			{
				mAlliesPoint = new AnchorPoint(_position, _rotation, _scale);
			}
			else
			{
				mAlliesPoint.mPosition = _position;
				mAlliesPoint.mRotation = _rotation;
				mAlliesPoint.mScale = _scale;
			}
		}

		/// <summary>
		/// Returns null when the wave had no child of this name; startIntro and updateSceneAnchors
		/// read these points without a null check.
		/// </summary>
		public AnchorPoint EnemiesAnchorPoint
		{
			get
			{
				return mEnemiesPoint;
			}
		}

		public AnchorPoint AlliesAnchorPoint
		{
			get
			{
				return mAlliesPoint;
			}
		}

		public AnchorPoint CameraAnchorPoint
		{
			get
			{
				return mCameraPoint;
			}
		}
	}

	/// <summary>
	/// A group of objects that share one material set, used by __combine. The first object's
	/// MeshRenderer.sharedMaterials become the key, so every object passed in needs a MeshRenderer
	/// and a MeshFilter.
	/// </summary>
	private class TKeyValue
	{
		List<Material> mMats;
		List<GameObject> mObjs;

		public TKeyValue(GameObject _go)
		{
			mMats = new List<Material>();
			foreach(Material mat in _go.GetComponent<MeshRenderer>().sharedMaterials)
			{
				mMats.Add(mat);
			}

			mObjs = new List<GameObject>();
			addObject(_go);
		}

		/// <summary>
		/// True when every key material has a same-named material on _go, each of _go's materials
		/// marking at most one key slot. Extra materials on _go are ignored. Example: key {A,B}
		/// with _go {B,A,C} gives true, and key {A,A} with _go {A} gives false.
		/// </summary>
		public bool hasAllMaterials(GameObject _go)
		{
			bool[] found = new bool[mMats.Count];
			Material[] goMats = _go.GetComponent<MeshRenderer>().sharedMaterials;

			for(int i = 0; i < goMats.Length; i++)
			{
				for(int j = 0; j < mMats.Count; j++)
				{
					if(!found[j] && mMats[j].name == goMats[i].name)
					{
						found[j] = true;
						break;
					}
				}
			}

			for(int i = 0; i < mMats.Count; i++)
			{
				if(!found[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Moves the object up to its grandparent, keeping its world pose, then moves its pivot to
		/// the centre of its geometry. The temporary BoxCollider sizes itself to the mesh, and its
		/// centre is read as that centre. Example: with centre (1,0,0), vertex (2,0,0) becomes
		/// (1,0,0) and localPosition gains (1,0,0). The object needs a parent and a grandparent.
		/// </summary>
		public void addObject(GameObject _go)
		{
			mObjs.Add(_go);
			_go.transform.SetParent(_go.transform.parent.parent, true);

			_go.AddComponent<BoxCollider>();
			BoxCollider box = _go.GetComponent<BoxCollider>();

			// MeshFilter.mesh gives this object its own mesh instance, so the vertex shift does
			// not change other objects that share the asset.
			Mesh mesh = _go.GetComponent<MeshFilter>().mesh;
			Vector3[] vertices = mesh.vertices;
			for(int i = 0; i < vertices.Length; i++)
			{
				vertices[i] -= box.center;
			}
			mesh.vertices = vertices;
			mesh.RecalculateBounds();

			_go.transform.localPosition += box.center;
			// The collider was only needed to read its centre; Destroy takes effect at the end of
			// the frame.
			Object.Destroy(box);
		}

		/// <summary>
		/// Builds one new object under _go whose mesh merges every MeshFilter of the group, then
		/// moves it up to _go's parent. The sources are deactivated, and removeGOs must run
		/// afterwards to delete them.
		/// </summary>
		public void combine(GameObject _go)
		{
			GameObject combined = new GameObject();
			combined.layer = _go.layer;
			combined.name = _go.name;
			combined.AddComponent<MeshFilter>();
			combined.AddComponent<MeshRenderer>();

			MeshRenderer meshRenderer = combined.GetComponent<MeshRenderer>();
			meshRenderer.sharedMaterials = new Material[mMats.Count];
			combined.transform.SetParent(_go.transform, true);

			Vector3 center = Vector3.zero;
			for(int i = 0; i < mObjs.Count; i++)
			{
				center += mObjs[i].transform.localPosition;
			}
			// Mean of the grouped objects' localPosition values, for example (0,0,0) and (4,0,2)
			// give (2,0,1); the group always has at least one object, because the constructor adds
			// one.
			center /= (float)mObjs.Count;
			combined.transform.localPosition = center;

			Material[] sharedMats = meshRenderer.sharedMaterials;
			for(int i = 0; i < mMats.Count; i++)
			{
				// The sharedMaterials getter returns a copy of the array, so the copy is filled
				// here and assigned back to the renderer afterwards.
				sharedMats[i] = mMats[i];
			}
			meshRenderer.sharedMaterials = sharedMats;

			// Counts MeshFilters in each object and all its children, so the instance array
			// matches the second loop one to one.
			int meshCount = 0;
			foreach(GameObject obj in mObjs)
			{
				meshCount += obj.GetComponentsInChildren<MeshFilter>().Length;
			}

			CombineInstance[] instances = new CombineInstance[meshCount];
			int index = 0;
			for(int i = 0; i < mObjs.Count; i++)
			{
				foreach(MeshFilter filter in mObjs[i].GetComponentsInChildren<MeshFilter>())
				{
					instances[index].mesh = filter.sharedMesh;
					// Maps each source mesh from its own space into the combined object's local
					// space, so the merged result keeps the same world placement.
					instances[index].transform = combined.transform.worldToLocalMatrix * filter.transform.localToWorldMatrix;
					// Deactivated so the originals are no longer drawn alongside the merged copy.
					filter.gameObject.SetActive(false);
					index++;
				}
			}

			// The new mesh keeps Unity's default index format, so each merged group must stay
			// within that format's vertex limit.
			combined.transform.GetComponent<MeshFilter>().mesh = new Mesh();
			combined.transform.GetComponent<MeshFilter>().mesh.CombineMeshes(instances);
			// worldPositionStays false keeps the local values, now relative to _go's parent, so
			// the merged object survives the later Destroy of _go.
			combined.transform.SetParent(combined.transform.parent.parent, false);
		}

		public void removeGOs()
		{
			foreach(GameObject obj in mObjs)
			{
				Object.Destroy(obj);
			}
		}
	}

	/// <summary>
	/// Chooses which camera action playCameraAction starts and which speed setTimeForType changes.
	/// </summary>
	public enum eCameraType
	{
		E_CAMERA_IN = 0,
		E_CAMERA_BOSS_IN,
		E_CAMERA_BOSS_OUT,
		E_CAMERA_VICTORY
	}

	List<Wave> mWaves;
	GameObject mGOBackground;
	GameObject mGOConfiguration;
	GameObject mGOCameras;
	VisualFXManager mScenarioFXs;
	string mConfigPath;
	string mCamera;
	string mConfigFile;
	bool mInitialized;
	bool mCameraSet;
	bool mDownloading;
	/// <summary>
	/// -1 means no wave is selected; startIntro and updateSceneAnchors do nothing for it or for any
	/// index outside the wave list.
	/// </summary>
	int mCurrentBattlePosition = -1;
	bool mUseHighCameraAnimations;

	/// <summary>
	/// Static, so every Scenario shares these speeds. setTimeForType replaces them with time times
	/// SPEED_MULTIPLIER; for example, 2 with a multiplier of 1.5 gives 3. BOSS_PRESENTATION has no
	/// case there, so it keeps this value.
	/// </summary>
	public static float SPEED_FOR_CAMERA_IN = 1.0f * GlobalConfiguration.SPEED_MULTIPLIER;
	public static float SPEED_FOR_CAMERA_BOSS_IN = 1.0f * GlobalConfiguration.SPEED_MULTIPLIER;
	public static float SPEED_FOR_CAMERA_BOSS_OUT = 1.0f * GlobalConfiguration.SPEED_MULTIPLIER;
	public static float SPEED_FOR_CAMERA_BOSS_PRESENTATION = 1.0f * GlobalConfiguration.SPEED_MULTIPLIER;
	public static float SPEED_FOR_CAMERA_VICTORY = 1.0f * GlobalConfiguration.SPEED_MULTIPLIER;

	public int CurrentBattlePosition
	{
		get {return mCurrentBattlePosition;}
		set {mCurrentBattlePosition = value;}
	}

	public bool UseHighCameraAnimations
	{
		get {return mUseHighCameraAnimations;}
		set {mUseHighCameraAnimations = value;}
	}

	/// <summary>
	/// The wave list is created on the first wave added, so this turns true once __configure has
	/// found at least Wave1.
	/// </summary>
	public bool IntroIsSet
	{
		get { return mWaves != null; }
	}

	public string File {
		get{ return mConfigFile; }
	}

	/// <summary>
	/// Appends one wave, then scans all descendants of _wave, including _wave itself, and names
	/// must match exactly.
	/// </summary>
	private void __addWave(GameObject _wave)
	{
		if(_wave != null)
		{
			if(mWaves == null)
			{
				mWaves = new List<Wave>();
			}
			
			mWaves.Add(new Wave());
			
			Transform[] transforms = _wave.GetComponentsInChildren<Transform>();
			foreach(Transform t in transforms)
			{
				if(t.name == "Camera")
				{
					mWaves[mWaves.Count-1].setCameraPoint(t.transform.localPosition, t.transform.localEulerAngles);
				}
				if(t.name == "Enemies")
				{
					mWaves[mWaves.Count-1].setEnemiesAnchorPoint(t.transform.localPosition, t.transform.localEulerAngles, t.transform.localScale);
				}
				
				if(t.name == "Allies")
				{
					mWaves[mWaves.Count-1].setAlliesAnchorPoint(t.transform.localPosition, t.transform.localEulerAngles, t.transform.localScale);
				}
			}
		}
	}
	
	/// <summary>
	/// Finds Wave1, Wave2 and so on in order and stops at the first missing number. Example: Wave1,
	/// Wave2 and Wave4 give two waves, because the pass for Wave3 finds nothing. Two objects with
	/// the same WaveN name both become waves, at consecutive indices.
	/// </summary>
	private void __configure()
	{
		if(mGOConfiguration != null)
		{
			bool finish = false;
			Transform[] transforms = mGOConfiguration.GetComponentsInChildren<Transform>();
			
			int count = 1;
			while(!finish)
			{
				finish = true;

				foreach(Transform t in transforms)
				{
					if(t.name == "Wave"+count)
					{
						__addWave(t.gameObject);
						finish = false;
					}
				}
				count++;
			}
		}
	}

	/// <summary>
	/// The scene load is asynchronous, so the arena objects do not exist yet when this returns;
	/// update() polls __init until they do.
	/// </summary>
	public Scenario(string _configPath, string _configFile, string _camera)
	{
		mConfigPath = _configPath;
		mConfigFile = _configFile;
		mCamera = _camera;
		
		UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(mConfigFile);

		// Always call AECameraManager class to let it boot up and auto detect Base.
		AECameraManager.SharedInstance.Initialise();
		QualitySettingsManager.SharedInstance.CheckNewScene();
	}

	/// <summary>
	/// Runs on each update() until mInitialized is set, and repeats the Find calls until both
	/// objects exist.
	/// </summary>
	private void __init()
	{
		if(mConfigFile == string.Empty || mConfigPath == string.Empty)
		{
			return;
		}
		
		if(mGOBackground == null)
		{
			mGOBackground = GameObject.Find ("Arena");
		}
		if(mGOConfiguration == null)
		{
			mGOConfiguration = GameObject.Find ("Arena/Configuration");
		}
		
		if(mGOBackground != null && mGOConfiguration != null)
		{
			// The bundle ID derived from the config path decides whether assets come from an asset
			// bundle or from Resources.
			string assetBundlePath = AssetBundles.AssetBundleManagerImpl.Instance.GetAssetBundleIDFromPath(mConfigPath);
			if(mGOCameras == null)
			{
				GameObject goCameras = null;
				ActionsData cameraActionsData = null;
			
				// Look for the cameras anim within this config id
				string modelPath = "Backgrounds/"+mConfigPath+"/Objects/"+mCamera+"/"+mCamera;
				// With mConfigPath "X" and mCamera "C", these give "Backgrounds/X/Objects/C/C" and
				// a path ending in "C/ActionsData/" plus the editor data file name.
				string actionsDataPath = "Backgrounds/"+mConfigPath+"/Objects/"+mCamera+"/ActionsData/"+AEEditorManager.c_strActionsDataDataFile;
				if(AssetBundles.AssetBundleManagerImpl.Instance.IsAssetBundle(assetBundlePath))
				{
					goCameras = (GameObject)AssetBundles.AssetBundleManagerImpl.Instance.LoadAsset(assetBundlePath, "Assets/Downloadable/"+modelPath+".prefab");
					cameraActionsData = AssetBundles.AssetBundleManagerImpl.Instance.LoadAsset(assetBundlePath, "Assets/Downloadable/"+actionsDataPath+".asset") as ActionsData;
				}
				else
				{
					goCameras = (GameObject)Resources.Load("Scene/"+modelPath);
					cameraActionsData = Resources.Load("Scene/"+actionsDataPath) as ActionsData;
				}
				// If the prefab is not found, mGOCameras stays null and playCameraAction treats
				// every camera action as already done.
				if(goCameras != null)
				{
					mGOCameras = AnimatedObject.CreateAnimatedObject(Object.Instantiate(goCameras), cameraActionsData, "Models", false);
				}
			}
			
			// When content comes from an asset bundle, mInitialized becomes true only after the
			// coroutine runs. Until then, every update calls __init again, but only one download
			// coroutine runs at a time.
			if(AssetBundles.AssetBundleManagerImpl.Instance.IsAssetBundle(assetBundlePath))
			{
				if(!mDownloading)
				{
					mDownloading = true;
					// mDownloading is cleared only when the bundle lookup fails, so a failed
					// attempt is started again on a later update.
					ResourcesManager.SharedInstance.StartCoroutine(__downloadResources());
				}
			}
			else
			{
				mInitialized = true;
				__configure();
			}
		}
	}
	
	/// <summary>
	/// Loads a text asset from the already loaded bundle, waits for the asynchronous operation,
	/// then marks the level initialised and reads the waves.
	/// </summary>
	IEnumerator __downloadResources()
	{
		string assetBundlePath = AssetBundles.AssetBundleManagerImpl.Instance.GetAssetBundleIDFromPath(mConfigPath);

		string error;
		AssetBundles.LoadedAssetBundle loadedAssetBundle = AssetBundles.AssetBundleManagerImpl.Instance.GetLoadedAssetBundle(assetBundlePath, out error);
		
		if (loadedAssetBundle != null)
		{
			// Load meta data
			string assetName = "assets/downloadable backgrounds/"+mConfigPath.ToLower()+"/configurationxml.txt";
			AssetBundles.AssetBundleLoadAssetOperation abop = AssetBundles.AssetBundleManagerImpl.Instance.LoadAssetAsync(assetBundlePath, assetName, typeof(TextAsset));
			TextAsset xmlConfiguration = null;
			
			// Waiting here means __configure runs only after the asset load has finished.
			yield return ResourcesManager.SharedInstance.StartCoroutine(abop);
			
			xmlConfiguration = abop.GetAsset<TextAsset>();
			
			mInitialized = true;
			__configure();
		}
		else
		{
			Debug.Log("<color=red>Error getting asset bundle information = "+assetBundlePath+"\nReason = "+error);
			mDownloading = false;
		}
	}
	
	/// <summary>
	/// Destroy is deferred to the end of the frame, and UnloadUnusedAssets then frees assets that
	/// are no longer referenced.
	/// </summary>
	public void destroy()
	{
		if(mGOBackground != null)
		{
			Object.Destroy(mGOBackground);
			mGOBackground = null;
		}
		if(mGOConfiguration != null)
		{
			Object.Destroy(mGOConfiguration);
			mGOConfiguration = null;
		}
		if(mGOCameras != null)
		{
			Object.Destroy(mGOCameras);
			mGOCameras = null;
		}

		Resources.UnloadUnusedAssets();
	}

	public bool levelLoaded()
	{
		return mInitialized;
	}

	/// <summary>
	/// Call once per frame: it drives the initialisation polling and the glow animations that
	/// __glow registered.
	/// </summary>
	public void update()
	{
		if(!mInitialized)
		{
			__init();
		}
		
		if(mScenarioFXs != null)
		{
			mScenarioFXs.update();
		}
	}

	/// <summary>
	/// Moves the scene camera buffer to the selected wave's Camera anchor, then plays the intro
	/// action. That wave needs a child named Camera.
	/// </summary>
	public void startIntro()
	{
		if(mWaves != null && mCurrentBattlePosition != -1 && mCurrentBattlePosition >= 0 && mCurrentBattlePosition < mWaves.Count)
		{
			CameraManager.SharedInstance.SceneCamBuffer.transform.position = mWaves[mCurrentBattlePosition].CameraAnchorPoint.mPosition;
			CameraManager.SharedInstance.SceneCamBuffer.transform.eulerAngles = mWaves[mCurrentBattlePosition].CameraAnchorPoint.mRotation;
			
			playCameraAction(eCameraType.E_CAMERA_IN, SPEED_FOR_CAMERA_IN);
		}
	}
	
	/// <summary>
	/// True once a camera action failed to start, no camera object exists, or setCamera has placed
	/// the camera.
	/// </summary>
	public bool FinishedIntro
	{
		get { return CameraSet; }
	}

	public bool FinishedWaveTransition
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Places both anchors from the selected wave, then rebuilds or disables the high-quality
	/// ground shadows. The wave needs both Enemies and Allies children.
	/// </summary>
	public void updateSceneAnchors(GameObject _enemiesAnchor, GameObject _alliesAnchor)
	{	
		if(mWaves != null && mCurrentBattlePosition != -1 && mCurrentBattlePosition >= 0 && mCurrentBattlePosition < mWaves.Count)
		{
			_enemiesAnchor.transform.position = mWaves[mCurrentBattlePosition].EnemiesAnchorPoint.mPosition;
			_enemiesAnchor.transform.eulerAngles = mWaves[mCurrentBattlePosition].EnemiesAnchorPoint.mRotation;
			_enemiesAnchor.transform.localScale = mWaves[mCurrentBattlePosition].EnemiesAnchorPoint.mScale;
			_alliesAnchor.transform.position = mWaves[mCurrentBattlePosition].AlliesAnchorPoint.mPosition;
			_alliesAnchor.transform.eulerAngles = mWaves[mCurrentBattlePosition].AlliesAnchorPoint.mRotation;
			_alliesAnchor.transform.localScale = mWaves[mCurrentBattlePosition].AlliesAnchorPoint.mScale;

			// Only ally shadow modifiers are flagged for a mesh update here.
			AEEventsController[] kAllAEEventsController  = _alliesAnchor.GetComponentsInChildren<AEEventsController>();
			for( int i=0;i<kAllAEEventsController.Length;i++ )
			{
				if(kAllAEEventsController[i].m_kGroundShadowModifier != null)
					kAllAEEventsController[i].m_kGroundShadowModifier.SetMeshUpdateNeeded();
			}
		}

		// With high shadows on, a missing shadow object is created from Resources under "Arena",
		// which must then exist. Its render list is refilled from every BoxCollider under both
		// anchors before the mesh is recomputed.
		GroundShadowModifierHighQuality cGroundShadow = Object.FindObjectOfType(typeof(GroundShadowModifierHighQuality)) as GroundShadowModifierHighQuality;;
		if(GlobalConfiguration.QUALITY_HIGH_SHADOWS)
		{
			if(!cGroundShadow)
			{
				GameObject goBackground = GameObject.Find ("Arena");
				GameObject goShadows = GameObject.Instantiate(Resources.Load<GameObject>("Scene/Decorations/GroundShadows/GroundShadowsHigh"));
				goShadows.gameObject.transform.parent = goBackground.transform;
				cGroundShadow = goShadows.GetComponent<GroundShadowModifierHighQuality>();
			}

			cGroundShadow.ClearObjectsToRender();

			BoxCollider[] goCapsuleColliders = _alliesAnchor.GetComponentsInChildren<BoxCollider>();
			for(int i = 0; i < goCapsuleColliders.Length; i++)
			{
				cGroundShadow.AddGameObjectToRender(goCapsuleColliders[i].gameObject);
			}

			goCapsuleColliders = _enemiesAnchor.GetComponentsInChildren<BoxCollider>();
			for(int i = 0; i < goCapsuleColliders.Length; i++)
			{
				cGroundShadow.AddGameObjectToRender(goCapsuleColliders[i].gameObject);
			}
			
			cGroundShadow.ComputeShadowMesh();
		}
		else
		{
			if(cGroundShadow)
			{
				cGroundShadow.enabled = false;
				cGroundShadow.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Clears the selection on every ally, then selects only _currentSelected; every ally must have
	/// a Creature component.
	/// </summary>
	public void updateLightForSelectedModel(List<GameObject> _allies, Creature _currentSelected)
	{
		unselect(_allies);
		
		_currentSelected.IsSelected = true;
	}
	
	public void unselect(List<GameObject> _allies)
	{
		foreach(GameObject go in _allies)
		{
			go.GetComponent<Creature>().IsSelected = false;
		}
	}

	/// <summary>
	/// Groups every descendant of _go by material set, first fit, and merges each group. Example:
	/// children with {A}, {A,B} and {B} form a group with key {A} that takes the {A,B} child, and a
	/// new group for {B}. Every original and _go itself are destroyed afterwards.
	/// </summary>
	private void __combine(GameObject _go)
	{
		List<TKeyValue> keysAndValues = new List<TKeyValue>();
		
		Transform[] transforms = _go.transform.GetComponentsInChildren<Transform>();
		foreach(Transform t in transforms)
		{
			if(t.gameObject != _go)
			{
				if(keysAndValues.Count == 0)
				{
					keysAndValues.Add(new TKeyValue(t.gameObject));
				}
				else
				{
					bool matchFound = false;
					foreach(TKeyValue key in keysAndValues)
					{
						if(key.hasAllMaterials(t.gameObject))
						{
							key.addObject(t.gameObject);
							
							matchFound = true;
							break;
						}
					}
					
					if(!matchFound)
					{
						keysAndValues.Add(new TKeyValue(t.gameObject));
					}
				}
			}
		}
		
		foreach(TKeyValue key in keysAndValues)
		{
			key.combine(_go);
			
			key.removeGOs();
		}
		
		Object.Destroy(_go);
	}

	/// <summary>
	/// Repeatedly picks a parent with a direct child named _name, adds a child named _resultingName
	/// under it, and moves all such direct children into it. The loop ends because moved children
	/// now have a parent named _resultingName. Example: P with Tree, Tree and Rock becomes
	/// P/Trees/{Tree, Tree} and Rock.
	/// </summary>
	private void __join(string _name, string _resultingName)
	{
		bool stop = false;
		while(!stop)
		{
			Transform[] transforms = mGOBackground.GetComponentsInChildren<Transform>();
			
			GameObject parent = null;
			foreach(Transform t in transforms)
			{
				if(t.name == _name && t.transform.parent.name != _resultingName)
				{
					parent = t.gameObject.transform.parent.gameObject;
					break;
				}
			}
			if(parent != null)
			{
				GameObject newGo = new GameObject();
				newGo.name = _resultingName;
				// With worldPositionStays false, the new object sits at identity in its parent's
				// space, so the moved children keep their world pose.
				newGo.transform.SetParent(parent.transform, false);
			
				transforms = parent.GetComponentsInChildren<Transform>();
				foreach(Transform t in transforms)
				{
					if(t.name == _name && t.transform.parent.gameObject == parent)
					{
						t.transform.SetParent(newGo.transform, false);

					}
				}
			}
			else
				stop = true;
		}
	}

	/// <summary>
	/// Each object named _name gets its own material copy before its colour animation is
	/// registered, so other objects that share the material are not tinted. The manager is created
	/// lazily, and update() drives it.
	/// </summary>
	private void __glow(string _name, Color _src, Color _dst)
	{
		Transform[] transforms = mGOBackground.transform.GetComponentsInChildren<Transform>();
		foreach(Transform t in transforms)
		{
			if(t.name == _name)
			{
				if(mScenarioFXs == null)
				{
					mScenarioFXs = new VisualFXManager();
				}

				if(t.GetComponent<MeshRenderer>() != null)
				{
					t.GetComponent<MeshRenderer>().material = new Material(t.GetComponent<MeshRenderer>().material);
					mScenarioFXs.addMeshRendererMaterialColor(t.gameObject, 8.0f, 0.0f, IEaseFunction.eType.E_ABS_SIN_2_PI, true, true, _src, _dst, ICrono.eType.E_FIXED);
				}
			}
		}
	}
	
	/// <summary>
	/// With a link name, one decoration is placed under every object of that name at local offset
	/// _offset. With an empty name, a single decoration is placed at the scene root with the offset
	/// as its position.
	/// </summary>
	private void __deco(string _path, string _linkTo, Vector3 _offset)
	{
		if(_linkTo != string.Empty)
		{
			Transform[] transforms = mGOBackground.GetComponentsInChildren<Transform>();
			foreach(Transform t in transforms)
			{
				if(t.name == _linkTo)
				{
					GameObject go = (GameObject)Object.Instantiate(Resources.Load("Scene/Decorations/"+_path));
					go.transform.SetParent(t, false);
					go.transform.localPosition = _offset;
				}
			}
		}
		else
		{
			GameObject go = (GameObject)Object.Instantiate(Resources.Load("Scene/Decorations/"+_path));
			go.transform.localPosition = _offset;
		}
	}
	
	/// <summary>
	/// Same placement as __deco for a link name, then starts the firefly; an empty link name adds
	/// nothing.
	/// </summary>
	private void __firefly(string _linkTo, Vector3 _offset)
	{
		if(_linkTo != string.Empty)
		{
			Transform[] transforms = mGOBackground.GetComponentsInChildren<Transform>();
			foreach(Transform t in transforms)
			{
				if(t.name == _linkTo)
				{
					GameObject go = (GameObject)Object.Instantiate(Resources.Load("Scene/Decorations/Firefly"));
					go.transform.SetParent(t, false);
					go.transform.localPosition = _offset;
					go.GetComponent<Firefly>().fly();
				}
			}
		}
	}

	/// <summary>
	/// Action names get "_HIGH" or "_LOW" from UseHighCameraAnimations, except victory; for
	/// example, intro with high animations plays ACTION_CAMERA_IN_HIGH. A null from PlayAction sets
	/// CameraSet, so FinishedIntro turns true at once. The intro case only ever sets CameraSet,
	/// while the other cases assign it either way.
	/// </summary>
	public void playCameraAction(eCameraType _camType, float _speed)
	{
		if(mGOCameras != null)
		{	
			string sCamFov = UseHighCameraAnimations ? "_HIGH" : "_LOW" ;

			switch(_camType)
			{
			case eCameraType.E_CAMERA_IN:
				if(ActionsManager.SharedInstance.PlayAction(mGOCameras, "ACTION_CAMERA_IN" + sCamFov, true, _speed, 0.0f, false) == null)
				{
					CameraSet = true;
				}
				break;
			case eCameraType.E_CAMERA_BOSS_IN:
				CameraSet = (ActionsManager.SharedInstance.PlayAction(mGOCameras, "ACTION_CAMERA_BOSS_IN" + sCamFov, true, _speed, 0.0f, false) == null);
				break;
			case eCameraType.E_CAMERA_BOSS_OUT:
				CameraSet = (ActionsManager.SharedInstance.PlayAction(mGOCameras, "ACTION_CAMERA_BOSS_OUT" + sCamFov, true, _speed, 0.0f, false) == null);
				break;
			case eCameraType.E_CAMERA_VICTORY:
				CameraSet = (ActionsManager.SharedInstance.PlayAction(mGOCameras, "ACTION_CAMERA_VICTORY", true, _speed, 0.0f, false) == null);
				break;
			}
		}
		else
		{
			CameraSet = true;
		}
	}
	
	/// <summary>
	/// Compares the action now playing on the camera object with the name playCameraAction would
	/// build, so changing UseHighCameraAnimations between the two calls makes this false.
	/// </summary>
	public bool isCameraActionPlaying(eCameraType _camType)
	{
		if(mGOCameras != null)
		{	
			string sCamFov = UseHighCameraAnimations ? "_HIGH" : "_LOW" ;
			
			AEEventsController.AETimeLineAction currentAnimation = ActionsManager.SharedInstance.GetCurrentPlayingAction(mGOCameras);
			if(currentAnimation != null)
			{
				switch(_camType)
				{
				case eCameraType.E_CAMERA_IN:
					return (currentAnimation.m_kAssignedCharacterAction.m_strAssignedGameAction == "ACTION_CAMERA_IN" + sCamFov);
				case eCameraType.E_CAMERA_BOSS_IN:
					return (currentAnimation.m_kAssignedCharacterAction.m_strAssignedGameAction == "ACTION_CAMERA_BOSS_IN" + sCamFov);
				case eCameraType.E_CAMERA_BOSS_OUT:
					return (currentAnimation.m_kAssignedCharacterAction.m_strAssignedGameAction  == "ACTION_CAMERA_BOSS_OUT" + sCamFov );
				case eCameraType.E_CAMERA_VICTORY:
					return (currentAnimation.m_kAssignedCharacterAction.m_strAssignedGameAction == "ACTION_CAMERA_VICTORY");
				}
			}
		}
		return false;
	}

	private bool CameraSet{
		get{
			return mCameraSet;
		}
		set{
			mCameraSet = value;
		}
	}

	/// <summary>
	/// The first call while CameraSet is false places the camera buffer and sets the field of view
	/// on every camera under its parent, inactive ones included. Later calls only call SetCameraFOV
	/// until restart clears the flag.
	/// </summary>
	public void setCamera(Vector3 kCameraPosition, Quaternion kCameraRotation, float fFov)
	{
		if(!CameraSet)
		{
			CameraSet = true;
			CameraManager.SharedInstance.SceneCamBuffer.transform.position = kCameraPosition;
			CameraManager.SharedInstance.SceneCamBuffer.transform.rotation = kCameraRotation;
			
			Camera[] cams = CameraManager.SharedInstance.SceneCamBuffer.transform.parent.GetComponentsInChildren<Camera>(true);
			foreach(Camera c in cams)
			{
				c.fieldOfView = fFov;
			}
		}
		else
		{
			CameraManager.GetInstance.SetCameraFOV(25, true);
		}
	}

	/// <summary>
	/// Makes FinishedIntro false again and lets the next setCamera place the camera.
	/// </summary>
	public void restart()
	{
		CameraSet = false;
	}

	/// <summary>
	/// Writes the shared static speeds, so every Scenario is affected and later playCameraAction
	/// calls must pass the new value.
	/// </summary>
	public void setTimeForType(eCameraType _type, float _time)
	{
		switch(_type)
		{
		case eCameraType.E_CAMERA_IN:
			SPEED_FOR_CAMERA_IN = _time * GlobalConfiguration.SPEED_MULTIPLIER;
			break;
		case eCameraType.E_CAMERA_BOSS_IN:
			SPEED_FOR_CAMERA_BOSS_IN = _time * GlobalConfiguration.SPEED_MULTIPLIER;
			break;
		case eCameraType.E_CAMERA_BOSS_OUT:
			SPEED_FOR_CAMERA_BOSS_OUT = _time * GlobalConfiguration.SPEED_MULTIPLIER;
			break;
		case eCameraType.E_CAMERA_VICTORY:
			SPEED_FOR_CAMERA_VICTORY = _time * GlobalConfiguration.SPEED_MULTIPLIER;
			break;
		}
	}
}
