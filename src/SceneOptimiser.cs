/*
 * Switches a cinematic arena scene between full rendering and a cheaper mode that holds a captured
 * image of the scene. A rebuild starts when a scene loads: LateUpdate finds "Arena", and
 * PrepareZDepthArenaModel builds a copy of its model with depth materials and splits it into
 * per-wave grounds and two slices per wave. Each frame, the first ally's position picks the
 * current slice, and camera motion decides the mode. Once the camera has held still for a few
 * frames, ProcessCameraChangeOptimization first renders the full scene into m_kRenderTexture and
 * then shows that texture on a screen quad with the copy in front. Any movement switches back to
 * full rendering.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneOptimiser : MonoBehaviour 
{
	/// <summary>
	/// Set by Awake and by the SharedInstance getter.
	/// </summary>
	private static SceneOptimiser s_pInstance = null;

	public bool m_IsEnabled = true;
	/// <summary>
	/// Static, so it stays set for as long as the class stays loaded, which makes later Initialise
	/// calls without bForce do nothing.
	/// </summary>
	static bool s_bInitialised;

	private bool m_bIsForced;

	private bool m_bIsSceneActive;
	private bool m_bNeedToCheckScene;
	private bool m_bIsCameraOptimizationEnabled;
	/// <summary>
	/// The pose of the camera in the last frame, compared each frame to find camera movement.
	/// </summary>
	private Vector3 m_kPreviousCameraPosition;
	private Quaternion m_kPreviousCameraRotation;
	/// <summary>
	/// The depth-material copy of the arena model built by PrepareZDepthArenaModel. It is inactive
	/// unless the optimised view is fully switched on.
	/// </summary>
	private GameObject m_kCurrentArenaModelGO;
	/// <summary>
	/// The original "Model" transform under the arena, toggled against the copy.
	/// </summary>
	private Transform m_kCurrentArenaModelTransform;
	private List<SceneSlice> m_kSceneSlices;
	private List<GameObject> m_kSceneGrounds;
	private RenderTexture m_kRenderTexture;
	private Renderer m_kPerformanceQuadRenderer;
	/// <summary>
	/// True between the capture frame, when the full scene renders into the texture, and the frame
	/// that hides the full scene.
	/// </summary>
	private bool m_bFirstPerformanceStep;
	/// <summary>
	/// Counts consecutive still camera frames. The optimised mode starts once this reaches
	/// c_iDefaultStepsBeingTheSame.
	/// </summary>
	private int m_iStepsBeingTheSame;
	private readonly int c_iDefaultStepsBeingTheSame = 4;
	private readonly int c_iMaxVisibleSlices = 4;
	/// <summary>
	/// The number of MeshColliders in the original model, taken as one per wave.
	/// </summary>
	private int m_iTotalWaves;
	private List<GameObject> m_kAllies;
	/// <summary>
	/// The far edge of the arena along the depth axis, from which the slice positions are measured.
	/// </summary>
	private float m_fWaveRefPointZ;
	private float m_fWaveDivisionSizeZ;
	/// <summary>
	/// The slice the first ally stands in. The optimised slice only takes this value when a capture
	/// starts, so slice visibility changes only between captures.
	/// </summary>
	private int m_iCurrentSceneSlice;
	private int m_iCurrentOptimisedSceneSlice;
	/// <summary>
	/// Set from outside. While true, the full scene stays rendered, as it does for camera movement.
	/// </summary>
	public bool m_bSceneMakingRay;

	private SceneOptimiserCameraHelper m_kSceneOptimiserCameraHelper;

	/// <summary>
	/// Before the first initialisation, this adds the component through GameContext and initialises
	/// it. After that, every access searches for the "GameLoop" object and takes its
	/// SceneOptimiser, keeping the previous instance when that object isn't found.
	/// </summary>
	public static SceneOptimiser SharedInstance
	{
		get
		{
			if (!s_bInitialised)
			{
				if (s_pInstance == null && !s_bInitialised)
				{
					s_pInstance = GameContext.AddMainComponent<SceneOptimiser>();
					s_pInstance.Initialise();
				}
			}
			else
			{
				GameObject pSceneOptimiser = GameObject.Find("GameLoop");
				if (pSceneOptimiser != null)
				{
					s_pInstance = pSceneOptimiser.GetComponent<SceneOptimiser>();
				}
			}

			return s_pInstance;
		}
	}

	private class SceneSlice
	{
		public GameObject m_kSliceGO;
		/// <summary>
		/// Animated arena objects whose position falls inside this slice, paused while the slice is
		/// hidden.
		/// </summary>
		public List<GameObject> m_kAssociatedAnimatedSceneObjects;
		public List<RuneguardShadersUpdater> m_kAssociatedAnimatedSceneObjectsSU;

		public SceneSlice()
		{
			m_kSliceGO = null;
			m_kAssociatedAnimatedSceneObjects = new List<GameObject>();
			m_kAssociatedAnimatedSceneObjectsSU = new List<RuneguardShadersUpdater>();
		}
	}

	/// <summary>
	/// Lets AECameraManager ask whether this optimisation is turned on, through the public
	/// m_IsEnabled flag.
	/// </summary>
	public class SceneOptimiserCameraHelper : AECameraManager.OptimizationCamerasHelper
	{
		public SceneOptimiserCameraHelper() : base()
		{
		}
		public override bool IsEnabled()
		{
			return SceneOptimiser.SharedInstance.m_IsEnabled;
		}
	}

	/// <summary>
	/// Runs its body only on the first call or when bForce is set. The arena copy and the cameras
	/// are not touched until a scene load sets m_bNeedToCheckScene.
	/// </summary>
	public void Initialise(bool bForce = false)
	{
		if (!s_bInitialised || bForce)
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;

			m_bIsSceneActive = false;
			m_bNeedToCheckScene = false;
			m_iTotalWaves = 0;
			// -1 means no slice has been worked out yet.
			m_iCurrentSceneSlice = -1;
			m_iCurrentOptimisedSceneSlice = -1;
			m_iStepsBeingTheSame = 0;
			m_kCurrentArenaModelGO = null;
			m_bIsCameraOptimizationEnabled = false;
			m_bFirstPerformanceStep = false;
			m_kPreviousCameraPosition = Vector3.zero;
			m_kPreviousCameraRotation = Quaternion.identity;

			ReinitializeRenderTexture(bForce);

			// Create a AECameraManager Helper to allow/disallow the camera changes
			// made by this class
			this.m_kSceneOptimiserCameraHelper = new SceneOptimiserCameraHelper();
			AECameraManager.SharedInstance.SetOptimizationCameraHelper(m_kSceneOptimiserCameraHelper);

			s_bInitialised = true;
		}
	}

	/// <summary>
	/// Releases any previous texture, then makes one the size of the screen resolution with a
	/// 24-bit depth buffer. It then places a new screen quad as a child of the performance camera,
	/// showing that texture. Last, it puts the scene back into full rendering, so no camera is left
	/// drawing into the released texture.
	/// </summary>
	public void ReinitializeRenderTexture(bool bForce)
	{
		if (m_kRenderTexture != null)
		{
			m_kRenderTexture.Release();
			Destroy(m_kRenderTexture);
		}
		m_kRenderTexture = new RenderTexture(Screen.currentResolution.width, Screen.currentResolution.height, 24);
		m_kRenderTexture.autoGenerateMips = false;
		m_kRenderTexture.useMipMap = false;
		if (GlobalConfiguration.ANTIALIAS_ENABLED && GlobalConfiguration.ANTIALIAS != GlobalConfiguration.AntiAliasType.NONE)
		{
			// 2x multisampling when antialiasing is configured, otherwise none.
			m_kRenderTexture.antiAliasing = 2;
		}
		else
		{
			m_kRenderTexture.antiAliasing = 1;
		}
		m_kRenderTexture.wrapMode = TextureWrapMode.Clamp;
		m_kRenderTexture.isPowerOfTwo = false;
		m_kRenderTexture.filterMode = FilterMode.Point;

		if (AECameraManager.SharedInstance.m_kPerformanceCamera != null && AECameraManager.SharedInstance.m_kPerformanceCamera2 != null)
		{
			AECameraManager.SharedInstance.m_kPerformanceCamera.enabled = false;
			AECameraManager.SharedInstance.m_kPerformanceCamera2.enabled = false;

			GameObject pPerformancePrefab = Resources.Load("Scene/Decorations/Performance/ScreenQuad") as GameObject;
			if (pPerformancePrefab != null || bForce)
			{
				GameObject pPerformanceQuad = Instantiate(pPerformancePrefab);
				if (pPerformanceQuad != null || bForce)
				{
					pPerformanceQuad.transform.SetParent(AECameraManager.SharedInstance.m_kPerformanceCamera.transform, false);
					// The quad sits 10 units in front of the camera and is scaled to the screen
					// size in pixels. For 1920x1080, the orthographic size is 540 and the aspect
					// is about 1.78, so the quad's 1920x1080 units exactly fill the view.
					pPerformanceQuad.transform.localPosition = new Vector3(0.0f, 0.0f, 10.0f);
					pPerformanceQuad.transform.localRotation = Quaternion.identity;
					pPerformanceQuad.transform.localScale = new Vector3(Screen.width, Screen.height, 1.0f);

					float fSmallest = Screen.width;
					if (Screen.height < fSmallest)
					{
						fSmallest = Screen.height;
					}
					AECameraManager.SharedInstance.m_kPerformanceCamera.orthographicSize = fSmallest * 0.5f;
					AECameraManager.SharedInstance.m_kPerformanceCamera.aspect = (float)Screen.width / (float)Screen.height;

					// Destroys the quad from the previous call so that only one exists.
					if (m_kPerformanceQuadRenderer != null)
					{
						Destroy(m_kPerformanceQuadRenderer.gameObject);
					}
					m_kPerformanceQuadRenderer = pPerformanceQuad.GetComponent<Renderer>();
					if (m_kPerformanceQuadRenderer != null || bForce)
					{
						m_kPerformanceQuadRenderer.material.SetTexture("_MainTex", m_kRenderTexture);
						// Hidden until ProcessCameraChangeOptimization(false) turns on the
						// performance view.
						m_kPerformanceQuadRenderer.enabled = false;
					}
				}
			}
		}

		ProcessCameraChangeOptimization(true);
	}

	/// <summary>
	/// Forced mode makes LateUpdate call for the optimised view every frame, whatever the camera
	/// does. Turning it off puts full rendering back at once.
	/// </summary>
	public void SetIsForced(bool bValue)
	{
		this.m_bIsForced = bValue;

		if (!bValue)
		{
			// Restore the state if has been set forced
			ProcessCameraChangeOptimization(true);
		}
	}

	/// <summary>
	/// m_kAllies stays null until this is called. Until then, LateUpdate never updates the current
	/// slice.
	/// </summary>
	public void UpdateAllies()
	{
		if (ScreenManager.Instance.exists("UI"))
		{
			GameObject pLoadingMenu = ScreenManager.Instance.enqueue("UI");
			ScreenUI pGameUI = pLoadingMenu.GetComponent<ScreenUI>();
			if (pGameUI != null)
			{
				m_kAllies = pGameUI.GameScene.Allies;
			}
		}
	}

	/// <summary>
	/// Enabled objects move to the "Scene Animations" layer and run their Animation,
	/// TextureAnimator and particle components. Disabled objects go back to "Scene" with these
	/// components stopped.
	/// </summary>
	public void SetAnimatedObjectEnabled(GameObject kGO, bool bEnabled)
	{
		if (bEnabled)
		{
			UIUtils.setLayer(kGO, "Scene Animations");
		}
		else
		{
			UIUtils.setLayer(kGO, "Scene");
		}

		Animation[] kAnimationsComponents = kGO.GetComponentsInChildren<Animation>();
		if (kAnimationsComponents != null && kAnimationsComponents.Length > 0)
		{
			for (int i = 0; i < kAnimationsComponents.Length; ++i)
			{
				kAnimationsComponents[i].enabled = bEnabled;
			}
		}

		TextureAnimator[] kTextureAnimatorComponents = kGO.GetComponentsInChildren<TextureAnimator>();
		if (kTextureAnimatorComponents != null && kTextureAnimatorComponents.Length > 0)
		{
			for (int i = 0; i < kTextureAnimatorComponents.Length; ++i)
			{
				kTextureAnimatorComponents[i].enabled = bEnabled;
			}
		}

		ParticleSystem[] kParticleSystems = kGO.GetComponentsInChildren<ParticleSystem>();
		if (kParticleSystems != null && kParticleSystems.Length > 0)
		{
			for (int i = 0; i < kParticleSystems.Length; ++i)
			{
				if (bEnabled)
				{
					kParticleSystems[i].Play();
				}
				else
				{
					kParticleSystems[i].Stop();
				}
			}
		}
	}

	/// <summary>
	/// Shows the two ground pieces for the wave of the optimised slice and the one after it, and
	/// shows c_iMaxVisibleSlices slices starting at that slice. For example, slice 3 gives wave 1,
	/// so grounds 1 and 2 and slices 3 to 6 are shown. With the starting value of -1, the integer
	/// division gives wave 0, so grounds 0 and 1 and slices 0 to 2 are shown. With
	/// bForceAnimatedObjects, every animated object runs, even in hidden slices.
	/// </summary>
	public void PrepareSlices(bool bForceAnimatedObjects = false)
	{
		int iCurrenWave = m_iCurrentOptimisedSceneSlice / 2;

		for (int i = 0; i < m_kSceneGrounds.Count; ++i)
		{
			if (i >= iCurrenWave && i <= iCurrenWave + 1)
			{
				m_kSceneGrounds[i].SetActive(true);
			}
			else
			{
				m_kSceneGrounds[i].SetActive(false);
			}
		}

		for (int i = 0; i < m_kSceneSlices.Count; ++i)
		{
			bool bIsActive = false;
			if (i >= m_iCurrentOptimisedSceneSlice && i < m_iCurrentOptimisedSceneSlice + c_iMaxVisibleSlices)
			{
				bIsActive = true;
			}
			if (m_kSceneSlices[i].m_kSliceGO != null)
			{
				m_kSceneSlices[i].m_kSliceGO.SetActive(bIsActive);
				for (int j = 0; j < m_kSceneSlices[i].m_kAssociatedAnimatedSceneObjects.Count; ++j)
				{
					// Only slices that have a GameObject update their animated objects.
					SetAnimatedObjectEnabled(m_kSceneSlices[i].m_kAssociatedAnimatedSceneObjects[j], bIsActive || bForceAnimatedObjects);
				}
			}
		}
	}
	
	/// <summary>
	/// true restores full rendering: the original model and the skybox and cinematic cameras draw
	/// to the screen, and the performance cameras and quad are off. false works in two calls. The
	/// first call, while the mode is off, updates the slices and lets the skybox and cinematic
	/// cameras render the full scene into m_kRenderTexture. The next call shows the depth copy
	/// instead of the original model, turns those cameras off and shows the captured image through
	/// the performance cameras. Nothing happens until an arena copy exists.
	/// </summary>
	public void ProcessCameraChangeOptimization(bool bIsChanging)
	{
		if (m_kCurrentArenaModelGO != null)
		{
			if (bIsChanging)
			{
				if (m_bIsCameraOptimizationEnabled)
				{
					// When leaving the optimised view, every animated object runs again, even in
					// hidden slices.
					PrepareSlices(true);
				}

				m_kCurrentArenaModelGO.SetActive(false);
				m_kCurrentArenaModelTransform.gameObject.SetActive(true);
				m_bIsCameraOptimizationEnabled = false;
			}
			else
			{
				if (!m_bIsCameraOptimizationEnabled)
				{
					// Slices are rebuilt only when the ally has moved to another slice since the
					// last capture.
					if (m_iCurrentSceneSlice != m_iCurrentOptimisedSceneSlice)
					{
						m_iCurrentOptimisedSceneSlice = m_iCurrentSceneSlice;
						PrepareSlices();
					}

					m_kCurrentArenaModelGO.SetActive(false);
					m_kCurrentArenaModelTransform.gameObject.SetActive(true);
					// Keeps the full model for this frame so that the capture records the whole
					// scene.
					m_bFirstPerformanceStep = true;
				}
				else
				{
					m_kCurrentArenaModelGO.SetActive(true);
					m_kCurrentArenaModelTransform.gameObject.SetActive(false);
					m_bFirstPerformanceStep = false;
				}

				m_bIsCameraOptimizationEnabled = true;
			}

			if (AECameraManager.SharedInstance.m_kSkyboxCamera != null)
			{
				if (bIsChanging)
				{
					AECameraManager.SharedInstance.m_kSkyboxCamera.enabled = true;
					AECameraManager.SharedInstance.m_kSkyboxCamera.targetTexture = null;
				}
				else if (m_bFirstPerformanceStep)
				{
					AECameraManager.SharedInstance.m_kSkyboxCamera.targetTexture = m_kRenderTexture;
				}
				else
				{
					AECameraManager.SharedInstance.m_kSkyboxCamera.enabled = false;
					AECameraManager.SharedInstance.m_kSkyboxCamera.targetTexture = null;
				}
			}

			if (AECameraManager.SharedInstance.m_kCinematicCamera != null)
			{
				if (bIsChanging)
				{
					// Gives the cinematic camera an explicit projection with a 25000 far plane
					// while it draws. Its default projection comes back when it is turned off.
					Matrix4x4 kMatrix = Matrix4x4.Perspective(AECameraManager.SharedInstance.m_kCinematicCamera.fieldOfView, AECameraManager.SharedInstance.m_kCinematicCamera.aspect, 0.1f, 25000.0f);
					AECameraManager.SharedInstance.m_kCinematicCamera.projectionMatrix = kMatrix;
					AECameraManager.SharedInstance.m_kCinematicCamera.enabled = true;
					AECameraManager.SharedInstance.m_kCinematicCamera.targetTexture = null;
					// The cinematic camera and the performance camera swap the "MainCamera" tag,
					// so only the camera that is showing the scene has it.
					AECameraManager.SharedInstance.m_kCinematicCamera.gameObject.tag = "MainCamera";
				}
				else if (m_bFirstPerformanceStep)
				{
					Matrix4x4 kMatrix = Matrix4x4.Perspective(AECameraManager.SharedInstance.m_kCinematicCamera.fieldOfView, AECameraManager.SharedInstance.m_kCinematicCamera.aspect, 0.1f, 25000.0f);
					AECameraManager.SharedInstance.m_kCinematicCamera.projectionMatrix = kMatrix;
					AECameraManager.SharedInstance.m_kCinematicCamera.targetTexture = m_kRenderTexture;
				}
				else
				{
					AECameraManager.SharedInstance.m_kCinematicCamera.ResetProjectionMatrix();
					AECameraManager.SharedInstance.m_kCinematicCamera.enabled = false;
					AECameraManager.SharedInstance.m_kCinematicCamera.gameObject.tag = "Untagged";
					AECameraManager.SharedInstance.m_kCinematicCamera.targetTexture = null;
				}
			}

			if (AECameraManager.SharedInstance.m_kPerformanceCamera)
			{
				if (bIsChanging)
				{
					AECameraManager.SharedInstance.m_kPerformanceCamera.enabled = false;
					AECameraManager.SharedInstance.m_kPerformanceCamera2.enabled = false;
					AECameraManager.SharedInstance.m_kPerformanceCamera.gameObject.tag = "Untagged";
					m_kPerformanceQuadRenderer.enabled = false;
				}
				else
				{
					AECameraManager.SharedInstance.m_kPerformanceCamera.enabled = true;
					AECameraManager.SharedInstance.m_kPerformanceCamera2.enabled = true;
					AECameraManager.SharedInstance.m_kPerformanceCamera.gameObject.tag = "MainCamera";
					m_kPerformanceQuadRenderer.enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Assumes one MeshCollider per wave and lays the waves out evenly along z, or along x for a
	/// 270-degree model. It then copies the model with depth materials and collects
	/// "Grounds/WaveNN" and "Other/WaveNN/Slice01..02" from the copy in wave order. Last, it places
	/// each child of the arena's "Objects" into the half-wave slice at its position.
	/// </summary>
	private void PrepareZDepthArenaModel(GameObject kArenaGO, Transform kArenaModel)
	{
		m_kSceneSlices = new List<SceneSlice>();
		m_kSceneGrounds = new List<GameObject>();
		m_iTotalWaves = 0;

		MeshCollider[] kMeshColliders = kArenaModel.GetComponentsInChildren<MeshCollider>();
		if (kMeshColliders != null && kMeshColliders.Length > 0)
		{
			AABB kAreaBounds = new AABB();
			for (int i = 0; i < kMeshColliders.Length; ++i)
			{
				GameObject kGO = kMeshColliders[i].gameObject;
				kAreaBounds.AddBounds(Vector3.zero, kGO.transform.GetComponent<Renderer>().bounds, Quaternion.identity);
			}

			m_fWaveRefPointZ = 0.0f;
			m_fWaveDivisionSizeZ = 0.0f;
			// Only rotations of exactly 0 or 270 degrees set a reference point and division size.
			// Any other rotation leaves both at zero.
			if (kArenaModel.localRotation.eulerAngles.y == 0)
			{
				// Taking the larger of min and max gives the far edge. For example, bounds from
				// -50 to 50 with 5 colliders give a reference of 50 and a division size of 20.
				m_fWaveRefPointZ = kAreaBounds.GetBounds().min.z;
				if (kAreaBounds.GetBounds().max.z > m_fWaveRefPointZ)
				{
					m_fWaveRefPointZ = kAreaBounds.GetBounds().max.z;
				}
				m_fWaveDivisionSizeZ = kAreaBounds.GetBounds().size.z / kMeshColliders.Length;
			}
			else if (kArenaModel.localRotation.eulerAngles.y == 270)
			{
				m_fWaveRefPointZ = kAreaBounds.GetBounds().min.x;
				if (kAreaBounds.GetBounds().max.x > m_fWaveRefPointZ)
				{
					m_fWaveRefPointZ = kAreaBounds.GetBounds().max.x;
				}
				m_fWaveDivisionSizeZ = kAreaBounds.GetBounds().size.x / kMeshColliders.Length;
			}

			m_iTotalWaves = kMeshColliders.Length;
		}
		
		if (m_kCurrentArenaModelGO != null)
		{
			Destroy(m_kCurrentArenaModelGO);
			m_kCurrentArenaModelGO = null;
		}
		// Lets create the ZDepth arena model
		m_kCurrentArenaModelGO = Instantiate(kArenaModel.gameObject);
		m_kCurrentArenaModelGO.name = "ModelZDepth";
		m_kCurrentArenaModelGO.transform.SetParent(kArenaGO.transform, false);
		m_kCurrentArenaModelGO.transform.localPosition = kArenaModel.transform.localPosition;
		m_kCurrentArenaModelGO.transform.localRotation = kArenaModel.transform.localRotation;
		m_kCurrentArenaModelGO.transform.localScale = kArenaModel.transform.localScale;
		if (m_kCurrentArenaModelGO.GetComponent<RuneguardShadersUpdater>())
		{
			Destroy(m_kCurrentArenaModelGO.GetComponent<RuneguardShadersUpdater>());
		}

		Renderer[] kOriginalRenderers = kArenaModel.GetComponentsInChildren<Renderer>();
		Renderer[] kZDepthRenderers = m_kCurrentArenaModelGO.GetComponentsInChildren<Renderer>();
		List<string> kMaterialsClones = new List<string>();
		List<Material> kMaterialsReference = new List<Material>();
		if (kZDepthRenderers != null && kZDepthRenderers.Length > 0 && kOriginalRenderers != null && kOriginalRenderers.Length > 0)
		{
			// Indexes the original and the copied renderers in step, so it relies on the copy
			// listing its renderers in the same order as the original.
			for (int i = 0; i < kZDepthRenderers.Length; ++i)
			{
				Material kOriginalMaterial = kOriginalRenderers[i].sharedMaterial;
				if (kOriginalMaterial == null)
				{
					kOriginalMaterial = kOriginalRenderers[i].material;
				}
				if (kOriginalMaterial != null)
				{
					// Materials are matched by name. The first renderer with a given name gets a
					// new depth material, and later renderers with the same name share it. For
					// cutout shaders, the texture comes from that first material so that the
					// cutout stays the same.
					if (!kMaterialsClones.Contains(kOriginalMaterial.name))
					{
						kMaterialsClones.Add(kOriginalMaterial.name);
						if (kOriginalMaterial.shader.name.Contains("Cutout"))
						{
							kZDepthRenderers[i].sharedMaterial = Instantiate(Resources.Load("Scene/Decorations/Performance/Materials/SceneZDepthCutout") as Material);
							kZDepthRenderers[i].sharedMaterial.SetTexture("_MainTex", kOriginalMaterial.GetTexture("_MainTex"));
						}
						else
						{
							kZDepthRenderers[i].sharedMaterial = Instantiate(Resources.Load("Scene/Decorations/Performance/Materials/SceneZDepth") as Material);
						}
						kMaterialsReference.Add(kZDepthRenderers[i].sharedMaterial);
					}
					else
					{
						int iIndex = kMaterialsClones.IndexOf(kOriginalMaterial.name);
						if (iIndex != -1)
						{
							kZDepthRenderers[i].sharedMaterial = kMaterialsReference[iIndex];
						}
					}
				}
			}
		}

		m_kCurrentArenaModelGO.SetActive(false);

		// Lets create all the slices
		Transform pGrounds = m_kCurrentArenaModelGO.transform.Find("Grounds");
		Transform pOthers = m_kCurrentArenaModelGO.transform.Find("Other");

		if (pGrounds != null)
		{
			// Wave names are padded to two digits: "Wave01" to "Wave09", then "Wave10". A missing
			// ground or slice is skipped, which moves later list indices down.
			for (int w = 1; w <= m_iTotalWaves; ++w)
			{
				string kWaveName = "Wave";
				if (w < 10)
				{
					kWaveName += "0" + w;
				}
				else
				{
					kWaveName += w;
				}

				Transform pCurrentGround = pGrounds.Find(kWaveName);
				if (pCurrentGround != null)
				{
					m_kSceneGrounds.Add(pCurrentGround.gameObject);
				}

				if (pOthers != null)
				{
					Transform pCurrentWave = pOthers.Find(kWaveName);
					if (pCurrentWave != null)
					{
						for (int s = 1; s <= 2; ++s)
						{
							string kSliceName = "Slice0" + s;

							Transform pCurrentSlice = pCurrentWave.Find(kSliceName);
							if (pCurrentSlice != null)
							{
								SceneSlice kSceneSlice = new SceneSlice();
								kSceneSlice.m_kSliceGO = pCurrentSlice.gameObject;
								m_kSceneSlices.Add(kSceneSlice);
							}
						}
					}
				}
			}
		}

		if (m_kSceneSlices.Count > 0)
		{
			Transform pAnimatedObjects = kArenaGO.transform.Find("Objects");
			if (pAnimatedObjects != null)
			{
				for (int i = 0; i < pAnimatedObjects.childCount; ++i)
				{
					Transform pObjectTransform = pAnimatedObjects.GetChild(i);

					// Lets calculate in which slice is the object
					float fObjectPos = (kArenaModel.localRotation.eulerAngles.y == 270) ? pObjectTransform.position.x : pObjectTransform.position.z;
					// Slices are half a wave long, so the index is the distance from the far edge
					// divided by half the division size. With a reference of 50 and a division
					// size of 20, an object at z=15 gives |-35/10| = 3.5, so it goes to slice 3.
					// Indices past the end go to the last slice.
					int j = Mathf.Abs((int)((fObjectPos - m_fWaveRefPointZ) / (m_fWaveDivisionSizeZ * 0.5f)));
					if (j < 0)
					{
						j = 0;
					}
					if (j >= m_kSceneSlices.Count)
					{
						j = (m_kSceneSlices.Count - 1);
					}
					m_kSceneSlices[j].m_kAssociatedAnimatedSceneObjects.Add(pObjectTransform.gameObject);
					m_kSceneSlices[j].m_kAssociatedAnimatedSceneObjectsSU.Add(pObjectTransform.gameObject.GetComponentInChildren<RuneguardShadersUpdater>());
				}
			}
		}
	}

	/// <summary>
	/// The Unity instance registers itself as the shared instance before the static flag is
	/// checked.
	/// </summary>
	void Awake()
	{
		s_pInstance = this;
		Initialise();
	}

	/// <summary>
	/// When the application resumes, the texture and quad are rebuilt with bForce set.
	/// </summary>
	void OnApplicationPause(bool bPauseStatus)
	{
		if (!bPauseStatus)
		{
			ReinitializeRenderTexture(true);
		}
	}

	void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		m_bIsSceneActive = false;
		// The arena is looked for in LateUpdate and not here.
		m_bNeedToCheckScene = true;
	}

	void LateUpdate()
	{
		if (m_bNeedToCheckScene)
		{
			if (!AEEditorManager.IsInActionsEditor())
			{
				// Looked for each frame until found. In the actions editor, the check stops
				// without doing anything.
				GameObject kArena = GameObject.Find("Arena");
				if (kArena != null)
				{
					m_bNeedToCheckScene = false;
					Transform kArenaModel = kArena.transform.Find("Model");
					// The model is rebuilt only when the model is different from the current one.
					if (kArenaModel != null && kArenaModel != m_kCurrentArenaModelTransform)
					{
						m_kCurrentArenaModelTransform = kArenaModel;
						PrepareZDepthArenaModel(kArena, m_kCurrentArenaModelTransform);
						m_bIsSceneActive = true;

						// Power saving hides the arena decorations and raises the ambient light
						// intensity to at least 1.5.
						if (GlobalConfiguration.POWER_SAVING_MODE)
						{
							Transform kDecoartions = kArena.transform.Find("Decorations");
							if (kDecoartions != null)
							{
								kDecoartions.gameObject.SetActive(false);
							}
							Transform kLight0 = kArena.transform.Find("Light_ambient");
							if (kLight0 != null)
							{
								if (kLight0.GetComponent<Light>().intensity < 1.5f)
								{
									kLight0.GetComponent<Light>().intensity = 1.5f;
								}
							}
						}
					}
				}
			}
			else
			{
				m_bNeedToCheckScene = false;
			}
		}

		if (m_bIsSceneActive)
		{
			if (m_iTotalWaves > 0 && m_kAllies != null && m_kAllies.Count > 0)
			{
				float fAllyPos = (m_kCurrentArenaModelTransform.localRotation.eulerAngles.y == 270) ? m_kAllies[0].transform.position.x : m_kAllies[0].transform.position.z;
				// The wave comes from the first ally's distance from the far edge, and the half
				// inside the wave comes from the distance to that wave's start. With a reference
				// of 50 and a division size of 20, an ally at z=15 gets wave 1 and posZ 30, and
				// |-15/10| rounds down to half 1, giving slice 3. At z=25, the half is 0, giving
				// slice 2.
				int iSceneSlice = Mathf.Abs((int)((fAllyPos - m_fWaveRefPointZ) / m_fWaveDivisionSizeZ));
				if (iSceneSlice < 0)
				{
					iSceneSlice = 0;
				}
				if (iSceneSlice > m_iTotalWaves)
				{
					iSceneSlice = m_iTotalWaves;
				}
				float posZ = m_fWaveRefPointZ - (iSceneSlice * m_fWaveDivisionSizeZ);
				int iSubsceneSlice = Mathf.Abs((int)((fAllyPos - posZ) / (m_fWaveDivisionSizeZ * 0.5f)));
				if (iSubsceneSlice > 1)
				{
					iSubsceneSlice = 1;
				}
				m_iCurrentSceneSlice = (iSceneSlice * 2) + iSubsceneSlice;
			}

			// If the slice camera optimization is enabled
			if (m_IsEnabled || m_bIsForced)
			{
				if (AECameraManager.SharedInstance.m_kCurrentUsingCamera != null && AECameraManager.SharedInstance.m_eCurrentCameraType == AECameraManager.ECameraType.E_CAMERA_CINEMATIC)
				{
					bool bCameraChanging = false;
					if (AECameraManager.SharedInstance.m_kCurrentUsingCamera.transform.position != m_kPreviousCameraPosition)
					{
						m_kPreviousCameraPosition = AECameraManager.SharedInstance.m_kCurrentUsingCamera.transform.position;
						m_iStepsBeingTheSame = 0;
						bCameraChanging = true;
					}
					if (AECameraManager.SharedInstance.m_kCurrentUsingCamera.transform.rotation != m_kPreviousCameraRotation)
					{
						m_kPreviousCameraRotation = AECameraManager.SharedInstance.m_kCurrentUsingCamera.transform.rotation;
						m_iStepsBeingTheSame = 0;
						bCameraChanging = true;
					}

					if (m_bIsForced)
					{
						ProcessCameraChangeOptimization(false);
					}
					else if (bCameraChanging || m_bSceneMakingRay)
					{
						ProcessCameraChangeOptimization(bCameraChanging || m_bSceneMakingRay);
					}
					else
					{
						++m_iStepsBeingTheSame;
						// The camera must hold still for 4 frames in a row, and the secondary
						// light must be off, before the optimised view starts. The first call
						// after that captures the scene, and the next call switches to the
						// captured image.
						if (m_iStepsBeingTheSame >= c_iDefaultStepsBeingTheSame)
						{
							if (!SecondaryLightManager.SharedInstance.IsEnabled())
							{
								ProcessCameraChangeOptimization(false);
							}
						}
					}
				}
			}
			else if (m_bIsCameraOptimizationEnabled)
			{
				m_iStepsBeingTheSame = 0;
				ProcessCameraChangeOptimization(true);
			}
		}
	}
}
