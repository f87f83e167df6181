/*
 * Renders textures of the scene's light over the x-z extent of an arena for GI shaders.
 * ProcessSceneGI gathers the arena's lights: baked point and spot lights are queued to be drawn
 * one by one, and other enabled lights are switched off for the duration. It then takes the bounds
 * of the mesh renderers under the RuneguardGITexture child plus the queued light positions, sizes
 * two render textures and two orthographic cameras to that area, and calls RenderGITexture.
 * RenderGITexture swaps every mesh's shared material for a color pass and then a position pass,
 * and restores the originals afterwards. Shaders and other code read the results through the
 * getters, and ResetGI frees the textures so the next run can reallocate them.
 */
using UnityEngine;
using System.Collections.Generic;

public class GILightManager : MonoBehaviour {

	/// <summary>
	/// Filled lazily by SharedInstance.
	/// </summary>
	public static GILightManager s_pInstance = null;
	
	private bool m_bInitialised = false;
	
	/// <summary>
	/// Set by SetGIToBeProcessed; Update only clears it again.
	/// </summary>
	private bool m_bGIToBeProcessed = false;
	private bool m_bForceDebugTextures = false;
	
	/// <summary>
	/// Grows to hold every GI mesh renderer's bounds and every queued light position during
	/// ProcessSceneGI.
	/// </summary>
	private AABB m_kSceneBB = null;
	/// <summary>
	/// Center and size of m_kSceneBB; x and z give the area the textures cover.
	/// </summary>
	private Vector3 m_kTextureWorldCenter = new Vector3();
	private Vector3 m_kTextureWorldSize = new Vector3();
	
	private static Material s_kGIRendererColorMat = null;
	private static Material s_kGIRendererPositionMat = null;
	
	private MeshRenderer[] m_kMeshRenderers = null;
	/// <summary>
	/// Original materials, stored in the same order as m_kMeshRenderers so RenderGITexture can
	/// restore them by index.
	/// </summary>
	private List<Material       > m_kModelUsingMaterials   = null;
	
	/// <summary>
	/// Baked point lights followed by baked spot lights, each drawn individually through a
	/// temporary clone.
	/// </summary>
	private List<Light> kSceneLightsToProcess = null;
	/// <summary>
	/// Lights switched off while the GI textures render and switched back on afterwards.
	/// </summary>
	private List<Light> kSceneLightsToReEnable = null;
	
	private GameObject m_kArenaObject = null;
	
	private GameObject m_kGICameraColorObject = null;
	private GameObject m_kGICameraPositionObject = null;
	
	private Camera m_kGICameraColor = null;
	private Camera m_kGICameraPosition = null;
	
	private RenderTexture m_kRenderTextureColor = null;
	private RenderTexture m_kRenderTexturePosition = null;

	/// <summary>
	/// Creates the component through GameContext.AddMainComponent on first access.
	/// </summary>
	public static GILightManager SharedInstance {
		get {
			if (s_pInstance == null) {
				s_pInstance              = GameContext.AddMainComponent<GILightManager>();
			}
			return s_pInstance;
		}
	}

	/// <summary>
	/// Runs Initialise once, lazily, before any GI work.
	/// </summary>
	bool CheckIfInitialised() {
		if (!m_bInitialised) {
			Initialise();
		}
		return m_bInitialised;
	}

	public void Initialise() {

		m_bInitialised = true;
	}



	/////////////////////////////////////////////////		GETTERS
	

	public RenderTexture GetRenderTextureColor() 
	{
		return m_kRenderTextureColor;
	}
	
	public RenderTexture GetRenderTexturePosition() 
	{
		return m_kRenderTexturePosition;
	}
	
	public Vector3 GetRenderTextureSize() 
	{
		return m_kTextureWorldSize;
	}
	
	/// <summary>
	/// Returns the corner at maximum x and z and minimum y; center (10,5,20) with size (4,2,6)
	/// gives (12,4,23).
	/// </summary>
	public Vector3 GetRenderTextureReferencePoint() 
	{
		Vector3 kEndPoint = m_kTextureWorldCenter + m_kTextureWorldSize*0.5f;
		kEndPoint.y = m_kTextureWorldCenter.y - m_kTextureWorldSize.y*0.5f;
		
		return kEndPoint;
	}
	
	
	/////////////////////////////////////////////////		INTERFACE
	

	public void ProcessSceneGI() 
	{
		
		// Nothing happens until an arena object has been set.
		if (CheckIfInitialised() &&
			m_kArenaObject			!= null) 
		{
			// Scene lights
			
			Light[] sceneLights = m_kArenaObject.GetComponentsInChildren<Light>();
			
			if (sceneLights				!= null &&
				sceneLights.Length 		 > 0) 
			{
				// Baked point lights are queued now; enabled realtime point or spot lights and
				// enabled lights of any other type are queued to be disabled.
				for (int lightIndex=0; lightIndex < sceneLights.Length; ++lightIndex) 
				{
					
					// Only point and spot lights are considered
					
					if (sceneLights[lightIndex].type == LightType.Point 		||
						sceneLights[lightIndex].type == LightType.Spot) 
					{
						if (sceneLights[lightIndex].isBaked)
						{
							if (sceneLights[lightIndex].type == LightType.Point) 
							{
								kSceneLightsToProcess.Add( sceneLights[lightIndex] );
							}
						}
						else if (sceneLights[lightIndex].enabled) 
						{
							// Dynamic light (realtime), we must turn it off temporarily
							
							kSceneLightsToReEnable.Add( sceneLights[lightIndex] );
						}
					}
					else if (sceneLights[lightIndex].enabled)
					{
						kSceneLightsToReEnable.Add( sceneLights[lightIndex] );
					}
				}
				
				// Process spot lights
				
				for (int lightIndex=0; lightIndex < sceneLights.Length; ++lightIndex) 
				{
					// A second pass, so baked spot lights always come after all baked point lights
					// in the process list.
					if (sceneLights[lightIndex].type == LightType.Spot && 
						sceneLights[lightIndex].isBaked) 
					{
						kSceneLightsToProcess.Add( sceneLights[lightIndex] );
					}
				}
			}
			
			RuneguardGITexture kGITexture = m_kArenaObject.GetComponentInChildren<RuneguardGITexture>();
			
			if (kGITexture	 != null) 
			{
				// Process renderers for GI
				
				m_kMeshRenderers = kGITexture.transform.GetComponentsInChildren<MeshRenderer>();
				
				if (m_kMeshRenderers				!= null &&
					m_kMeshRenderers.Length	 		 > 0) 
				{
					for (int rendererIndex=0; rendererIndex < m_kMeshRenderers.Length; ++rendererIndex) 
					{
						// Renderer bounds are already in world space, so they are added with no
						// offset or rotation.
						m_kSceneBB.AddBounds( Vector3.zero, m_kMeshRenderers[rendererIndex].bounds, Quaternion.identity );
						
						m_kModelUsingMaterials.Add( m_kMeshRenderers[rendererIndex].sharedMaterial );
					}
					
					for (int lightIndex=0; lightIndex < kSceneLightsToProcess.Count; ++lightIndex) 
					{
						// Lights are added so they fall inside the texture area even when they sit
						// outside the meshes.
						m_kSceneBB.AddPoint( kSceneLightsToProcess[lightIndex].transform.position );
					}
					
					m_kTextureWorldCenter	= m_kSceneBB.GetBounds().center;
					m_kTextureWorldSize		= m_kSceneBB.GetBounds().size;

					// A flat or empty area in x or z would give a zero-sized texture, so rendering
					// is skipped.
					if (m_kTextureWorldSize.x > 0 &&
						m_kTextureWorldSize.z > 0) {

						float fMultiplier = 2.0f;
						// Two texels per world unit, truncated: a 30.7 by 20 area gives a 61 by 40
						// texture.
						int iTextureSizeX = (int) (m_kTextureWorldSize.x * fMultiplier);
						int iTextureSizeZ = (int) (m_kTextureWorldSize.z * fMultiplier);
						
						Debug.Log ("RuneguardGITexture size: (" + iTextureSizeX + ", " + iTextureSizeZ + ")");

						// Created only when missing, so the size is fixed by the first run until
						// ResetGI releases it.
						if (m_kRenderTextureColor == null) {
							m_kRenderTextureColor = new RenderTexture(iTextureSizeX, iTextureSizeZ, 32);
							m_kRenderTextureColor.autoGenerateMips = false;
							m_kRenderTextureColor.format = RenderTextureFormat.ARGB32;
							m_kRenderTextureColor.antiAliasing = 1;
							m_kRenderTextureColor.filterMode = FilterMode.Bilinear;

							m_kGICameraColor.targetTexture = m_kRenderTextureColor;
						}

						if (m_kRenderTexturePosition == null) {
							m_kRenderTexturePosition = new RenderTexture(iTextureSizeX, iTextureSizeZ, 32);
							m_kRenderTexturePosition.autoGenerateMips = false;
							m_kRenderTexturePosition.format = RenderTextureFormat.ARGB32;
							m_kRenderTexturePosition.antiAliasing = 1;
							m_kRenderTexturePosition.filterMode = FilterMode.Bilinear;

							m_kGICameraPosition.targetTexture = m_kRenderTexturePosition;
						}
						
						// Reposition camera
							
						m_kGICameraColor.transform.localPosition = new Vector3(m_kTextureWorldCenter.x, 50f, m_kTextureWorldCenter.z);
						m_kGICameraPosition.transform.localPosition = new Vector3(m_kTextureWorldCenter.x, 50f, m_kTextureWorldCenter.z);


						// Half the larger of the x and z sizes, so the camera covers both; a 30 by
						// 20 area gives 15.
						float fCamSize = m_kTextureWorldSize.x;
						if (m_kTextureWorldSize.z > fCamSize)
							fCamSize = m_kTextureWorldSize.z;

						m_kGICameraColor.orthographicSize        = fCamSize * 0.5f;
						m_kGICameraPosition.orthographicSize        = fCamSize * 0.5f;

						RenderGITexture();
					}
				}
			}
			
			kSceneLightsToProcess.Clear();
			kSceneLightsToReEnable.Clear();
		}
	}

	/// <summary>
	/// Makes a child of the source light at its position, copying its visible settings with shadows
	/// turned off, and returns the new object for the caller to destroy.
	/// </summary>
	public GameObject CloneLight(Light pLightBase) 
	{
		GameObject kNewLightObject = new GameObject("Cloned Light");
		kNewLightObject.transform.SetParent(pLightBase.transform, false);
		kNewLightObject.transform.localPosition = Vector3.zero;
		
		Light pNewLight = kNewLightObject.AddComponent<Light>();
		pNewLight.type = pLightBase.type;
		pNewLight.color = pLightBase.color;
		pNewLight.range = pLightBase.range;
		pNewLight.bounceIntensity = pLightBase.bounceIntensity;
		pNewLight.spotAngle = pLightBase.spotAngle;
		pNewLight.cullingMask = pLightBase.cullingMask;
		pNewLight.flare = pLightBase.flare;
		pNewLight.intensity = pLightBase.intensity;
		pNewLight.renderMode = pLightBase.renderMode;
		pNewLight.shadows = LightShadows.None;

		return kNewLightObject;
	}

	/// <summary>
	/// Runs two passes over the same meshes and lights: pass 0 uses the color material and camera,
	/// pass 1 the position material and camera. Each pass renders the meshes once with no queued
	/// light, then once per queued light with a temporary clone of that light. Relies on
	/// ProcessSceneGI having filled the renderer, material and light lists.
	/// </summary>
	public void RenderGITexture() 
	{

		// Disable lights to be rendered
		
		for (int lightIndex=0; lightIndex < kSceneLightsToReEnable.Count; ++lightIndex) 
		{
			kSceneLightsToReEnable[lightIndex].enabled = false;
		}


		if (m_kMeshRenderers != null) {

			for (int iCurrRender = 0 ; iCurrRender < 2 ; iCurrRender++) 
			{			
				for (int rendererIndex=0; rendererIndex < m_kMeshRenderers.Length; ++rendererIndex) 
				{				
					//Hack to switch material from GI shader.
					if(iCurrRender == 0) {
						// Every renderer gets the same shared material, so the shader values below
						// end up on one material per pass.
						m_kMeshRenderers[rendererIndex].sharedMaterial = s_kGIRendererColorMat;
					} else {
						m_kMeshRenderers[rendererIndex].sharedMaterial = s_kGIRendererPositionMat;
					}

					// The shader maps world positions into texture space through the area size and
					// reference corner.
					m_kMeshRenderers[rendererIndex].sharedMaterial.SetVector("_AreaSize", 		GetRenderTextureSize());
					m_kMeshRenderers[rendererIndex].sharedMaterial.SetVector("_AreaRefPoint",	GetRenderTextureReferencePoint());
				}

				// Color first
					
				if(iCurrRender == 0) {
					m_kGICameraColor.enabled = true;
					// The first render of a pass clears to black.
					m_kGICameraColor.clearFlags = CameraClearFlags.SolidColor;
					m_kGICameraColor.backgroundColor = Color.black;

					m_kGICameraColor.Render();

					// Later renders in this pass clear depth only, so each light's render draws
					// over the previous color result.
					m_kGICameraColor.clearFlags = CameraClearFlags.Depth;
				} else {
					m_kGICameraPosition.enabled = true;
					m_kGICameraPosition.clearFlags = CameraClearFlags.SolidColor;
					m_kGICameraPosition.backgroundColor = Color.black;
					
					m_kGICameraPosition.Render();
					
					m_kGICameraPosition.clearFlags = CameraClearFlags.Depth;
				}

				// Then process lights one by one (no Unity restrictions on the # of lights)
				
				for (int lightIndex=0; lightIndex < kSceneLightsToProcess.Count; ++lightIndex) 
				{
					// Clone current light with no shadows and with our own settings
					GameObject kNewLight = CloneLight(kSceneLightsToProcess[lightIndex]);
					for (int rendererIndex=0; rendererIndex < m_kMeshRenderers.Length; ++rendererIndex) 
					{
						// The clone copies the source intensity, so this is the queued light's
						// intensity.
						m_kMeshRenderers[rendererIndex].sharedMaterial.SetFloat("_GILightIntensity", kNewLight.GetComponent<Light>().intensity);
					}
					

					if(iCurrRender == 0) {
						m_kGICameraColor.Render();
					} else {
						m_kGICameraPosition.Render();
					}
					
					// Destroy is deferred to the end of the frame, so the clone is deactivated
					// first to keep it out of later renders in this loop.
					kNewLight.SetActive(false);
					Object.Destroy( kNewLight );
				}
				
				if(iCurrRender == 0) {
					m_kGICameraColor.enabled = false;
				} else {
					m_kGICameraPosition.enabled = false;

					// Restore materials
					for (int rendererIndex=0; rendererIndex < m_kMeshRenderers.Length; ++rendererIndex) 
					{
						// Depends on m_kModelUsingMaterials matching m_kMeshRenderers index for
						// index.
						m_kMeshRenderers[rendererIndex].sharedMaterial = m_kModelUsingMaterials[rendererIndex];
					}
				}
			}
		}
	
		
		// Enable lights again
		
		for (int lightIndex=0; lightIndex < kSceneLightsToReEnable.Count; ++lightIndex) 
		{
			// Restores every light disabled before the passes, whether or not a pass ran.
			kSceneLightsToReEnable[lightIndex].enabled = true;
		}
	}

	public void SetGIToBeProcessed() 
	{
		if (CheckIfInitialised()) 
		{
			m_bGIToBeProcessed = true;
		}
	}

	public void SetForceDebugTextures(bool bValue) {
		m_bForceDebugTextures = bValue;
	}

	public bool GetForceDebugTextures() {
		return m_bForceDebugTextures;
	}

	/// <summary>
	/// Releases both textures and clears the initialised flag so the next ProcessSceneGI allocates
	/// them at the current area size.
	/// </summary>
	public void ResetGI() {
		if (m_kRenderTextureColor != null)
		{
			m_kRenderTextureColor.Release ();
			m_kRenderTextureColor = null;
		}
		if (m_kRenderTexturePosition != null) {
			m_kRenderTexturePosition.Release ();
			m_kRenderTexturePosition = null;
		}

		m_bInitialised = false;
	}

	void Awake() 
	{

	}

	void Update() 
	{
		// The flag is consumed here and nothing else is triggered.
		if (m_bGIToBeProcessed) 
		{
			// Remember to reset this flag
			
			m_bGIToBeProcessed = false;
			
		}
	}
}
