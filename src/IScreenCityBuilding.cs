/*
 * Runs a clickable 3D building in the city view. Each frame it casts a ray from the render camera
 * against one physics layer, and runs the subclass action when a press on this building is
 * released within a short window without dragging. configure must run first: it stores the click
 * callback and camera once, applies the enable state and calls __start. Setting EnabledType
 * recolours the renderers and starts or stops particles, so disabled or unavailable buildings look
 * greyed. Subclasses supply Type, __execute, __start and __update, and __update runs every frame
 * after input handling.
 */
using UnityEngine;
using System;

public abstract class IScreenCityBuilding : MonoBehaviour 
{
	/// <summary>
	/// E_NOT_CLICKABLE keeps the normal look, but Update runs __execute only for E_ENABLED, so taps
	/// on such a building do nothing.
	/// </summary>
	public enum eEnableType
	{
		E_ENABLED = 0,
		E_DISABLED,
		E_NOT_CLICKABLE,
	}
	
	#region member variables
	/// <summary>
	/// Set when a press lands on this building and cleared when the touch drifts more than 50
	/// pixels from the press point.
	/// </summary>
	protected bool mCanExecute;
    private eEnableType mEnabled;
	private bool mClicked;
	private bool mInitialized;
	private Crono mCrono = null;
	private Camera mRenderCam;
	/// <summary>
	/// Emissive level saved when a renderer is greyed and restored on enable; one value serves all
	/// renderers, so it holds the last one read.
	/// </summary>
	private float mPreviousEmissiveBehaviour;
	protected string mLayer;
	protected Vector2 mTouchedPosition;
	protected GameObject mGOBuildingCanvas;
	protected Action<GameObject> mCallbackOnClick;
	#endregion
	
	#region abstract methods
	public abstract CityBuildingManager.eBuildingType Type {get;}
	protected abstract void __execute();
	protected abstract void __start();
	protected abstract void __update();
	#endregion
	
	#region public methods
	/// <summary>
	/// Write-only; each set reapplies the look at once, even before configure has run.
	/// </summary>
	public eEnableType EnabledType 
	{ 
		set
		{ 
			mEnabled = value; 
			__configureEnablility();
		}
	}
	
	public bool Clicked 
	{ 
		get{ return mClicked; }
	}
	
    /// <summary>
    /// The layer is replaced on every call, but the callback, the camera and __start are applied
    /// only on the first call.
    /// </summary>
    public void configure(Action<GameObject> _onClick, Camera _renderCam, string _layer)
    {
		mLayer = _layer;
		if (!mInitialized)
		{
			mInitialized = true;
	        mCallbackOnClick = _onClick;
			mRenderCam = _renderCam;
			__configureEnablility();
			__start();
		}
    }
	
	/// <summary>
	/// E_ENABLED still greys the building when AvatarManager reports it as coming soon or not
	/// obtained; E_NOT_CLICKABLE always shows it in colour.
	/// </summary>
	private void __configureEnablility()
	{
		switch (mEnabled)
		{
		case eEnableType.E_ENABLED:
			if(AvatarManager.Instance.isBuildingCommingSoon(Type))
			{
				setBuildingEnabled(false);
			}
			else if(!AvatarManager.Instance.isBuildingObtained((Type)))
			{
				setBuildingEnabled(false);
			}
			else
			{
				setBuildingEnabled(true);
			}
			break;
		case eEnableType.E_DISABLED:
			setBuildingEnabled(false);
			break;
		case eEnableType.E_NOT_CLICKABLE:
			setBuildingEnabled(true);
			break;
		}
	}
	
	/// <summary>
	/// Does nothing unless a RuneguardShadersUpdater sits among the children. Disabled sets
	/// saturation 0 and colour grey 0.44; enabled resets every renderer to white with saturation,
	/// contrast and brightness 1. Each material property is written only if the shader has it.
	/// </summary>
	public void setBuildingEnabled(bool _enabled)
	{
		if (gameObject != null)
		{
			RuneguardShadersUpdater lRGU = gameObject.GetComponentInChildren<RuneguardShadersUpdater>();
            if (lRGU != null)
            {
                Renderer[] lRen = gameObject.GetComponentsInChildren<Renderer>();
           		for (int i = 0; i < lRen.Length; i++)
                {
                     // Saturation value (Saturation affects the amount of denseness of the colour)
                     float lSat = 1;
                     // Contrast value
                     float lCon = 1;
                     // Brightness
                     float lBri = 1;
                     // Colour tint to be added
                     Color lTintColor = Color.white;
                     // Color tint 2 to be added 
                     Color lFinalColor = Color.white;
                     
                     // GrayScale
                     if (!_enabled)
                     {
                          lSat = 0;
                          lFinalColor = new Color(0.44f,0.44f,0.44f,1.0f);
                     }
					if (lRen[i].material.HasProperty("_EmissiveBehaviour"))
					{
						if (!_enabled)
						{
							mPreviousEmissiveBehaviour = lRen[i].material.GetFloat("_EmissiveBehaviour");
							lRen[i].material.SetFloat("_EmissiveBehaviour", 0.0f);
						}
						else
						{
							lRen[i].material.SetFloat("_EmissiveBehaviour", mPreviousEmissiveBehaviour);
						}
					}
                     if (lRen[i].material.HasProperty("_Color"))
                     {
                          lRen[i].material.SetColor("_Color", lFinalColor);
                     }
                     if (lRen[i].material.HasProperty("_TintColor"))
                     {
                          lRen[i].material.SetColor("_TintColor", lTintColor);
                     }
                     if (lRen[i].material.HasProperty("_SaturationVal"))
                     {
                          lRen[i].material.SetFloat("_SaturationVal", lSat);
                     }
                     if (lRen[i].material.HasProperty("_ContrastVal"))
                     {
                          lRen[i].material.SetFloat("_ContrastVal", lCon);
                     }
                     if (lRen[i].material.HasProperty("_BrightnessVal"))
                     {
                          lRen[i].material.SetFloat("_BrightnessVal", lBri);
                     }
				}
				// Particles are gathered from the parent, so particles on sibling objects start or
				// stop too; this call needs a parent.
				ParticleSystem[] lParticles = gameObject.transform.parent.GetComponentsInChildren<ParticleSystem>();
				for (int i = 0; i <lParticles.Length; i++)
				{
					if (_enabled)
					{
						lParticles[i].Play();
					}
					else
					{
						lParticles[i].Stop();
					}
				}
                lRGU.SetNeedToUpdateForced(false);
            }
		}
	}
	#endregion
	
	#region MonoBehaviour
	/// <summary>
	/// Input handling and __update both stop while another screen is above CityBuilding or a popup
	/// is open.
	/// </summary>
	void Update () 
	{
		if (ScreenManager.Instance.exists("CityBuilding"))
		{
			GameObject lScreen = ScreenManager.Instance.enqueue("CityBuilding");
			if (!ScreenManager.Instance.isOnTop(lScreen))
			{
			  return;
			}
		}
		if (PopupManager.Instance.PopupsOpen)
		{
			return;
		}
		if (mRenderCam != null)
		{
			
			if( UIUtils.hasPressed() && UIUtils.getTouchesEnabledForCanvas3D())
			{
				mClicked = false;
				// The ray length is the clip range; for example, near 0.3 and far 1000 give 999.7.
				float lMargin = mRenderCam.farClipPlane - mRenderCam.nearClipPlane;
				Vector3 lNormInput = Input.mousePosition;
				// The pixel position becomes viewport coordinates; for example, (480,270) on a
				// 960x540 screen gives (0.5,0.5).
				lNormInput.x /= Screen.width;
				lNormInput.y /= Screen.height;
				Ray lRay = mRenderCam.ViewportPointToRay(lNormInput);
				// Only colliders on mLayer are hit, and a hit counts when the collider's parent is
				// this object.
				RaycastHit[] lRaycastHit = Physics.RaycastAll(lRay, lMargin, 1 << LayerMask.NameToLayer(mLayer));
				if( lRaycastHit != null && lRaycastHit.Length > 0 )
				{
					foreach(RaycastHit lRay2 in lRaycastHit)
					{
						if (lRay2.transform.parent != null)
						{
							GameObject lGO = lRay2.transform.parent.gameObject;
							if (lGO == gameObject)
							{
								// Starts a 0.2 second window in which a release counts as a click.
								mCrono = new Crono(0.2f);
								mCanExecute = true;
								mTouchedPosition = Input.mousePosition;
								break;
							}
						}
					}
				}
			}
			// Moving more than 50 pixels on either axis from the press point cancels the click; a
			// 60 pixel horizontal drag, for example, cancels it.
			if ((Mathf.Abs(mTouchedPosition.x - Input.mousePosition.x) > 50.0f || Mathf.Abs(mTouchedPosition.y - Input.mousePosition.y) > 50.0f))
			{
				mCanExecute = false;
				mClicked = false;
			}
			// A release inside the window executes only for E_ENABLED with a valid press; in every
			// case the window then ends.
			if (mCrono != null && !mCrono.Finished)
			{
				if(!Input.GetMouseButton(0))
				{
					if (mEnabled == eEnableType.E_ENABLED)
					{
						if (mCanExecute)
						{
							__execute();
							mClicked = true;
						}
						else
						{
							mClicked = false;
						}
					}
					else
					{
						mClicked = false;
					}
					mCrono = null;
				}
			}
			// Held past 0.2 seconds: the press is dropped without executing.
			if (mCrono != null && mCrono.Finished)
			{
				mCrono = null;
				mClicked = false;
			}
		}

		__update();
	}
	
	void OnDestroy()
	{
	}
	#endregion
}
