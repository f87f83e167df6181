/*
 * CameraManager is a singleton that locates the scene camera, its buffer object and the UI camera
 * by hierarchy path. Other code moves the buffer, and every FixedUpdate copies the buffer's pose
 * onto the scene camera unless a cinematic camera effect is assigned. Field of view is set on all
 * cameras under the scene camera and scaled by screen aspect; a reset to the default can be
 * deferred to the next FixedUpdate. When a cinematic finishes, its final pose and FOV are passed
 * to the game scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake or created lazily by SharedInstance.
	/// </summary>
	private static CameraManager mInstance = null;
	
	private float m_fFadeTime = 1.0f;
	
	private static bool s_bInitialised = false;
   
	private Camera mSceneCamera = null;
	private Camera mSceneCameraUI = null;
	private Camera mCinematicCamera = null;
	private GameObject mSceneCameraBuffer =null;
	
	private ScreenWipe m_kScreenWipe = null;
	
	private AEEffectCamera m_kCinematicCameraEffect = null;
    private Camera[] mAllCameras = null;
	
	public Camera SceneCam
	{
		get
		{
			return mSceneCamera;
		}
	}
	public GameObject SceneCamBuffer
	{
		get{
			return mSceneCameraBuffer;
		}
	}
	public Camera SceneCamUI
	{
		get
		{
			return mSceneCameraUI;
		}
	}
	
	public string SceneCam1Name
	{
		get
		{
			return "Scene Cameras/Scene Camera/Scene Camera All";
		}
		
	}
	
	public string SceneCamUIName
	{
		get{
			return "Scene Cameras/Scene Camera/Scene Camera All/Scene Camera UI";
		}
	}
	
	public string SceneAnimCamName
	{
		get
		{
			return "Scene Animations Camera";
		}
	}
	
	public string SceneCam1BufferName
	{
		get
		{
			return "Scene Cameras/Scene Camera/Scene Camera All Buffer";
		}
	}
	
	public Camera MainCam
	{
		get
		{
			return Camera.main;
		}
	}

	public const float mMinGameCamerasFOV = 15.0f;
	public const float mDefaultGameCamerasFOV = 25.0f;
	public const float mMaxGameCamerasFOV = 75.0f;
	
	//----------------------------------------------------------------------------
	public AEEffectCamera CinematicCameraEffect
	{
		get
		{
			return m_kCinematicCameraEffect;
		}
		
		set
		{	
			m_kCinematicCameraEffect = value;
		}
	}
	//----------------------------------------------------------------------------

	public static bool s_bForceSaveLastCameraState = false;
	/// <summary>
	/// SharedInstance adds and initialises the component on first access; GetInstance only returns
	/// the current value, which may be null.
	/// </summary>
	public static CameraManager SharedInstance
	{
		get
		{
			if(mInstance == null)
			{
				mInstance = GameContext.AddMainComponent<CameraManager>();
				mInstance.Initialise();
			}
			
			return mInstance;
		}
	}
	
	public static CameraManager GetInstance
	{
		get{
			return mInstance;
		}
	}
	
	private int __getCurrentBattlePosition()
	{
		if(ScreenManager.Instance.exists("UI"))
		{
			GameObject _uiScreenGO = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			ScreenUI _uiScreen = _uiScreenGO.GetComponent<ScreenUI>();
			if(_uiScreen != null)
			{
				return _uiScreen.GameScene.CurrentBattlePosition;
			}
		}
		
		// -1 means no UI screen or no ScreenUI component was found.
		return -1;
	}

	public void onCameraCinematicFinished(Vector3 kCameraPosition, Quaternion kCameraRotation, float fFov)
	{
		// The buffer is overwritten only when the static flag is set; the game scene receives the
		// pose whenever a UI screen exists.
		if(s_bForceSaveLastCameraState)
		{
			mSceneCameraBuffer.transform.position = kCameraPosition;
			mSceneCameraBuffer.transform.rotation = kCameraRotation;
		}

		if(ScreenManager.Instance.exists("UI"))
		{
			GameObject _uiScreenGO = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			ScreenUI _uiScreen = _uiScreenGO.GetComponent<ScreenUI>();
			if(_uiScreen != null)
			{
				_uiScreen.GameScene.setCamera(kCameraPosition, kCameraRotation, fFov);
			}
		}
	}
    
	private void Awake ()
	{
		mInstance = this;
		Initialise();
	}
	
	private bool mNeedToReturnToDefaultFOV = false;
	
	
	private void FixedUpdate()
	{
		// While a cinematic effect is assigned, the scene camera is left to it and the buffer's
		// pose is not copied.
		if(m_kCinematicCameraEffect == null)
		{
			mSceneCamera.transform.position = mSceneCameraBuffer.transform.position;
			mSceneCamera.transform.rotation = mSceneCameraBuffer.transform.rotation;
		}
		
		
		// A deferred request always restores the default FOV, whatever value was passed to
		// SetCameraFOV.
		if(mNeedToReturnToDefaultFOV)
		{
			SetCameraFOV(mDefaultGameCamerasFOV);
			mNeedToReturnToDefaultFOV = false;
		}
	}
	
	public void	Initialise()
	{
		// s_bInitialised is static, so a later instance searches the scene only while it has
		// no scene camera yet.
		if(!s_bInitialised || mSceneCamera == null)
		{
			if(GameObject.Find(SceneCam1Name)!=null)
	       		mSceneCamera = GameObject.Find(SceneCam1Name).GetComponent<Camera>();
			
			if(GameObject.Find(SceneCam1BufferName)!=null)
				mSceneCameraBuffer = GameObject.Find(SceneCam1BufferName);
			
			if(GameObject.Find(SceneCamUIName)!=null)
				mSceneCameraUI = GameObject.Find(SceneCamUIName).GetComponent<Camera>();
				
			s_bInitialised = true;
			
			// GetComponentsInChildren includes the scene camera itself as well as its child
			// cameras.
			mAllCameras = mSceneCamera.gameObject.GetComponentsInChildren<Camera>();
			
			SetCameraFOV(mDefaultGameCamerasFOV);
			
			if(mSceneCamera!=null)
	        	mSceneCamera.tag = "MainCamera";
		}
	}
	
    public void SetCameraFOV(float fValue, bool bDoItInNextFrame = false)
    {
		if(!bDoItInNextFrame)
		{
	        foreach(Camera _cam in mAllCameras)
	            _cam.fieldOfView = fValue* (20.0f/11.25f)/((float)Screen.width/(float)Screen.height);
	        mSceneCamera.fieldOfView = fValue* (20.0f/11.25f)/((float)Screen.width/(float)Screen.height);
		}
		else
		{
			// In deferred mode fValue is ignored and only the flag is set.
			mNeedToReturnToDefaultFOV = true;
		}
    }
    
	private IEnumerator delayLine()
	{
		// Starts a crossfade from the wipe's camera2 to camera1 over m_fFadeTime and makes camera1
		// the scene camera at the halfway point.
		Camera tmpCam1 = m_kScreenWipe.camera2;
		Camera tmpCam2 = m_kScreenWipe.camera1;
		
		StartCoroutine(ScreenWipe.use.CrossFade(tmpCam1, tmpCam2, m_fFadeTime, m_kScreenWipe.curve));
		yield return new WaitForSeconds(m_fFadeTime*0.5f);
		
		mSceneCamera = tmpCam2;
		yield return new WaitForSeconds(m_fFadeTime*0.5f);
	}
}
