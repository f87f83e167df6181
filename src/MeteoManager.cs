/*
 * Builds a scrolling grid of drop meshes from the m_MeteoEffectDrop prefab and drives optional
 * timed ray flashes through shader values. Awake registers the singleton, caches the model's
 * shader updater, the skybox material, the child objects and the SceneOptimiser, and starts the
 * ray interval timer. The first Update calls Initialise, which builds the grid once. CreateGrid
 * asks CreateSlice for bottom and top slices, each holding inter slices whose single mesh merges
 * several drop copies. Each frame Update advances the ray envelope, then clamps the speed,
 * recentres the grid and moves every slice, wrapping it upward once it falls a stack height.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeteoManager : MonoBehaviour 
{
    public int      m_MeteoEffectSlicesNum = 4;
	public int      m_MeteoEffectInterSlicesNum = 5;
	public int      m_MeteoEffectDropsByInterSlice = 8;
    public Vector3  m_MeteoEffectSpeed = new Vector3(0.0f, -0.8f, 0.0f);
	/// <summary>
	/// Per-axis factor applied to m_MeteoEffectSpeed each frame before the deltaTime*40 step.
	/// </summary>
	Vector3 		m_MeteoEffectSpeedScale = new Vector3(0.01f, 0.1f, 0.01f);

    float           c_fMaxSpeedXZ = 8.0f;
	float           c_fDropSeparation = 2.0f;
	float			c_fDropSeparationY = 4.0f;
	/// <summary>
	/// Set in Awake from the public counts; with the defaults it is 8*2/4 = 4.
	/// </summary>
	float			c_fSliceSeparationZ = 0.0f;
	
	GameObject			m_kMeteoGrid = null;
	GameObject			m_kMeteoGridSlices = null;
	List<Transform>		m_kMeteoGridSlicesTransforms = null;
	List<Vector3>		m_kAccumulatedPositions = null;
	/// <summary>
	/// This flag is static, so every instance shares it. OnDestroy clears it so that a new manager
	/// rebuilds its grid.
	/// </summary>
	static bool         s_bInitialised = false;

	Vector3 			m_kNewPosition = new Vector3();
	Vector3 			m_kToAccumulatePosition = new Vector3();

	public GameObject	m_MeteoEffectDrop = null;
	public GameObject	m_MeteoEffectDropInstance = null;
	
	static MeteoManager s_pInstance = null;

	public static MeteoManager SharedInstance
	{
		get
		{
			if (s_pInstance == null)
            {
                // The component is created through GameContext only when no instance has
                // registered; otherwise Awake has already set s_pInstance.
                s_pInstance = GameContext.AddMainComponent<MeteoManager> ();
			}
			
			return s_pInstance;
		}
	}

	public GameObject CreateInterSlice(int iMeteoGridInterSliceIdx, int iAddOffsetIdx)
	{
		// Reads the drop from the temporary instance made in CreateGrid, so this method must run
		// between that Instantiate and the Destroy. If the drop lacks a renderer or filter, an
		// empty object with a blank renderer and filter is returned.
		MeshRenderer pMeshRenderer = m_MeteoEffectDropInstance.GetComponentInChildren<MeshRenderer> ();
		MeshFilter   pMeshFilter = m_MeteoEffectDropInstance.GetComponentInChildren<MeshFilter> ();
		
		GameObject pMeteoGridInterSlice = new GameObject ("MeteoGridInterSlice " + iMeteoGridInterSliceIdx);
		MeshRenderer pMeteoGridInterSliceMeshRenderer = pMeteoGridInterSlice.AddComponent<MeshRenderer> ();
		MeshFilter pMeteoGridInterSliceMeshFilter = pMeteoGridInterSlice.AddComponent<MeshFilter> ();

		if (pMeshRenderer != null && pMeshFilter != null)
		{
			pMeteoGridInterSliceMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			pMeteoGridInterSliceMeshRenderer.receiveShadows = false;
			pMeteoGridInterSliceMeshRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
			
			if (pMeshRenderer.sharedMaterial != null)
            {
                pMeteoGridInterSliceMeshRenderer.material = pMeshRenderer.sharedMaterial;
			}
			
			Mesh originalMesh = pMeshFilter.mesh;
			Mesh newMesh = new Mesh ();

			// Example: a 24-vertex drop with 8 drops per inter slice gives 192 vertices, and the
			// triangle index array grows by the same factor.
			int iVertexCount = originalMesh.vertexCount * m_MeteoEffectDropsByInterSlice;
			int iTriangleCount = originalMesh.triangles.Length * m_MeteoEffectDropsByInterSlice;

			Vector3[] newVertices = new Vector3[iVertexCount];
			Vector3[] newNormals = new Vector3[iVertexCount];
			Vector2[] newUVs = new Vector2[iVertexCount];
			int[] newTriangles = new int[iTriangleCount];
			
			Vector3[] verticesOriginal = originalMesh.vertices;
			Vector3[] normalsOriginal = originalMesh.normals;
			Vector2[] uvOriginal = originalMesh.uv;
			int[] trianglesOriginal = originalMesh.triangles;
			
			for (int dropsIdx = 0; dropsIdx < m_MeteoEffectDropsByInterSlice; dropsIdx++)
			{
                float rndSepX = (Random.value - 0.5f) * c_fDropSeparation;
				float rndSepY = (Random.value - 0.5f) * c_fDropSeparationY;
				float rndSepZ = (Random.value - 0.5f) * c_fSliceSeparationZ;
				
				int iOrgMeshIdx = verticesOriginal.Length * dropsIdx;
				
				for (int i = 0; i < verticesOriginal.Length; i++)
				{
					newVertices[iOrgMeshIdx + i] = verticesOriginal[i];				
					newNormals[iOrgMeshIdx + i] = normalsOriginal[i];				
					newUVs[iOrgMeshIdx + i] = uvOriginal[i];				
					
					// Tilts each copy against the current x/z speed. The tilt is baked into the
					// mesh, so later speed changes do not re-tilt it. The default speed has zero x
					// and z, so it gives no tilt.
					newVertices[iOrgMeshIdx + i] = Quaternion.Euler(2.0f*-m_MeteoEffectSpeed.z, 0, 2.0f*m_MeteoEffectSpeed.x) * newVertices[iOrgMeshIdx + i];				

					// Each inter slice sits 4 units above the previous one, with random vertical
					// jitter of up to ±2.
					newVertices[iOrgMeshIdx + i].y += iMeteoGridInterSliceIdx * c_fDropSeparationY;				
					newVertices[iOrgMeshIdx + i] += Vector3.up * rndSepY;				

					// Drops are 2 units apart along x. When the inter slice index plus
					// iAddOffsetIdx is odd, the row shifts by 1, which staggers the rows and sets
					// bottom slices against top ones. Random jitter adds up to ±1 on x and up to
					// half of c_fSliceSeparationZ on z.
					newVertices[iOrgMeshIdx + i] += Vector3.right * (float)dropsIdx * c_fDropSeparation + Vector3.right * c_fDropSeparation * 0.5f * ((iMeteoGridInterSliceIdx + iAddOffsetIdx) % 2);				
					newVertices[iOrgMeshIdx + i] += Vector3.forward * rndSepZ;				
					newVertices[iOrgMeshIdx + i] += Vector3.right * rndSepX;				
				}
				
				int iOrgTrianglesIdx = trianglesOriginal.Length * dropsIdx;
				int nMaxIdx = -1;

				for (int i = 0; i < trianglesOriginal.Length; i++)
				{
					newTriangles[iOrgTrianglesIdx + i] = trianglesOriginal[i];
					if (trianglesOriginal[i] > nMaxIdx)
					{
						nMaxIdx = trianglesOriginal[i];
					}
				}
				
				// Shifts the indices of copy k by k*(largest index+1) so that they point into its
				// own vertex block. Example: a largest index of 23 makes copy 2 add 48.
				for (int i = 0; i < trianglesOriginal.Length; i++)
				{
					newTriangles[iOrgTrianglesIdx + i] += (nMaxIdx+1) * dropsIdx;
				}
			}
			
			newMesh.vertices = newVertices;
			newMesh.normals = newNormals;
			newMesh.uv = newUVs;
			newMesh.triangles = newTriangles;
			
			pMeteoGridInterSliceMeshFilter.mesh = newMesh;
		}
		
		return pMeteoGridInterSlice;
	}
	
	public GameObject CreateSlice(string strMeteoGridSlideName, int iMeteoGridSliceIdx, int iAddOffsetIdx)
	{
		GameObject pMeteoGridSlice = new GameObject ("MeteoGridSlice " + strMeteoGridSlideName + " " + iMeteoGridSliceIdx);
		
		for (int i = 0; i < m_MeteoEffectInterSlicesNum; ++i)
		{
			GameObject pMeteoGridInterSlice = CreateInterSlice(i, iAddOffsetIdx);
			
			// Parented without keeping world position. The spacing lives in the vertices, so the
			// inter slice transforms stay at the origin.
			pMeteoGridInterSlice.transform.SetParent(pMeteoGridSlice.transform, false);
		}
		
		return pMeteoGridSlice;	
	}

	public void CreateGrid ()
    {
        // This instance only serves as a mesh source for CreateInterSlice and is destroyed at the
        // end; the built meshes are separate Mesh objects.
        m_MeteoEffectDropInstance = Object.Instantiate(m_MeteoEffectDrop) as GameObject;

        m_kMeteoGrid = new GameObject ("MeteoGrid");
		m_kMeteoGridSlices = new GameObject ("MeteoGridSlices");
		
		m_kMeteoGridSlices.transform.SetParent(m_kMeteoGrid.transform, false);
		
		Vector3 accPos = Vector3.zero;
		
		for (int meteoSliceIdx = 0; meteoSliceIdx < m_MeteoEffectSlicesNum; ++meteoSliceIdx)
		{
			// With the defaults, slices sit at z 0, 4, 8 and 12. The bottom one is at y 0 and the
			// top one at 5*4 = 20, one stack height above.
			accPos.z = meteoSliceIdx * c_fSliceSeparationZ;
			accPos.y = 0.0f;
			
			GameObject pBottomGridSlice = CreateSlice("Bottom", meteoSliceIdx, 0);
			pBottomGridSlice.transform.SetParent(m_kMeteoGridSlices.transform, false);
			pBottomGridSlice.transform.localPosition = accPos;
			
			accPos.y = m_MeteoEffectInterSlicesNum * c_fDropSeparationY;
			
			GameObject pTopGridSlice = CreateSlice("Top", meteoSliceIdx, 1);
			pTopGridSlice.transform.SetParent(m_kMeteoGridSlices.transform, false);
			pTopGridSlice.transform.localPosition = accPos;
		}
		
		m_kMeteoGridSlicesTransforms = new List<Transform>();
		m_kAccumulatedPositions = new List<Vector3>();
		
        Transform[] slicesTransforms = m_kMeteoGridSlices.GetComponentsInChildren<Transform> ();

		if (slicesTransforms != null)
		{
			for (int i = 0; i < slicesTransforms.Length; i++)
			{
				// Keeps only the slice objects: the container is excluded by name, and inter slice
				// names do not contain MeteoGridSlice. Each kept slice gets a zeroed drift entry
				// at the same index, which Update relies on.
				if(slicesTransforms[i].name != "MeteoGridSlices" && 
					slicesTransforms[i].name.Contains("MeteoGridSlice"))
				{
					m_kMeteoGridSlicesTransforms.Add(slicesTransforms[i]);
					m_kAccumulatedPositions.Add (new Vector3());
				}
			}
		}

		UIUtils.setLayer(m_kMeteoGrid, "Models");

        Destroy (m_MeteoEffectDropInstance);
		m_MeteoEffectDropInstance = null;
	}

	public void Initialise()
	{
		// Without a drop prefab no grid is built, but the flag below is still set, so Initialise
		// is not retried.
		if (m_MeteoEffectDrop != null)
        {
			CreateGrid();
		}

		s_bInitialised = true;
	}

	void Awake ()
	{
		c_fSliceSeparationZ = m_MeteoEffectDropsByInterSlice*c_fDropSeparation/m_MeteoEffectSlicesNum;
		m_kNewPosition = new Vector3 ();
		m_kToAccumulatePosition = new Vector3 ();
		s_pInstance = this;

		// Find the model to get the components
		Transform kModelTransform = transform.Find("Model");

		if (kModelTransform != null)
		{
			m_kArenaModelShaderUpdater = kModelTransform.GetComponent<RuneguardShadersUpdater>();

			Transform skyboxTransform = kModelTransform.Find("Env_skybox");
			
			if (skyboxTransform != null)
			{
				MeshRenderer skyboxMesh = skyboxTransform.GetComponent<MeshRenderer>();
				
				if (skyboxMesh != null)
				{
					m_kSkyBoxMaterial = skyboxMesh.material;
				}
			}
		}
		
		Transform kObjectsTransform = transform.Find("Objects");

		if (kObjectsTransform != null)
		{
			m_kAssociatedAnimatedSceneObjects = new List<GameObject>();
			m_kAssociatedAnimatedSceneObjectsSU = new List<RuneguardShadersUpdater>();

			for (int i = 0; i < kObjectsTransform.childCount; i++)
			{
				Transform kObject = (Transform)kObjectsTransform.GetChild(i);
				m_kAssociatedAnimatedSceneObjects.Add(kObject.gameObject);
				m_kAssociatedAnimatedSceneObjectsSU.Add(kObject.gameObject.GetComponentInChildren<RuneguardShadersUpdater>());
			}
		}

		// Scene Optimization
		GameObject kGameLoop = GameObject.Find("GameLoop");
		
		if (kGameLoop != null)
		{
			m_kSceneOptimiser = kGameLoop.GetComponent<SceneOptimiser>();
		}
		
		// Delays the first ray, in the same units as the other timer starts.
		m_kRayTimerInterval.Start(4000.0f);
	}

	void OnDestroy()
	{
		if (m_kMeteoGrid != null)
		{
			Destroy(m_kMeteoGrid);
			m_kMeteoGrid = null;
		}

		s_bInitialised = false;
	}
	
	#region Ray Pass

	DeltaTimer	m_kRayTimer = new DeltaTimer(false);
	DeltaTimer  m_kRayTimerInterval = new DeltaTimer(false);
	
	int c_iRayMinMS = 500;
	int c_iRayRandomMS = 500;

	int c_iRayIntervalMinMS = 5000;
	int c_iRayIntervalRandomMS = 5000;

	float m_fCurrentRayTime;

	public bool m_MeteoHasRays = false;

	bool m_bMakingRay = false;
	
	public void MakeRay()
	{
		// A ray lasts 500 to 1000. m_bMakingRay lets Update send one final zero after the timer
		// ends.
		m_fCurrentRayTime = c_iRayMinMS + UnityEngine.Random.value * c_iRayRandomMS;

		m_kRayTimer.Start(m_fCurrentRayTime);

		m_bMakingRay = true;
	}
	#endregion

	RuneguardShadersUpdater m_kArenaModelShaderUpdater = null;
	Material m_kSkyBoxMaterial = null;

	SceneOptimiser m_kSceneOptimiser = null;

	List<GameObject> m_kAssociatedAnimatedSceneObjects = null;
	List<RuneguardShadersUpdater> m_kAssociatedAnimatedSceneObjectsSU = null;
	
	public void MakeRayEffectToAnimatedObjects(float fRayEffect)
	{
		if (m_kAssociatedAnimatedSceneObjectsSU != null)
		{
			for (int i = 0; i < m_kAssociatedAnimatedSceneObjectsSU.Count; i++)
			{
				if (m_kAssociatedAnimatedSceneObjectsSU[i] != null)
				{
					m_kAssociatedAnimatedSceneObjectsSU[i].MakeRayEffect(fRayEffect);
				}
			}
		}
	}

	// Update is called once per frame
	void Update()
    {
		if (!s_bInitialised)
		{
			Initialise();
		}

		if (m_MeteoHasRays)
		{
			bool bMakeRayEffect = false;
			float fCurrentRayEffect = 0;
			
			if (!m_kRayTimer.IsFinished())
			{
				// Calculate Current Value
				float fCurrentTimePerc = m_kRayTimer.GetDelta();
				
				// Shapes the effect over the ray's progress: it ramps up during the first 15%,
				// holds at 1, then falls over the last 25%. Example: progress of 0.075 and of
				// 0.875 both give 0.5. A random factor of 0.5 to 1 then makes it flicker each
				// frame.
				if (fCurrentTimePerc < 0.15f)
				{
					fCurrentRayEffect = fCurrentTimePerc / 0.15f;
				}
				else if (fCurrentTimePerc > 0.75)
				{
					fCurrentRayEffect = (1.0f - fCurrentTimePerc) / 0.25f;
				}
				else
				{
					fCurrentRayEffect = 1.0f;
				}
				
				fCurrentRayEffect *= 0.5f + UnityEngine.Random.value * 0.5f;
				
				bMakeRayEffect = true;
			}
			else if (m_bMakingRay)
			{
				// End Value
				bMakeRayEffect = true;
				fCurrentRayEffect = 0;
				
				m_bMakingRay = false;
			}
			
			// Without the arena shader updater nothing is applied, including the optimiser flag,
			// the objects and the skybox.
			if (bMakeRayEffect && m_kArenaModelShaderUpdater != null)
            {
				// Scene Optimization
				if (m_kSceneOptimiser != null)
				{
					if (fCurrentRayEffect > 0)
					{
						m_kSceneOptimiser.m_bSceneMakingRay = true;
					}
					else
					{
						m_kSceneOptimiser.m_bSceneMakingRay = false;
					}
				}

				MakeRayEffectToAnimatedObjects(fCurrentRayEffect);

				if (m_kSkyBoxMaterial != null)
				{
					if (m_kSkyBoxMaterial.HasProperty("_RayLightValue"))
					{
						m_kSkyBoxMaterial.SetFloat("_RayLightValue", fCurrentRayEffect);
					}
				}

				m_kArenaModelShaderUpdater.MakeRayEffect(fCurrentRayEffect);
			}
				
			// The next ray starts when the interval ends, and the interval then restarts for 5000
			// to 10000.
			if (m_kRayTimerInterval.IsFinished())
			{
				MakeRay();
				m_kRayTimerInterval.Start(c_iRayIntervalMinMS + UnityEngine.Random.value * c_iRayIntervalRandomMS);
			}
		}


		if (m_kMeteoGrid != null)
		{
			// Clamps the horizontal speed to ±8, the range that the grid offset below assumes.
			float fSpeedXZMax = c_fMaxSpeedXZ;

			if (m_MeteoEffectSpeed.x > fSpeedXZMax)
			{
				m_MeteoEffectSpeed.x = fSpeedXZMax;
			}

			if (m_MeteoEffectSpeed.x < -fSpeedXZMax) 
			{
				m_MeteoEffectSpeed.x = -fSpeedXZMax;
			}

			if (m_MeteoEffectSpeed.z > fSpeedXZMax)
			{
				m_MeteoEffectSpeed.z = fSpeedXZMax;
			}

			if (m_MeteoEffectSpeed.z < -fSpeedXZMax) 
			{
				m_MeteoEffectSpeed.z = -fSpeedXZMax;
			}

			m_kNewPosition = Vector3.zero;
			// With 8 drops this recentres the grid by -8 on x and z and -4 on y. It then shifts up
			// to a further 4 against the speed, so a speed x of 8 gives x = -12.
			m_kNewPosition.x -= m_MeteoEffectDropsByInterSlice * c_fDropSeparation * 0.5f;
			m_kNewPosition.y -= m_MeteoEffectDropsByInterSlice * c_fDropSeparation * 0.25f;
			m_kNewPosition.z -= m_MeteoEffectDropsByInterSlice * c_fDropSeparation * 0.5f;
			
			m_kNewPosition.x -= m_MeteoEffectDropsByInterSlice * c_fDropSeparation * 0.25f * (m_MeteoEffectSpeed.x / c_fMaxSpeedXZ);
			m_kNewPosition.z -= m_MeteoEffectDropsByInterSlice * c_fDropSeparation * 0.25f * (m_MeteoEffectSpeed.z / c_fMaxSpeedXZ);
			
			m_kMeteoGrid.transform.localPosition = m_kNewPosition;
			
			m_kNewPosition = Vector3.zero;
			
			if (m_kMeteoGridSlicesTransforms != null)
			{
				for (int i = 0; i < m_kMeteoGridSlicesTransforms.Count; i++)
				{
					m_kNewPosition = m_kMeteoGridSlicesTransforms[i].transform.localPosition;
					
					// Every slice gets the same step. The default y speed gives -0.8*0.1*40 = -3.2
					// units per second.
					m_kToAccumulatePosition.x = m_MeteoEffectSpeed.x * m_MeteoEffectSpeedScale.x;
					m_kToAccumulatePosition.y = m_MeteoEffectSpeed.y * m_MeteoEffectSpeedScale.y;
					m_kToAccumulatePosition.z = m_MeteoEffectSpeed.z * m_MeteoEffectSpeedScale.z;
					
					m_kToAccumulatePosition *= Time.deltaTime*40;
					
					m_kNewPosition += m_kToAccumulatePosition;
					
					m_kAccumulatedPositions[i] += m_kToAccumulatePosition;
					
					// Once a slice drops below -20, it jumps up 40, two stack heights, and lands
					// above its partner. The x/z drift since its last wrap is undone, so slices do
					// not wander sideways.
					if (m_kNewPosition.y < -(m_MeteoEffectInterSlicesNum*c_fDropSeparationY))
					{
						m_kNewPosition.x -= m_kAccumulatedPositions[i].x;
						m_kNewPosition.y += m_MeteoEffectInterSlicesNum*c_fDropSeparationY*2;
						m_kNewPosition.z -= m_kAccumulatedPositions[i].z;
					
						m_kAccumulatedPositions[i] = Vector3.zero;
					}

					m_kMeteoGridSlicesTransforms[i].transform.localPosition = m_kNewPosition;
				}
			}
		}
	}
}
