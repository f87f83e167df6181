/*
 * Provides the base for UI widgets that render a 3D scene through their own camera into a
 * RenderTexture shown by a RawImage. A subclass calls `__configureScene`, which loads and
 * instantiates its resources, builds a stretched "RenderQuad" child and sets the camera to draw
 * only this instance's layer. It then leaves the state at initializing. `Update` polls `__getBase`
 * until a base object exists and marks the state initialized. `configure` then moves the base onto
 * the layer, sets up lights and shaders, and enables touch rotation. A layer is reserved in
 * `Awake` and given back in `OnDestroy`, which also frees the quad, its material instance and the
 * render texture.
 */
using UnityEngine;
using UnityEngine.UI;
public abstract class ICanvas3D : MonoBehaviour {

    private static int sCount = 0;

    /// <summary>
    /// This is the reference size that __configureScene scales every render texture against.
    /// setNativeResolution replaces it.
    /// </summary>
    private static Vector2 NativeResolution = new Vector2(1334f, 750f);
    private static bool sScreenResolutionWasReverted = false;
    protected GameObject mGOPrefab = null;
    protected Camera mGOCam = null;
    protected GameObject mGOBase = null;
    protected GameObject mGORenderTexture = null;
    protected GameObject mGOTouchableTexture = null;
    private RenderTexture mRenderTexture = null;
    protected Vector3 mCameraOriginalPos = new Vector3();
    protected bool mAddTactile = true;
    private float mOriginalFOV;
    //================================================================================================
    public enum eToLoad {
        E_CITY_BUILDING = 0,
        E_AVATAR = 1,
        E_CREATURE = 2,
        E_GATCHA = 3
    }

    private enum eState {
        E_NO_INITIALIZED = 0,
        E_INITIALIZING = 1,
        E_INITIALIZED = 2,
        E_CONFIGURED = 3
    }

    /// <summary>
    /// The state moves from not initialized, to initializing in __configureScene, to initialized in
    /// Update, to configured in configure.
    /// </summary>
    private eState mState = eState.E_NO_INITIALIZED;
    //================================================================================================
    protected string mLayer;

    // ABSTRACTS *******************************************
    protected abstract eToLoad Type { get; }
    protected abstract bool HasTactile { get; }
    protected abstract bool AllowXRotation { get; }
    protected abstract bool AllowYRotation { get; }
    protected abstract float AutoRotateX { get; }
    protected abstract float InitialYAngle { get; }

    protected abstract GameObject __loadResources();
    protected abstract void __instantiateResources(GameObject _res);
    protected abstract void __setupLights();
    protected abstract void __getBase();
    protected abstract void __destroy();
    protected abstract void __update();

    // PUBLIC API ******************************************
    public GameObject Base { get { return mGOBase; } }
    /// <summary>
    /// This is false again once configure has moved the state to configured; use Loaded for that
    /// stage.
    /// </summary>
    public bool Initialized { get { return mState == eState.E_INITIALIZED; } }
    public bool Loaded { get { return mState == eState.E_CONFIGURED; } }
    public Camera Camera {
        get { return mGOCam; }
    }
    public RectTransform RectTransformArea {
        get {
            return mGORenderTexture != null ? mGORenderTexture.GetComponent<RectTransform>() : null;
        }
    }

    public string Layer { get { return mLayer; } }

    public bool AutoRotationBlocked {
        set {
            if (mGORenderTexture != null && mGORenderTexture.GetComponent<TactileController>() != null) {
                mGORenderTexture.GetComponent<TactileController>().AutoRotationBlocked = value;
            }
        }
    }

    /// <summary>
    /// With bRevert the two sizes are swapped, so (750, 1334, true) stores 1334x750. The stored
    /// size is also applied as a full-screen resolution.
    /// </summary>
    public static void setNativeResolution(int _width, int _height, bool bRevert) {

        if (bRevert) {
            NativeResolution = new Vector2(_height, _width);
        } else {
            NativeResolution = new Vector2(_width, _height);
        }

        sScreenResolutionWasReverted = bRevert;


        Debug.Log("SCREEN RESOLUTION: " + NativeResolution + "    Reverted: " + sScreenResolutionWasReverted);
        Screen.SetResolution((int)NativeResolution.x, (int)NativeResolution.y, true);

    }

    public bool AddTactile { set { mAddTactile = value; } }
    // Use this for initialization
    void Awake() {
        // Reserves a layer that the camera's culling mask later uses. OnDestroy returns it.
        mLayer = Canvas3D.UnusedLayer();

    }
    private void OnDestroy() {
        // The scene objects exist only after initialization, so they are torn down only in those
        // states. The render texture and the layer are released in every state.
        if (mState == eState.E_INITIALIZED || mState == eState.E_CONFIGURED) {
            if (mGOPrefab != null) {
                DestroyImmediate(mGOPrefab);
            }
            __destroy();
            if (mGORenderTexture != null && mGORenderTexture.GetComponent<TactileController>() != null) {
                Destroy(mGORenderTexture.GetComponent<TactileController>());
            }
            if (mGORenderTexture != null && mGORenderTexture.GetComponent<RawImage>() != null) {
                RawImage _iRawImage = mGORenderTexture.GetComponent<RawImage>();
                Material _mat = _iRawImage.material;
                // Only the instantiated Canvas3DMat copy made in __configureScene is destroyed;
                // the RawImage's default material is left alone.
                if (_mat != null && _mat != _iRawImage.defaultMaterial) {
                    Destroy(_mat);
                }
            }
            if (mGORenderTexture != null) {
                Destroy(mGORenderTexture);
            }

        }

        if (mRenderTexture != null) {
            if (mGOCam != null) {
                // The camera's target is cleared before the texture is released, so the camera no
                // longer points at a destroyed texture.
                mGOCam.targetTexture = null;
            }
            mRenderTexture.Release();
            Destroy(mRenderTexture);
            mRenderTexture = null;
        }

        Canvas3D.UnuseLayer(mLayer);
    }
    //================================================================================================
    protected void __configCreatureCanvas3DExtractFX() {
        Transform _tParent = gameObject.transform;
        // Walks up from this object, itself included, to the nearest IPopup. If none is found it
        // falls back to the nearest IScreen, and it configures the CreatureCanvas3DExtractFX on
        // whichever is found.
        while (_tParent != null && _tParent.GetComponent<IPopup>() == null) {
            _tParent = _tParent.parent;
        }
        if (_tParent == null) {
            _tParent = gameObject.transform;
            while (_tParent != null && _tParent.GetComponent<IScreen>() == null) {
                _tParent = _tParent.parent;
            }
        }
        if (_tParent != null) {
            if (_tParent.GetComponent<CreatureCanvas3DExtractFX>() != null) {
                _tParent.GetComponent<CreatureCanvas3DExtractFX>().configure();
            }
        }
    }

    protected void __configureScene(int _offset) {
        // Resources are built only on the first call. Later calls, and calls where __loadResources
        // returns null, still set the state to initializing.
        if (mState == eState.E_NO_INITIALIZED) {
            GameObject _GORes = __loadResources();
            if (_GORes != null) {
                __instantiateResources(_GORes);

                mGORenderTexture = new GameObject("RenderQuad");
                // The false argument keeps local values, and the zero offsets with 0-to-1 anchors
                // make the quad fill its parent. The rect read just below is therefore the
                // parent's size.
                mGORenderTexture.transform.SetParent(gameObject.transform, false);
                RectTransform _iRectTransform = mGORenderTexture.AddComponent<RectTransform>();
                _iRectTransform.anchorMin = new Vector2(0, 0);
                _iRectTransform.anchorMax = new Vector2(1f, 1f);
                _iRectTransform.offsetMin = new Vector2(0, 0);
                _iRectTransform.offsetMax = new Vector2(0, 0);

                float _fTempRenderTextureScaleReasonW = mGORenderTexture.GetComponent<RectTransform>().rect.width / NativeResolution.x;
                float _fTempRenderTextureScaleReasonH = mGORenderTexture.GetComponent<RectTransform>().rect.height / NativeResolution.y;
                // The texture is scaled so that its more constrained side matches
                // NativeResolution. A 667x375 rect gives ratios of 0.5 and 0.5 and a 1334x750
                // texture. A 667x750 rect gives a minimum of 0.5 and a 1334x1500 texture.
                float _fTempRenderTextureScaleReason = Mathf.Min(_fTempRenderTextureScaleReasonW, _fTempRenderTextureScaleReasonH);

                mRenderTexture = new RenderTexture((int)(mGORenderTexture.GetComponent<RectTransform>().rect.width / _fTempRenderTextureScaleReason), (int)(mGORenderTexture.GetComponent<RectTransform>().rect.height / _fTempRenderTextureScaleReason), 24);
                Debug.Log("SCREEN RESOLUTION CANVAS3D: " + mRenderTexture.width + " " + mRenderTexture.height + " " + _iRectTransform.rect.height);

                __configRT();
                // mGOCam is used here without a check, so __instantiateResources must have
                // assigned the camera.
                mGOCam.targetTexture = mRenderTexture;
                mGOCam.depth = 1000;
                // The culling mask limits the camera to the reserved layer, so it draws only this
                // widget's objects. The background alpha of 0 leaves the undrawn parts of the
                // texture transparent.
                mGOCam.cullingMask = 1 << LayerMask.NameToLayer(mLayer);
                mGOCam.backgroundColor = new Color(0f, 0f, 0f, 0f);
                mOriginalFOV = mGOCam.fieldOfView;

                mGOCam.fieldOfView = mOriginalFOV;

                if (mGOCam != null) {
                    mCameraOriginalPos = mGOCam.transform.localPosition;
                }
                //================================================================================================
                RawImage _iRawImage = mGORenderTexture.AddComponent<RawImage>();
                _iRawImage.texture = mRenderTexture;
                _iRawImage.material = (Material)Instantiate(Resources.Load("Materials/Canvas3DMat"));

                // The quad starts non-interactive and lets raycasts pass through. configure turns
                // this on only when touch rotation is attached to the quad.
                CanvasGroup _cgRenderTexture = mGORenderTexture.AddComponent<CanvasGroup>();
                _cgRenderTexture.interactable = false;
                _cgRenderTexture.blocksRaycasts = false;

                // The offset chooses where the quad sits among its siblings, which sets its UI
                // drawing order.
                mGORenderTexture.transform.SetSiblingIndex(_offset);
            }
        }
        mState = eState.E_INITIALIZING;
    }

    /// <summary>
    /// This needs the RenderQuad, so call it after __configureScene and before configure for
    /// configure to use it. The width becomes a centred horizontal anchor span at full height; for
    /// example, 300 on a 600-wide quad gives anchors from 0.25 to 0.75.
    /// </summary>
    public void enableTouchableRect(float _width) {
        RectTransform _TempRenderTextureRT = mGORenderTexture.GetComponent<RectTransform>();
        float _fTempPrefabSize = _width / _TempRenderTextureRT.rect.width;
        // Create a touchable area with same info of mGORenderTexture size
        mGOTouchableTexture = new GameObject("TouchableTexture");
        mGOTouchableTexture.transform.SetParent(mGORenderTexture.gameObject.transform, false);
        RectTransform _iRectTouchableTexture = mGOTouchableTexture.AddComponent<RectTransform>();
        _iRectTouchableTexture.anchorMin = new Vector2(.5f - _fTempPrefabSize / 2f, 0);
        _iRectTouchableTexture.anchorMax = new Vector2(.5f + _fTempPrefabSize / 2f, 1);
        _iRectTouchableTexture.offsetMin = new Vector2(0f, 0);
        _iRectTouchableTexture.offsetMax = new Vector2(0f, 0);
        Image _image = mGOTouchableTexture.AddComponent<Image>();
        // The image is fully transparent, so once its CanvasGroup is enabled it can take raycasts
        // without being visible.
        _image.color = new Color(1f, 1f, 1f, 0f);
        CanvasGroup _cgTouchableTexture = mGOTouchableTexture.AddComponent<CanvasGroup>();
        _cgTouchableTexture.interactable = false;
        _cgTouchableTexture.blocksRaycasts = false;
    }

    public void configure() {
        mState = eState.E_CONFIGURED;

        // Moves the base object onto the reserved layer; without this the camera's culling mask
        // would not render it.
        UIUtils.setLayer(mGOBase, mLayer, null, -1, false);

        __setupLights();

        UIUtils.SetShadersForCanvas3D(mGOBase);

        // Without a touchable rect, the controller goes on the whole quad and gets AutoRotateX.
        // With one, it goes on the rect with an auto-rotation of 0 and is configured only when
        // first added.
        if (mGOTouchableTexture == null) {
            // Add controller to render widget, if allowed
            if (HasTactile && mGORenderTexture != null) {
                if (mGORenderTexture.GetComponent<TactileController>() == null) {
                    mGORenderTexture.AddComponent<TactileController>();
                }

                CanvasGroup _cgRenderTexture = mGORenderTexture.GetComponent<CanvasGroup>();
                _cgRenderTexture.interactable = true;
                _cgRenderTexture.blocksRaycasts = true;
                mGORenderTexture.GetComponent<TactileController>().configure(mGOBase, AllowXRotation, AllowYRotation, AutoRotateX, InitialYAngle);
            }
        } else {
            // Add controller to render widget, if allowed
            if (HasTactile) {
                if (mGOTouchableTexture.GetComponent<TactileController>() == null) {
                    mGOTouchableTexture.AddComponent<TactileController>();
                    mGOTouchableTexture.GetComponent<TactileController>().configure(mGOBase, AllowXRotation, AllowYRotation, 0f, InitialYAngle);
                }
            }

            CanvasGroup _cgTouchableTexture = mGOTouchableTexture.GetComponent<CanvasGroup>();
            _cgTouchableTexture.interactable = true;
            _cgTouchableTexture.blocksRaycasts = true;
        }
    }

    public void deallocate() {
        // mState is not changed here, so a later OnDestroy still calls __destroy.
        if (mState == eState.E_INITIALIZED || mState == eState.E_CONFIGURED) {
            __destroy();
        }
    }
    // Update is called once per frame
    private void Update() {
        // Polls __getBase once per frame until the subclass has produced mGOBase.
        if (mState == eState.E_INITIALIZING) {
            __getBase();
            if (mGOBase != null) {
                mState = eState.E_INITIALIZED;
            }
        }

        if (mGOCam != null) {
            // While a camera exists, its pose is copied to the shared SceneCamBuffer every frame.
            CameraManager.SharedInstance.SceneCamBuffer.transform.position = mGOCam.transform.position;
            CameraManager.SharedInstance.SceneCamBuffer.transform.rotation = mGOCam.transform.rotation;
        }
        __update();
    }

    public void recreateRenderTexture() {
        if (mGOCam != null && mGORenderTexture != null && mRenderTexture != null) {
            int _iWidth = mRenderTexture.width;
            int _iHeight = mRenderTexture.height;
            RenderTexture _oldRenderTexture = mRenderTexture;
            // The new texture has the same size and is bound to the camera and the RawImage before
            // the old one is released, so neither holds a destroyed texture.
            mRenderTexture = new RenderTexture(_iWidth, _iHeight, 24);
            mGOCam.targetTexture = mRenderTexture;
            mGORenderTexture.GetComponent<RawImage>().texture = mRenderTexture;
            __configRT();
            _oldRenderTexture.Release();
            Destroy(_oldRenderTexture);



            ManagerMemory.getThis().dirtyCanvas();
        }
    }

    private void __configRT() {
        mRenderTexture.autoGenerateMips = false;
        mRenderTexture.useMipMap = false;
        // Two-sample antialiasing is used only when it is enabled and ANTIALIAS is non-zero;
        // otherwise there is a single sample.
        if (GlobalConfiguration.ANTIALIAS_ENABLED && GlobalConfiguration.ANTIALIAS != 0) {
            mRenderTexture.antiAliasing = 2;
        } else {
            mRenderTexture.antiAliasing = 1;
        }
        mRenderTexture.wrapMode = TextureWrapMode.Clamp;
        mRenderTexture.isPowerOfTwo = false;
        mRenderTexture.filterMode = FilterMode.Bilinear;

    }
}
