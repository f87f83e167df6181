/*
 * Keeps one scene-wide camera controller that, on setup, sorts the cameras under the "Scene
 * Cameras" object by child name into scene cameras, a cinematic rig with skybox and performance
 * sub-cameras, and a world UI camera. Each scene camera's starting field of view and local
 * position are saved so that selecting it again restores them. ChangeCamera switches off the
 * active camera and its child cameras, picks the next scene camera or the cinematic one, copies it
 * onto the world UI camera and switches the new set on. ChangeFOVCamera pushes the buffered field
 * of view and position onto the active camera, and GetCameraRelationScale turns its distance and
 * zoom into a scale factor.
 */
using UnityEngine;
using System.Collections.Generic;


//
// @file	AECameraManager.cs
//


public class AECameraManager : MonoBehaviour
{
    /// <summary>
    /// Hook passed in through SetOptimizationCameraHelper; when one is set and IsEnabled returns
    /// false, cameras whose name contains "Performance" keep running when ChangeCamera switches
    /// away from their parent camera.
    /// </summary>
    public abstract class OptimizationCamerasHelper
    {
        public abstract bool IsEnabled();
    }
    
    public enum ECameraType
    {
        E_CAMERA_SCENE,
        E_CAMERA_CINEMATIC
    }

    static AECameraManager s_pInstance = null;

    public static AECameraManager SharedInstance
    {
        get
        {
            // Awake also assigns s_pInstance, so a component already present in the scene is
            // reused and a new one is added only when nothing has registered yet.
            if (s_pInstance == null)
            {
                s_pInstance = GameContext.AddMainComponent<AECameraManager>();
                s_pInstance.Initialise();
            }
            return s_pInstance;
        }
    }


    public void Initialise()
    {
        // The flag is static and is cleared when the instance is destroyed, so each instance runs
        // setup once; later calls, including the one after lazy creation, do nothing.
        if (!s_bInitialised)
        {
            // Child roles are chosen by substring and tested in order, so a name containing both
            // "Scene Editor" and "Scene Camera" is treated as a scene camera.
            GameObject pSceneCamerasObject = GameObject.Find("Scene Cameras");
            if (pSceneCamerasObject != null)
            {
                // The list exists only when the root object is found; without it m_kSceneCameras
                // stays null and the defaults arrays are never allocated.
                m_kSceneCameras = new List<Camera>();

                for (int i = 0; i < pSceneCamerasObject.transform.childCount; ++i)
                {
                    Transform pChildTransform = pSceneCamerasObject.transform.GetChild(i);

                    if (pChildTransform.name.Contains("Scene Editor"))
                    {
                        m_kSceneCameras.Add(pChildTransform.GetComponent<Camera>());
                    }
                    else if (pChildTransform.name.Contains("Scene Camera"))
                    {
                        if (pChildTransform.Find("Scene Camera All") != null)
                        {
                            m_kCinematicCamera = pChildTransform.Find("Scene Camera All").GetComponent<Camera>();
                            if (m_kCinematicCamera != null)
                            {
                                if (m_kCinematicCamera.transform.Find("Scene Camera Skybox") != null)
                                    m_kSkyboxCamera = m_kCinematicCamera.transform.Find("Scene Camera Skybox").GetComponent<Camera>();
                                if (m_kCinematicCamera != null)
                                {
                                    if (m_kCinematicCamera.transform.Find("Scene Camera Performance") != null)
                                        m_kPerformanceCamera = m_kCinematicCamera.transform.Find("Scene Camera Performance").GetComponent<Camera>();
                                    if (m_kCinematicCamera.transform.Find("Scene Camera Performance 2") != null)
                                        m_kPerformanceCamera2 = m_kCinematicCamera.transform.Find("Scene Camera Performance 2").GetComponent<Camera>();
                                }
                            }
                        }
                    }
                    else if (pChildTransform.name.Contains("WorldUI Camera"))
                    {
                        m_kWorldUICamera = pChildTransform.GetComponent<Camera>();
                    }
                }           

                if (m_kSceneCameras.Count > 0)
                {
                    // These arrays share indices with m_kSceneCameras, so m_iCurrentSceneCamera
                    // addresses all three.
                    m_fCameraZoomDefaults = new float[m_kSceneCameras.Count];
                    m_fCameraPositionDefaults = new Vector3[m_kSceneCameras.Count];
                   for(int i=0; i< m_kSceneCameras.Count; ++i)
                   {
                        m_fCameraZoomDefaults[i] = m_kSceneCameras[i].fieldOfView;
                        m_fCameraPositionDefaults[i] = m_kSceneCameras[i].transform.localPosition;
                   }
                }
            }

            // With no current camera, ChangeCamera has nothing to switch off and does not advance
            // the scene index, so start-up lands on the cinematic camera.
            m_kCurrentUsingCamera = null;
            m_iCurrentSceneCamera = 0;
            ChangeCamera(ECameraType.E_CAMERA_CINEMATIC);
            s_bInitialised = true;       

            // Seeds the FOV and position buffers from scene camera 0 while the cinematic camera is
            // active.
            if (m_kSceneCameras != null && m_kSceneCameras.Count > 0)
            {
                m_fCurrentFOV = m_fCameraZoomDefaults[m_iCurrentSceneCamera];
                m_fCurrentPosition = m_fCameraPositionDefaults[m_iCurrentSceneCamera];
             }
        }
    }
    
	/// <summary>
	/// Valid only after Initialise has found at least one scene camera, because that is when the
	/// defaults array is allocated.
	/// </summary>
	public float GetCurrentDefaultZoom()
	{
		return m_fCameraZoomDefaults[m_iCurrentSceneCamera];
	}
	
	
    public void ChangeCamera(ECameraType eCameraType)
    {
        // When leaving a camera, every child camera is switched off, except that Performance-named
        // ones are left alone while a helper is set and reports IsEnabled false.
        if (m_kCurrentUsingCamera != null)
        {
            m_kCurrentUsingCamera.enabled = false;
            // GetComponentsInChildren also returns the Camera on the object itself, so the parent
            // camera goes through the same rule.
            Camera[] cameras = m_kCurrentUsingCamera.transform.GetComponentsInChildren<Camera>();
            for (int i = 0; i < cameras.Length; ++i)
            {
                if (m_kOptimizationCameraHelper != null)
                {
                    if (!m_kOptimizationCameraHelper.IsEnabled())
                    {
                        if (!cameras[i].transform.name.Contains("Performance"))
                        {
                            cameras[i].enabled = false;
                        }
                    }
                    else
                    {
                        cameras[i].enabled = false;
                    }
                }
                else
                {
                    cameras[i].enabled = false;
                }
            }
        }

        if (eCameraType == ECameraType.E_CAMERA_SCENE)
        {
            if (m_kCurrentUsingCamera != null) 
            {
                // Coming from the cinematic camera reselects the last scene camera, while repeated
                // scene requests cycle; with 3 scene cameras the index goes 2, then 3, which wraps
                // to 0.
                if (m_kCurrentUsingCamera != m_kCinematicCamera)
                {
                    m_iCurrentSceneCamera++;
                    if (m_iCurrentSceneCamera >= m_kSceneCameras.Count)
                    {
                        m_iCurrentSceneCamera = 0;
                    }
                }
            }

            // Needs m_kSceneCameras to hold at least one camera, since the index is used directly.
            m_kCurrentUsingCamera = m_kSceneCameras[m_iCurrentSceneCamera];
            // Each scene switch discards any earlier zoom or move and restarts from that camera's
            // saved defaults.
            m_fCurrentFOV = GetCurrentDefaultZoom();
            m_fCurrentPosition = m_fCameraPositionDefaults[m_iCurrentSceneCamera];
            ChangeFOVCamera();
            m_bAvoidForceCamera = false;
        }
        else if (eCameraType == ECameraType.E_CAMERA_CINEMATIC)
        {
            m_kCurrentUsingCamera = m_kCinematicCamera;
        }

        if (m_kCurrentUsingCamera != null)
        {
            // Runs after ChangeFOVCamera, so the world UI camera ends up with the new camera's
            // world position, rotation and field of view.
            if (m_kWorldUICamera != null)
            {
                m_kWorldUICamera.transform.position = m_kCurrentUsingCamera.transform.position;
                m_kWorldUICamera.transform.rotation = m_kCurrentUsingCamera.transform.rotation;
                m_kWorldUICamera.fieldOfView = m_kCurrentUsingCamera.fieldOfView;
            }
            
            m_kCurrentUsingCamera.enabled = true;
            Camera[] cameras = m_kCurrentUsingCamera.transform.GetComponentsInChildren<Camera>();
            // All three branches do the same thing, enabling every camera except Performance-named
            // ones, so this method never turns a Performance camera on.
            for (int i = 0; i < cameras.Length; ++i)
            {
                if (m_kOptimizationCameraHelper != null)
                {
                    if (!m_kOptimizationCameraHelper.IsEnabled())
                    {
                        if (!cameras[i].transform.name.Contains("Performance"))
                        {
                            cameras[i].enabled = true;
                        }
                    }
                    else
                    {
                        if (!cameras[i].transform.name.Contains("Performance"))
                        {
                            cameras[i].enabled = true;
                        }
                    }
                }
                else
                {
                    if (!cameras[i].transform.name.Contains("Performance"))
                    {
                        cameras[i].enabled = true;
                    }
                }
            }
        }


        // Recorded even when no camera was found, and GetCameraRelationScale reads it to decide
        // whether to scale.
        m_eCurrentCameraType = eCameraType;
    }

    public void SetOptimizationCameraHelper(OptimizationCamerasHelper kOptimizationCameraHelper)
    {
        m_kOptimizationCameraHelper = kOptimizationCameraHelper;
    }

    /// <summary>
    /// Requires a current camera and applies the buffered values rather than the saved defaults.
    /// </summary>
    public void ChangeFOVCamera()
    {
        m_kCurrentUsingCamera.fieldOfView = m_fCurrentFOV;
        m_kCurrentUsingCamera.transform.localPosition = m_fCurrentPosition;

        // Unity's bool conversion is false for a missing or destroyed camera.
        if ((bool)m_kWorldUICamera)
        {
            m_kWorldUICamera.transform.localPosition = m_fCurrentPosition;
        }

        // Child cameras such as the skybox get the same field of view so their views stay matched,
        // while the world UI camera only gets the position.
        Camera[] aCameras = m_kCurrentUsingCamera.GetComponentsInChildren<Camera>();

        if(aCameras != null)
        {
            for(int i = 0; i < aCameras.Length; i++)
            {
                aCameras[i].fieldOfView = m_fCurrentFOV;
            }
        }
    }

    /// <summary>
    /// Returns 1 unless a scene camera is active; at 60 units with the default FOV, 60/30 gives 2,
    /// times 0.5 times 1 gives 1.0, and at 10 units 0.33 clamps to 0.8, giving 0.4.
    /// </summary>
    public float GetCameraRelationScale()
	{
		float fScale = 1.0f;
		if(m_kCurrentUsingCamera != null && m_eCurrentCameraType == ECameraType.E_CAMERA_SCENE
        )
		{		
			// Distance is measured to this manager's own transform, so its placement sets the
			// reference point.
			Vector3 offset = m_kCurrentUsingCamera.transform.position - transform.position;
			float fDistanceFromSubject = offset.magnitude ;
			float fZoomScale = m_kCurrentUsingCamera.fieldOfView / GetCurrentDefaultZoom();
			float fDistanceScale = fDistanceFromSubject / 30.0f;
			if(fDistanceScale > 5.0f)
				fDistanceScale = 5.0f;
			if(fDistanceScale < 0.8f)
				fDistanceScale = 0.8f;
			fScale = fDistanceScale * 0.5f * fZoomScale;
		}
		
		return fScale;	
	}

    /// <summary>
    /// Registers this object before Initialise, so a later SharedInstance call finds it instead of
    /// adding another component.
    /// </summary>
    void Awake()
    {
        s_pInstance = this;
        Initialise();
    }


    void Start()
	{
	}


    /// <summary>
    /// Only the registered instance clears the flag, so a replacement can run its setup again.
    /// </summary>
    void OnDestroy()
    {
        if (s_pInstance == this)
        {
            s_bInitialised = false;
        }
    }


	void Update()
	{
	}
    

    static bool s_bInitialised = false;

    /// <summary>
    /// Filled in hierarchy child order from names containing "Scene Editor"; this order is the
    /// cycling order.
    /// </summary>
    List<Camera> m_kSceneCameras;
    public Camera m_kSkyboxCamera;
    public Camera m_kPerformanceCamera;
    public Camera m_kPerformanceCamera2;
    public Camera m_kCinematicCamera;
    Camera m_kWorldUICamera;
    /// <summary>
    /// Index into m_kSceneCameras and both defaults arrays; it is not advanced while the cinematic
    /// camera is active.
    /// </summary>
    public int m_iCurrentSceneCamera;
    public Camera m_kCurrentUsingCamera;
    public ECameraType m_eCurrentCameraType;
    public float[] m_fCameraZoomDefaults;       
    public Vector3[] m_fCameraPositionDefaults; 

    const float c_fCameraZoomStep = 1.0f;     
    const float c_fCameraPositionStep = 0.04f; 

    float m_fCurrentFOV; // Used as a buffer of all the camera modification.
    Vector3 m_fCurrentPosition;         // Used as a buffer of all the camera modification.
    Vector3 m_kNewVectorTemp = new Vector3();
    /// <summary>
    /// Cleared each time a scene camera is selected.
    /// </summary>
    bool m_bAvoidForceCamera = false;
    OptimizationCamerasHelper m_kOptimizationCameraHelper = null;
}
