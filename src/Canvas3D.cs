/*
 * Renders a 3D model into a RawImage on the UI. Each instance claims one of four named layers and
 * a camera slot from static state. The slot places its camera and model 15 units apart along x,
 * and the camera's culling mask shows only its layer. A shared directional light is counted by
 * reference. configure must run before the camera setters, scaleTexture or center, since they use
 * the camera it creates; OnDestroy frees the slot and light reference and destroys the texture,
 * camera and quad.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Canvas3D : MonoBehaviour 
{

	//==================================================
	// Statics

	
	// CANVAS 3D: Renders a 3D model to the UI
	// Requiere:
	// - A 3D camera.
	// - A RenderQuad that will be textured with the rendered image
	// - A unique layer.
	// - Lights (They are optional, as the objects may have their own lights)
	private static bool sCanvasLayerAUsed = false;
	private static bool sCanvasLayerBUsed = false;
	private static bool sCanvasLayerCUsed = false;
	private static bool sCanvasLayerDUsed = false;
	
	/// <summary>
	/// Hands out the first free layer name and marks it used. Once the first three are taken,
	/// "Canvas3Dd" is returned whatever its flag holds.
	/// </summary>
	public static string UnusedLayer()
	{
		if(!sCanvasLayerAUsed)
		{
			sCanvasLayerAUsed = true;
			return "Canvas3D";
		}
		else if ( !sCanvasLayerBUsed)
		{
			sCanvasLayerBUsed = true;
			return "Canvas3Db";
		}
		else if ( !sCanvasLayerCUsed)
		{
			sCanvasLayerCUsed = true;
			return "Canvas3Dc";
		}
		else
		{
			sCanvasLayerDUsed = true;
			return "Canvas3Dd";
		}
	}
	
	
	
	public static void UnuseLayer(string _layer)
	{
		if(_layer == "Canvas3D")
		{
			sCanvasLayerAUsed = false;
		}
		if(_layer == "Canvas3Db")
		{
			sCanvasLayerBUsed = false;
		}
		
		if(_layer == "Canvas3Dc")
		{
			sCanvasLayerCUsed = false;
		}
		
		if(_layer == "Canvas3Dd")
		{
			sCanvasLayerDUsed = false;
		}
		
		sCanvasLayerDUsed = false;
		
	}
	
	private RenderTexture 		mRenderTexture;
	private GameObject 			mGOCamera;
	private GameObject			mGORenderTexture;
	private GameObject			mGOModel;
	
	private VisualFXManager 	mFXs;
	
	/// <summary>
	/// Slot index into mCamerasUsed, multiplied by DISTANCE to set this instance's camera and model
	/// apart from the others.
	/// </summary>
	private int					mCameraID;
	
	private float				mOriginalFOV;
	
	private static GameObject	mGOLight;
	private static int			mLightUsage;
	
	/// <summary>
	/// Shared by all instances; true marks a slot in use.
	/// </summary>
	private static List<bool>	mCamerasUsed;
	
	private bool				mInitialized = false;
	
	private string				mLayer;
	
	private const float			DISTANCE = 15.0f;
	
	private bool				mEnabled = true;
	
	private float				mScale = 1.0f;
	
	
	
	public GameObject RenderTexture
	{
		get { return mGORenderTexture; }
	}
	
	public GameObject Camera
	{
		get { return mGOCamera; }
	}
	
	
	public string Layer
	{
		get { return mLayer; }
	}
	
	public bool Enabled
	{
		set { mEnabled = value; }
	}
	
	/// <summary>
	/// Reuses the lowest free slot, or else appends one. Example: [true, false, true] gives 1.
	/// Three slots all in use add a fourth and give 3, which puts the camera at x 45.
	/// </summary>
	private void __searchNewCamera()
	{
		if(mCamerasUsed != null)
		{
			for(int i = 0; i < mCamerasUsed.Count; i++)
			{
				if(mCamerasUsed[i] == false)
				{
					mCamerasUsed[i] = true;
					mCameraID = i;
					return;
				}
			}
		}
		else
		{
			mCamerasUsed = new List<bool>();
		}
		
		//Si llegamos aqui es por que no se ha encuentrado hueco 
		mCamerasUsed.Add(true);
		mCameraID = mCamerasUsed.Count-1;
	}
	
	
	
	
	/// <summary>
	/// Works only after configure. With a scale of 0.5, the texture and the quad are half the
	/// reference resolution on each axis. The old texture is destroyed only after the camera and
	/// the image point at the new one.
	/// </summary>
	public void recreateRenderTexture()
	{
		if(mGOCamera != null && mGORenderTexture != null)
		{
			RenderTexture oldRT = mRenderTexture;
			mRenderTexture = new RenderTexture((int)(UIManager.REFERENCE_RESOLUTION.x * mScale), (int)(UIManager.REFERENCE_RESOLUTION.y * mScale), 24);
			mGORenderTexture.GetComponent<RectTransform>().sizeDelta = new Vector2(UIManager.REFERENCE_RESOLUTION.x * mScale, UIManager.REFERENCE_RESOLUTION.y * mScale);
			mGOCamera.GetComponent<Camera>().targetTexture = mRenderTexture;
			mGORenderTexture.GetComponent<RawImage>().texture = mRenderTexture;
			if(oldRT != null)
			{
				Destroy(oldRT);
			}
			__configRT();
			ManagerMemory.getThis().dirtyCanvas();
		}
	}
	
	
	
	private void __configRT()
	{
		mRenderTexture.autoGenerateMips = false;
		mRenderTexture.useMipMap = false;
		mRenderTexture.antiAliasing = 1;
		mRenderTexture.wrapMode = TextureWrapMode.Clamp;
		mRenderTexture.isPowerOfTwo = false;
		mRenderTexture.filterMode = FilterMode.Bilinear;
	}
	/// <summary>
	/// Takes a layer and builds the camera and quad on the first call only; later calls just
	/// re-anchor the quad.
	/// </summary>
	public void configure(GameObject _anchor = null)
	{
		
		if( !mInitialized )
		{
			mLayer = UnusedLayer();
			
			mInitialized = true;
			
			__searchNewCamera();
			
			mRenderTexture = new RenderTexture((int)UIManager.REFERENCE_RESOLUTION.x, (int)UIManager.REFERENCE_RESOLUTION.y, 24);
			__configRT();
				
			mGOCamera = new GameObject("Camera");
			mGOCamera.AddComponent<Camera>();
			
				
			mGOCamera.GetComponent<Camera>().targetTexture = mRenderTexture;
			mGOCamera.GetComponent<Camera>().depth = 1000;
			// The camera renders only objects on this instance's layer.
			mGOCamera.GetComponent<Camera>().cullingMask = (1 << LayerMask.NameToLayer(mLayer)) ;
			mGOCamera.GetComponent<Camera>().backgroundColor = new Color(0,0,0,0);
			
			mGOCamera.transform.localEulerAngles = new Vector3(25.0f, 0, 0);
			// x follows the slot, which matches where attachModel places the model.
			mGOCamera.transform.localPosition = new Vector3(mCameraID * DISTANCE, 2.12f, -3.4f);
			
			// Base value that scaleTexture multiplies.
			mOriginalFOV = mGOCamera.GetComponent<Camera>().fieldOfView;
			
			mGOCamera.AddComponent<CanvasGroup>();
			mGOCamera.GetComponent<CanvasGroup>().interactable = false;
			mGOCamera.GetComponent<CanvasGroup>().blocksRaycasts = false;
			
			mGORenderTexture = new GameObject("RenderQuad");
			mGORenderTexture.transform.SetParent(gameObject.transform, false);
			
			mGORenderTexture.AddComponent<RawImage>();
			mGORenderTexture.GetComponent<RawImage>().texture = mRenderTexture;
			mGORenderTexture.GetComponent<RawImage>().material = Resources.Load<Material>("Materials/Canvas3DMat");
			
			mGORenderTexture.GetComponent<RectTransform>().sizeDelta = new Vector2(UIManager.REFERENCE_RESOLUTION.x, UIManager.REFERENCE_RESOLUTION.y);
			
			mGORenderTexture.AddComponent<CanvasGroup>();
			mGORenderTexture.GetComponent<CanvasGroup>().interactable = false;
			// The quad neither takes input nor blocks raycasts to the UI under it.
			mGORenderTexture.GetComponent<CanvasGroup>().blocksRaycasts = false;
			
			// As first sibling the quad draws beneath the other children.
			mGORenderTexture.transform.SetSiblingIndex(0);
			
			__addLight();
		}
		
		if(_anchor != null)
		{
			// Only the quad moves to the anchor; the camera stays where it is.
			mGORenderTexture.transform.localPosition = _anchor.transform.localPosition;
		}
	}
	
	/// <summary>
	/// Example: a field of view of 60 at scale 0.5 becomes 30, paired with a texture half as large.
	/// </summary>
	public void scaleTexture(float _scale)
	{
		mScale = _scale;
		mGOCamera.GetComponent<Camera>().fieldOfView = mOriginalFOV * mScale;
		recreateRenderTexture();
	}
	
	public void setCameraLocalPosition(Vector3 _localPosition)
	{
		// The slot offset is added to x, and the given y replaces the 2.12 set by configure.
		mGOCamera.transform.localPosition = new Vector3( mCameraID * DISTANCE, 0, 0) + _localPosition;
	}
	
	public void setCameraLocalEulerAngles(Vector3 _localeulerAngles)
	{
		mGOCamera.transform.localEulerAngles = _localeulerAngles;
	}
	
	public void setFieldOfView(float _fov)
	{
		// This also becomes the base for later scaleTexture calls.
		mOriginalFOV = _fov;
		mGOCamera.GetComponent<Camera>().fieldOfView = _fov;
	}
	
	void OnDestroy()
	{
		if(mRenderTexture != null)
		{
			Destroy(mRenderTexture);
		}
		mRenderTexture = null;
		if(mGOCamera != null)
		{
			Destroy(mGOCamera);
		}
		if(mGORenderTexture != null)
		{
			Destroy(mGORenderTexture);
		}
		
		mGOModel = null;
		
		// Only an initialized instance holds a slot and a light reference, so only such an
		// instance gives them back.
		if(mInitialized && mCamerasUsed != null && mCamerasUsed[mCameraID] == true)
		{
			mCamerasUsed[mCameraID] = false;
		}
		
		
		
		if(mInitialized)
		{
			__removeLight();
		}
	}
	
	
	
	/// <summary>
	/// One light is shared by all instances and counted by references. Its culling mask holds the
	/// layer of every instance that uses it.
	/// </summary>
	private void __addLight()
	{
		if(mGOLight == null)
		{
			mGOLight = new GameObject();
			mGOLight.AddComponent<Light>();
			
			mGOLight.GetComponent<Light>().cullingMask = 1 << LayerMask.NameToLayer(mLayer) ;
			
			mGOLight.transform.position 	= new Vector3(-2.7f,3.24f,-0.94f);
			mGOLight.transform.eulerAngles	= new Vector3(7.2f,317.3f,180.0029f);
			mGOLight.GetComponent<Light>().type = LightType.Directional;
			
			mGOLight.name = "PopupLightCanvas";
		}
		// Each instance adds its own layer, so the shared light reaches every model.
		mGOLight.GetComponent<Light>().cullingMask |= 1 << LayerMask.NameToLayer(mLayer);
		// Static count shared by all instances. __removeLight destroys the light when the count
		// falls to zero, and the next __addLight then builds a new one.
		mLightUsage++;
	}
	private void __removeLight()
	{
		if( mLightUsage > 0 )
		{
			mLightUsage--;
			if( mLightUsage == 0 )
			{
				DestroyImmediate(mGOLight);
			}
		}
	}
	
	public void attachModel(GameObject _model)
	{
		mGOModel = _model;
		// Same x as this instance's camera slot.
		mGOModel.transform.localPosition = new Vector3(mCameraID * DISTANCE, 0, 0);
		
		AEEventsController aee = mGOModel.transform.GetComponent<AEEventsController>();
		if(aee != null && aee.m_kActionsData != null)
		{
			float res = aee.m_kActionsData.m_fModelDefaultHeight;
			Transform T = aee.transform.Find("Model");
			
			if(T != null)
			{
				Vector3 offsetT = T.transform.localPosition;
				// Lifts the child named "Model" by the default height from the action data, when
				// both are present.
				offsetT.y += res;
				T.transform.localPosition = offsetT;
			}
		}
		
		UIUtils.SetShadersForCanvas3D(_model);
	}
	
	
	void Update()
	{
		if(mFXs != null )
		{
			mFXs.update();
		}
		
		if(mGORenderTexture != null && mGORenderTexture.activeSelf != mEnabled)
		{
			mGORenderTexture.SetActive(mEnabled);
		}
		
		if(mGOModel != null && mGOModel.activeSelf != mEnabled )
		{
			// The model is only shown or hidden here when it has an IScreenCityBuilding component.
			if(mGOModel.GetComponent<IScreenCityBuilding>() != null)
			{
				mGOModel.SetActive(mEnabled);
			}
		}
	}
	
	public void reindexElements(int _offset)
	{
		if(mGORenderTexture != null)
		{
			// Shifts the quad's draw order among its siblings by _offset.
			mGORenderTexture.transform.SetSiblingIndex(mGORenderTexture.transform.GetSiblingIndex() + _offset);
		}
		
	}
	
	public void center(Vector3 _localPosition, float _time)
	{
		if(mFXs == null)
		{
			mFXs = new VisualFXManager();
			
		}
		// Moves the camera linearly from where it is to _localPosition, which is used as given
		// without the slot offset. Update drives the movement.
		mFXs.addMovement(mGOCamera, _time, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, mGOCamera.transform.localPosition, _localPosition, true, ICrono.eType.E_FIXED);
		
	}
}
