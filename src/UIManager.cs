/*
 * Keeps one lazily created registry of UI GameObjects, sorted into priority layers. Each layer has
 * its own screen-space overlay canvas whose sortingOrder is the layer's enum value. A second set
 * of 2D canvases holds elements that follow world objects, either drawn directly in world space or
 * filmed by a dedicated camera into a render texture shown by a RawImage. Every add, remove or
 * move on a layer re-sorts the layer canvases and leaves the Canvas3D children enabled only on the
 * topmost popup or screen of E_NORMAL_UI; adding or removing a ScreenUI also toggles a black
 * background. Navigation queries walk layers from highest to lowest and pick the popup or screen
 * with the largest sibling index. 2D elements must be registered with add2DElementToLayer before
 * update2DElement can place them, and a non-normal 2D canvas is torn down once its last element is
 * removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.UI;
using SimpleJSON;

public class UIManager
{

    //this is the last screen or screenUI
    static int sScreens = 0;
    /// <summary>
    /// A single flag, not a count: the latest add or remove of a ScreenUI element sets its value,
    /// and __updateVisibilityOfBackground hides the background while it is true.
    /// </summary>
    static bool sScreenUI = false;

    /// <summary>
    /// Used as the referenceResolution of every CanvasScaler built here, and as the RawImage size
    /// of E_OVER_TEXTURE_CANVAS.
    /// </summary>
    public static readonly Vector2 REFERENCE_RESOLUTION = new Vector2(1920.0f, 1080.0f);

    //LAYERS 

    //List any new layer here
    //The lowest the higher priority in the hierarchy : 
    //ie E_BACKGROUND below everything
    // E_BLOCKER_UI top of menu 
    // E_TOOLTIP_UI topmost
    public enum eUILayer
    {
        /// <summary>
        /// The enum value is also used as the canvas sortingOrder in __createLayer, so this order
        /// is the draw order: E_BACKGROUND (0) is drawn under E_NORMAL_UI (1), and E_DEBUG_UI (7)
        /// over everything before it.
        /// </summary>
        E_BACKGROUND,
        E_NORMAL_UI,
        E_FRONT_UI,
        E_BLOCKER_UI,
        E_TOOLTIP_UI,
        E_TUTORIAL_UI,
        E_SYSTEM_MESSAGES_UI,
        E_DEBUG_UI,
        /// <summary>
        /// Enum.GetValues also returns E_COUNT, so it gets a slot in every per-layer dictionary and
        /// heads mReverseLayers.
        /// </summary>
        E_COUNT,
    }
    //END OF LAYERS

    //UI CANVAS
    //add new canvas types here, NORMAL should never be modified, and its the one already in use

    public enum eUICanvas
    {
        /// <summary>
        /// E_NORMAL_CANVAS is a world-space canvas with no camera or RawImage of its own. The other
        /// two kinds are drawn by their own camera into a RenderTexture, which a RawImage shows on
        /// E_NORMAL_UI.
        /// </summary>
        E_NORMAL_CANVAS,
        E_OVER_TEXTURE_CANVAS,
        E_ORTHO_OVER_TEXTURE_CANVAS,
    }

    //END OF UI CANVAS

    //INTERNAL VARIABLES, NO MODIFICATION ALLOWED FROM EXTERNAL FILES


    Vector3 mTempVector = new Vector3();

    /// <summary>
    /// Registration lists per layer. Every query here reads membership from these lists, not from
    /// the scene hierarchy.
    /// </summary>
    private Dictionary<eUILayer, List<GameObject>> mGOObjectsPerLayer; //THIS IS FOR 3D UI
    /// <summary>
    /// Null until __createLayer builds the canvas. __removeLayer sets it back to null when the
    /// layer empties, except for E_TUTORIAL_UI and E_BACKGROUND.
    /// </summary>
    private Dictionary<eUILayer, GameObject> mGOUICanvas; //THIS IS FOR 3D UI
    private Dictionary<eUICanvas, GameObject> mGOCanvas; //THIS IS FOR 2D UI
    /// <summary>
    /// Maps each 2D element to the object it follows and its vertical offset. The inner dictionary
    /// is created on the first add to that canvas kind.
    /// </summary>
    private Dictionary<eUICanvas, Dictionary<GameObject, TObject>> mGOCanvasObjects; //THIS IS FOR 2D UI
    private Dictionary<eUICanvas, RenderTexture> mRTs; //Need render textures to display the 2d UI as part of the world (this should change within a year, RenderMode.WorldSpace)
    private Dictionary<eUICanvas, GameObject> mGOCameras; //Cameras movement to be set
    private Dictionary<eUICanvas, GameObject> mGORawImages; //Raw image to be displayed to display the 2D UI as part of the world
    /// <summary>
    /// The orthographic size captured when the camera is created;
    /// setCameraOrthoSizeMultiplierOfLayer scales from this value, so repeated calls do not
    /// compound.
    /// </summary>
    private Dictionary<eUICanvas, float> mOriginalCameraValues; //Cameras movement to be set
    /// <summary>
    /// Built in the constructor by inserting each value at the front, giving E_COUNT, E_DEBUG_UI,
    /// …, E_BACKGROUND. Walking it therefore visits the highest-priority layer first.
    /// </summary>
    private List<eUILayer> mReverseLayers; //TO RENDER BACKWARDS ! For back action. Draw it and you might get it
    /// <summary>
    /// Full-screen black RawImage on E_BACKGROUND; its active state follows sScreenUI.
    /// </summary>
    private GameObject mGOBackground = null;

    /// <summary>
    /// Rect size of the E_NORMAL_UI canvas times its local scale, with z forced to 0. For example,
    /// a 1920x1080 rect at scale 0.5 gives (960, 540, 0). The key always exists after construction,
    /// but its value is null until that layer has a canvas; the result is then Vector3.zero.
    /// </summary>
    public Vector3 UICanvasResolution
    {
        get
        {
            if (mGOUICanvas != null && mGOUICanvas[eUILayer.E_NORMAL_UI] != null)
            {
                Vector3 giVec = Vector3.one;
                giVec.x = mGOUICanvas[eUILayer.E_NORMAL_UI].GetComponent<RectTransform>().rect.width * mGOUICanvas[eUILayer.E_NORMAL_UI].transform.localScale.x;
                giVec.y = mGOUICanvas[eUILayer.E_NORMAL_UI].GetComponent<RectTransform>().rect.height * mGOUICanvas[eUILayer.E_NORMAL_UI].transform.localScale.y;
                giVec.z = 0.0f;
                return giVec;
            }
            else
            {
                return Vector3.zero;
            }
        }
    }

    //END OF INTERNAL VARIABLES

    //CONSTRUCTOR/DESTRUCTOR/SINGLETON
    static UIManager sInstance = null;

    /// <summary>
    /// Every dictionary is filled with one entry per enum value before anything else runs. That
    /// matters because __configureBackgroundLayer calls addElementToLayer, which indexes these
    /// dictionaries, and later indexing must never hit a missing key. The tutorial and background
    /// canvases are built eagerly, and __removeLayer never destroys them.
    /// </summary>
    private UIManager()
    {

        mGOObjectsPerLayer = new Dictionary<eUILayer, List<GameObject>>();
        mGOUICanvas = new Dictionary<eUILayer, GameObject>();
        mReverseLayers = new List<eUILayer>();
        foreach (eUILayer layer in Enum.GetValues(typeof(eUILayer)))
        {
            mGOObjectsPerLayer.Add(layer, new List<GameObject>());
            mGOUICanvas.Add(layer, null);
            //Layers backwards
            mReverseLayers.Insert(0, layer);
        }

        mGOCanvas = new Dictionary<eUICanvas, GameObject>();
        mGOCanvasObjects = new Dictionary<eUICanvas, Dictionary<GameObject, TObject>>();
        mRTs = new Dictionary<eUICanvas, RenderTexture>();
        mGOCameras = new Dictionary<eUICanvas, GameObject>();
        mGORawImages = new Dictionary<eUICanvas, GameObject>();
        mOriginalCameraValues = new Dictionary<eUICanvas, float>();
        foreach (eUICanvas canvas in Enum.GetValues(typeof(eUICanvas)))
        {
            mGOCanvas.Add(canvas, null);
            // Inner dictionaries start as null and are only created by add2DElementToLayer.
            mGOCanvasObjects.Add(canvas, null);
            mRTs.Add(canvas, null);
            mGOCameras.Add(canvas, null);
            mGORawImages.Add(canvas, null);
            mOriginalCameraValues.Add(canvas, 0.0f);
        }
        __createLayer(eUILayer.E_TUTORIAL_UI);

        __configureBackgroundLayer();
    }

    

    /// <summary>
    /// The first access runs the constructor, which creates GameObjects. It therefore has to happen
    /// where Unity allows scene objects to be created.
    /// </summary>
    public static UIManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new UIManager();
            }
            return sInstance;
        }
    }

    //END CONSTRUCTOR/DESTRUCTOR/SINGLETON

    void __enableCanvas(GameObject _popupElement, bool _enabled)
    {
        // Notifies the element's own UIBase, if it has one. It then toggles every Canvas3D found
        // under the element, including the element itself and nested children.
        if (_popupElement != null && _popupElement.GetComponent<UIBase>() != null)
        {
            _popupElement.GetComponent<UIBase>().canvasEnabled(_enabled);
        }

        if (_popupElement != null)
        {
            Canvas3D[] canvas3DsInChildren = _popupElement.GetComponentsInChildren<Canvas3D>();
            foreach (Canvas3D canvas3df in canvas3DsInChildren)
            {
                canvas3df.Enabled = _enabled;
            }
        }
    }

    /// <summary>
    /// True when the element is the same object as one of the stored render textures. Callers use
    /// it to leave render-texture holders out of top-element bookkeeping.
    /// </summary>
    bool __elementIsRT(GameObject _element)
    {
        if (mRTs != null)
        {
            foreach (eUICanvas canvas in Enum.GetValues(typeof(eUICanvas)))
            {
                if (mRTs[canvas] == _element)
                {
                    return true;
                }
            }
        }
        return false;
    }

    int __getLastSibling()
    {

        // Stays int.MinValue when E_NORMAL_UI has no popup or screen, so no real sibling index can
        // match it.
        int _maxSiblingIndex = int.MinValue;

        if (mGOObjectsPerLayer != null && mGOUICanvas != null && mGOObjectsPerLayer.ContainsKey(eUILayer.E_NORMAL_UI) && mGOUICanvas.ContainsKey(eUILayer.E_NORMAL_UI) && mGOObjectsPerLayer[eUILayer.E_NORMAL_UI] != null && mGOUICanvas[eUILayer.E_NORMAL_UI] != null)
        {
            // Sibling indexes are positions among the children of the E_NORMAL_UI canvas, where
            // addElementToLayer parents each element. For example, popups at indexes 2, 5 and 3
            // give 5.
            foreach (GameObject element in mGOObjectsPerLayer[eUILayer.E_NORMAL_UI]) //Go through the layers and look at the popups and screens
            {
                if (element != null)
                {
                    if (element.GetComponent<IPopup>() != null || element.GetComponent<IScreen>() != null) //At least one Popup or Screen
                    {
                        if (!__elementIsRT(element))
                        {
                            if (element.transform.GetSiblingIndex() > _maxSiblingIndex)
                            {
                                //Set max
                                _maxSiblingIndex = element.transform.GetSiblingIndex();
                            }
                        }
                    }
                }
            }
        }
        return _maxSiblingIndex;
    }
    /// <summary>
    /// Moves each existing layer canvas to the end of its sibling list in ascending enum order.
    /// After the loop they sit in the same order as eUILayer. The 2D canvases in mGOCanvas are not
    /// touched.
    /// </summary>
    void __sortLayers()
    {
        foreach (eUILayer _layer in Enum.GetValues(typeof(eUILayer)))
        {
            if (mGOUICanvas[_layer] != null)
                mGOUICanvas[_layer].transform.SetAsLastSibling();
        }
    }



    /// <summary>
    /// Only the popup or screen whose sibling index equals the highest on E_NORMAL_UI gets its
    /// Canvas3D children enabled; every other one is disabled. For example, with popups at indexes
    /// 0, 1 and 2, only index 2 stays enabled. It runs after every add, remove, move and exchange,
    /// so the topmost element always owns the 3D canvases.
    /// </summary>
    void __enableCanvas3D()
    {
        if (mGOObjectsPerLayer != null && mGOUICanvas != null && mGOObjectsPerLayer.ContainsKey(eUILayer.E_NORMAL_UI) && mGOUICanvas.ContainsKey(eUILayer.E_NORMAL_UI) && mGOObjectsPerLayer[eUILayer.E_NORMAL_UI] != null && mGOUICanvas[eUILayer.E_NORMAL_UI] != null)
        {
            foreach (GameObject element in mGOObjectsPerLayer[eUILayer.E_NORMAL_UI]) //Go through the layers and look at the popups and screens
            {
                if (element != null)
                {
                    if (element.GetComponent<IPopup>() != null || element.GetComponent<IScreen>() != null) //At least one Popup or Screen
                    {
                        //Enable Canvas3D children of this GameObject if it's not a render texture holder
                        if (!__elementIsRT(element))
                        {
                            if (element.transform.GetSiblingIndex() == __getLastSibling())
                            {
                                __enableCanvas(element, true);
                            }
                            else
                            {
                                //Disable Canvases 3D (and all their children) if my sibling index isn't the last one
                                __enableCanvas(element, false);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds whatever is missing, in the order RenderTexture, camera, RawImage, canvas. The order
    /// matters: the camera targets the texture, the RawImage shows it, and the
    /// E_OVER_TEXTURE_CANVAS canvas needs the camera as its worldCamera. Each step runs only when
    /// its slot is null, so repeat calls reuse what exists. The texture step also runs for
    /// E_NORMAL_CANVAS, although no camera or RawImage is made for it.
    /// </summary>
    void __createCanvas(eUICanvas _layer)
    {
        if (mRTs != null && mGOCameras != null && mGORawImages != null && mRTs.ContainsKey(_layer) && mGOCameras.ContainsKey(_layer) && mGORawImages.ContainsKey(_layer))
        {
            //Create Element RT if it doesnt exist
            if (mRTs[_layer] == null)
            {
                // Uses the monitor's current resolution rather than the window size, with a 24-bit
                // depth buffer.
                int _cameraResWidth = Screen.currentResolution.width;
                int _cameraResHeight = Screen.currentResolution.height;
                mRTs[_layer] = new RenderTexture(_cameraResWidth, _cameraResHeight, 24);
            }

            if (mGOCameras[_layer] == null)
            {

                switch (_layer)
                {
                    case eUICanvas.E_NORMAL_CANVAS:
                        break;
                    case eUICanvas.E_OVER_TEXTURE_CANVAS:
                        // A clone of the UI scene camera. Depth 1000 makes it draw after cameras
                        // with lower depth, and its pose is later copied from SceneCam in
                        // update2DElement.
                        mGOCameras[_layer] = GameObject.Instantiate(CameraManager.SharedInstance.SceneCamUI.gameObject) as GameObject; //<-Duplicate General one. 
                        mGOCameras[_layer].GetComponent<Camera>().depth = 1000.0f; //<- Render will be done on top of everything
                        mGOCameras[_layer].transform.localEulerAngles = new Vector3(25, 0, 0);
                        mGOCameras[_layer].transform.localPosition = new Vector3(0, 1.8f, -1.8f);
                        mOriginalCameraValues[eUICanvas.E_OVER_TEXTURE_CANVAS] = mGOCameras[_layer].GetComponent<Camera>().orthographicSize;
                        break;
                    case eUICanvas.E_ORTHO_OVER_TEXTURE_CANVAS:
                        //New Orthographic Camera for the UI
                        mGOCameras[_layer] = new GameObject();
                        // Orthographic size 5 means the camera shows 10 world units vertically.
                        // Its value is stored as the base for the size multiplier.
                        Camera _cam = mGOCameras[_layer].AddComponent<Camera>();
                        _cam.orthographic = true;
                        _cam.orthographicSize = 5.0f; //Smaller size for better scaling
                        _cam.depth = -1;
                        mGOCameras[_layer].transform.localEulerAngles = Vector3.zero;
                        mGOCameras[_layer].transform.localPosition = Vector3.zero;
                        mOriginalCameraValues[eUICanvas.E_ORTHO_OVER_TEXTURE_CANVAS] = mGOCameras[_layer].GetComponent<Camera>().orthographicSize;
                        break;
                }
                switch (_layer)
                {
                    case eUICanvas.E_OVER_TEXTURE_CANVAS:
                    case eUICanvas.E_ORTHO_OVER_TEXTURE_CANVAS:
                        // Draws into the texture and clears to fully transparent black, so only UI
                        // pixels cover what lies under the RawImage. The culling mask keeps just
                        // the CanvasOverlay layer, which is where add2DElementToLayer puts these
                        // elements.
                        mGOCameras[_layer].GetComponent<Camera>().targetTexture = mRTs[_layer];
                        mGOCameras[_layer].GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
                        mGOCameras[_layer].GetComponent<Camera>().backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                        mGOCameras[_layer].GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("CanvasOverlay");
                        mGOCameras[_layer].name = "CanvasCamera" + _layer;
                        break;
                }

            }

            if (mGORawImages[_layer] == null)
            {
                switch (_layer)
                {
                    case eUICanvas.E_OVER_TEXTURE_CANVAS:
                    case eUICanvas.E_ORTHO_OVER_TEXTURE_CANVAS:
                        //Assign Element RT to RawImage
                        mGORawImages[_layer] = new GameObject();
                        RawImage _rawImage = mGORawImages[_layer].AddComponent<RawImage>();
                        _rawImage.texture = mRTs[_layer];
                        switch (_layer)
                        {
                            case eUICanvas.E_OVER_TEXTURE_CANVAS:
                                // E_OVER_TEXTURE_CANVAS is sized in reference units (1920x1080);
                                // E_ORTHO_OVER_TEXTURE_CANVAS uses the current window size in
                                // pixels.
                                mGORawImages[_layer].GetComponent<RectTransform>().sizeDelta = REFERENCE_RESOLUTION;
                                break;
                            case eUICanvas.E_ORTHO_OVER_TEXTURE_CANVAS:
                                mGORawImages[_layer].GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
                                break;
                        }

                        // With interactable and blocksRaycasts off, the RawImage never takes
                        // clicks meant for UI below it.
                        CanvasGroup _canvasGroup = mGORawImages[_layer].AddComponent<CanvasGroup>();
                        _canvasGroup.interactable = false;
                        _canvasGroup.blocksRaycasts = false;
                        // The RawImage is then registered on E_NORMAL_UI like any element. Because
                        // it is neither a popup nor a screen, the top-element queries ignore it.
                        mGORawImages[_layer].name = "CanvasRenderTexture" + _layer;
                        mGORawImages[_layer].transform.position = Vector3.zero;
                        //This is in order to take Side loading into account when converting position between world to view
                        addElementToLayer(mGORawImages[_layer], eUILayer.E_NORMAL_UI);
                        break;
                }
            }

            if (mGOCanvas[_layer] == null)
            {
                mGOCanvas[_layer] = new GameObject();
                Canvas _canvas = mGOCanvas[_layer].AddComponent<Canvas>();
                CanvasScaler _canvasScaler = null;
                switch (_layer)
                {
                    case eUICanvas.E_NORMAL_CANVAS:
                        _canvas.renderMode = RenderMode.WorldSpace;
                        mGOCanvas[_layer].layer = LayerMask.NameToLayer("WorldUI"); //IMPORTANT DO NOT REMOVE . THE WORLD RELIES ON THE FACT THIS LAYER IS AVAILABLE

                        break;
                    case eUICanvas.E_OVER_TEXTURE_CANVAS:
                        //http://answers.unity3d.com/questions/848919/in-screenspacecamera-overlay-mode-canvas-render-th.html
                        //this is important for the behaviour of the replies view inside the story.
                        _canvas.renderMode = RenderMode.ScreenSpaceCamera;
                        // ScreenSpaceCamera uses the layer camera created above, which is why the
                        // canvas is built last.
                        mGOCanvas[_layer].layer = LayerMask.NameToLayer("CanvasOverlay");
                        _canvas.worldCamera = mGOCameras[_layer].GetComponent<Camera>();
                        break;

                    case eUICanvas.E_ORTHO_OVER_TEXTURE_CANVAS:
                        //http://answers.unity3d.com/questions/972905/ui-globaltoviewportpoint.html
                        _canvas.renderMode = RenderMode.WorldSpace;
                        // World space with no worldCamera; the orthographic layer camera films it
                        // through the CanvasOverlay culling mask.
                        mGOCanvas[_layer].layer = LayerMask.NameToLayer("CanvasOverlay");
                        break;
                }

                _canvasScaler = mGOCanvas[_layer].AddComponent<CanvasScaler>();
                _canvasScaler.referenceResolution = REFERENCE_RESOLUTION;

                mGOCanvas[_layer].AddComponent<GraphicRaycaster>();

                // The canvas is made persistent through GameLoop, so it outlives scene loads.
                mGOCanvas[_layer].name = "Canvas" + _layer;

                //Persist canvas
                GameLoop.getThis().makeObjectPersistent(mGOCanvas[_layer]);
            }
        }
    }

    /// <summary>
    /// E_NORMAL_CANVAS is never torn down here. For the other kinds, the RawImage is deregistered
    /// before it is destroyed so the layer bookkeeping stays consistent; then the camera, texture
    /// and canvas go. Destroy takes effect at the end of the frame. Elements still parented to the
    /// canvas are destroyed with it, since removal does not re-parent them. The emptied inner
    /// dictionary is kept for reuse.
    /// </summary>
    void __destroyCanvas(eUICanvas _layer)
    {
        if (_layer != eUICanvas.E_NORMAL_CANVAS && mRTs != null && mGOCameras != null && mGORawImages != null && mGOCanvas != null && mRTs.ContainsKey(_layer) && mGOCameras.ContainsKey(_layer) && mGORawImages.ContainsKey(_layer) && mGOCanvas.ContainsKey(_layer))
        {
            //Destroy RawImage
            if (mGORawImages[_layer] != null)
            {
                //Remove RawImage from Layer in ordet to update the position of the screen based on the new ratio this will introduce
                removeElementFromLayer(mGORawImages[_layer]);
                //Destroy rawimage and nullify
                GameObject.Destroy(mGORawImages[_layer]);
                // Setting the slot to null makes the next __createCanvas rebuild it.
                mGORawImages[_layer] = null;
            }

            //Destroy RT Camera
            if (mGOCameras[_layer] != null)
            {
                GameObject.Destroy(mGOCameras[_layer]);
                mGOCameras[_layer] = null;
            }

            //Destroy RenderTexture
            if (mRTs[_layer] != null)
            {
                GameObject.Destroy(mRTs[_layer]);
                mRTs[_layer] = null;
            }

            //Destroy and Nullify Canvas
            if (mGOCanvas[_layer] != null)
            {
                GameObject.Destroy(mGOCanvas[_layer]);
                mGOCanvas[_layer] = null;
            }
        }
    }


    /// <summary>
    /// Zero anchors-to-one and zero offsets stretch the image over the whole background canvas. The
    /// material is a copy of the one loaded from Resources, so changes to it do not reach the
    /// shared asset. Visibility is set right away from sScreenUI.
    /// </summary>
    void __configureBackgroundLayer()
    {
        __createLayer(eUILayer.E_BACKGROUND);
        mGOBackground = new GameObject("UIBackground");
        RectTransform rt = mGOBackground.AddComponent<RectTransform>();
        rt.anchorMin = new Vector2(0, 0);
        rt.anchorMax = new Vector2(1, 1);
        rt.offsetMin = new Vector2(0, 0);
        rt.offsetMax = new Vector2(0, 0);
        RawImage ri = mGOBackground.AddComponent<RawImage>();
        ri.material = GameObject.Instantiate(Resources.Load<Material>("Materials/UI/UI-Simple"));
        ri.color = Color.black;
        addElementToLayer(mGOBackground, eUILayer.E_BACKGROUND);
        __updateVisibilityOfBackground();
    }

    /// <summary>
    /// Returns null while the layer has no canvas, for example after __removeLayer emptied it.
    /// </summary>
    public GameObject getCanvasFromLayer(eUILayer _layer)
    {
        return mGOUICanvas != null && mGOUICanvas.ContainsKey(_layer) ? mGOUICanvas[_layer] : null;
    }

    /// <summary>
    /// sortingOrder equals the enum value, so E_TOOLTIP_UI (4) is drawn over E_NORMAL_UI (1). The
    /// canvas is made persistent through whichever of GameLoop and InitLoop exists; both are called
    /// when both do.
    /// </summary>
    void __createLayer(eUILayer _layer)
    {
        if (mGOUICanvas[_layer] == null)
        {
            mGOUICanvas[_layer] = new GameObject();
            Canvas _canvas = mGOUICanvas[_layer].AddComponent<Canvas>();
            _canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            _canvas.sortingOrder = (int)_layer;
            CanvasScaler _canvasScaler = mGOUICanvas[_layer].AddComponent<CanvasScaler>();
            _canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            _canvasScaler.referenceResolution = REFERENCE_RESOLUTION;
            mGOUICanvas[_layer].AddComponent<GraphicRaycaster>();
            mGOUICanvas[_layer].name = "Canvas" + _layer;

            if (GameLoop.getThis() != null)
                GameLoop.getThis().makeObjectPersistent(mGOUICanvas[_layer]); //note this also persists any UI already in use which is completely intentional

            if (InitLoop.getThis() != null)
                InitLoop.getThis().makeObjectPersistent(mGOUICanvas[_layer]); //note this also persists any UI already in use which is completely intentional
        }

        if (mGOObjectsPerLayer[_layer] == null)
        {
            mGOObjectsPerLayer[_layer] = new List<GameObject>();
        }
    }
    /// <summary>
    /// Acts only when the layer's list is empty. The list is kept and only the canvas slot is
    /// cleared, so the next addElementToLayer rebuilds the canvas. Because removal does not
    /// re-parent the element, the last element removed is still a child of this canvas when it is
    /// destroyed at the end of the frame, unless the caller moves it first.
    /// </summary>
    void __removeLayer(eUILayer _layer)
    {
        if (mGOObjectsPerLayer[_layer].Count == 0)
        {
            //Clean UI
            if (_layer != eUILayer.E_TUTORIAL_UI && _layer != eUILayer.E_BACKGROUND)
            {
                GameObject.Destroy(mGOUICanvas[_layer]);
                mGOUICanvas[_layer] = null;
            }
        }
    }

    /// <summary>
    /// The list accepts duplicates: adding an element twice lists it twice, and one remove takes
    /// out a single entry. A keepTransform of false keeps local position, rotation and scale under
    /// the new parent rather than the world pose. Sorting and the Canvas3D refresh run even when
    /// the guard fails.
    /// </summary>
    public void addElementToLayer(GameObject _element, eUILayer _layer, bool keepTransform = false)
    {
        if (mGOObjectsPerLayer != null && mGOUICanvas != null && mGOObjectsPerLayer.ContainsKey(_layer) && mGOUICanvas.ContainsKey(_layer))
        {
            __createLayer(_layer);
            mGOObjectsPerLayer[_layer].Add(_element);
            _element.transform.SetParent(mGOUICanvas[_layer].transform, keepTransform);
        }

        __sortLayers();
        __enableCanvas3D();
        //if this was the last screen loaded, and is a screen, and is not a debug UI:
        if (_element != null && _element.GetComponent<IScreen>() != null && _layer != eUILayer.E_DEBUG_UI)
        {
            sScreens++;

            // The flag is set on add only; the counter sScreens is not read here.
            if (_element.GetComponent<ScreenUI>() != null)
            {
                sScreenUI = true;
            }

            __updateVisibilityOfBackground();
        }
    }

    /// <summary>
    /// Searches layers in enum order, removes one entry from the first layer that holds the
    /// element, then stops. The element's parent is left as it is. When the element is not
    /// registered, only the Canvas3D refresh runs.
    /// </summary>
    public void removeElementFromLayer(GameObject _element)
    {
        if (mGOObjectsPerLayer != null && mGOUICanvas != null)
        {
            foreach (eUILayer _layer in Enum.GetValues(typeof(eUILayer)))
            {
                if (mGOObjectsPerLayer.ContainsKey(_layer) && mGOUICanvas.ContainsKey(_layer) && mGOObjectsPerLayer[_layer] != null && mGOObjectsPerLayer[_layer].Contains(_element))
                {
                    mGOObjectsPerLayer[_layer].Remove(_element);

                    
                    // Runs before the screen check below, so the element itself is still intact
                    // while its flags are read.
                    __removeLayer(_layer);

                    //if there are no more screens or screen UI, not a debug UI
                    if (_element != null && _element.GetComponent<IScreen>() != null && _layer != eUILayer.E_DEBUG_UI)
                    {
                        sScreens--;

                        if (_element.GetComponent<ScreenUI>() != null)
                        {
                            sScreenUI = false;
                        }

                        __updateVisibilityOfBackground();
                    }

                    break;
                }
            }
        }

        __enableCanvas3D();
    }
    /// <summary>
    /// The background is shown whenever no ScreenUI is flagged.
    /// </summary>
    void __updateVisibilityOfBackground()
    {
        if (mGOBackground != null)
        {
            mGOBackground.SetActive(!sScreenUI);
        }
    }

    /// <summary>
    /// Repeats the single step _times times; zero or a negative count does nothing.
    /// </summary>
    public void moveElementUpInLayer(GameObject _element, eUILayer _layer, int _times)
    {
        for (int i = 0; i < _times; ++i)
        {
            moveElementUpInLayer(_element, _layer);
        }
    }

    /// <summary>
    /// Raises the element by one in its canvas's child order, so it draws over the sibling that was
    /// above it. Indexes count every child of the canvas, including unregistered ones such as
    /// RawImages.
    /// </summary>
    public void moveElementUpInLayer(GameObject _element, eUILayer _layer)
    {

        if (mGOObjectsPerLayer != null && mGOUICanvas != null && mGOObjectsPerLayer.ContainsKey(_layer) && mGOUICanvas.ContainsKey(_layer) && mGOObjectsPerLayer[_layer] != null)
        {
            foreach (GameObject gameObject in mGOObjectsPerLayer[_layer])
            {
                if (gameObject == _element)
                {
                    gameObject.transform.SetSiblingIndex(gameObject.transform.GetSiblingIndex() + 1);
                    break;
                }
            }
        }
        __enableCanvas3D();
    }

    /// <summary>
    /// Repeats the single step _times times; zero or a negative count does nothing.
    /// </summary>
    public void moveElementDownInLayer(GameObject _element, eUILayer _layer, int _times)
    {
        for (int i = 0; i < _times; ++i)
        {
            moveElementDownInLayer(_element, _layer);
        }
    }

    /// <summary>
    /// Lowers the element by one in its canvas's child order, so it draws under the sibling that
    /// was below it.
    /// </summary>
    public void moveElementDownInLayer(GameObject _element, eUILayer _layer)
    {
        if (mGOObjectsPerLayer != null && mGOUICanvas != null && mGOObjectsPerLayer.ContainsKey(_layer) && mGOUICanvas.ContainsKey(_layer) && mGOObjectsPerLayer[_layer] != null)
        {
            foreach (GameObject gameObject in mGOObjectsPerLayer[_layer])
            {
                if (gameObject == _element)
                {
                    gameObject.transform.SetSiblingIndex(gameObject.transform.GetSiblingIndex() - 1);
                    break;
                }
            }
        }
        __enableCanvas3D();
    }



    /// <summary>
    /// Acts only when the element is registered in _layerSrc. The remove then searches every layer,
    /// and the add uses keepTransform false. For an IScreen the counter goes down and back up, and
    /// a ScreenUI ends with the flag set to true.
    /// </summary>
    public void exchangeElements(GameObject _element, eUILayer _layerSrc, eUILayer _layerDst)
    {
        bool found = false;
        if (mGOObjectsPerLayer != null && mGOUICanvas != null && mGOObjectsPerLayer.ContainsKey(_layerSrc) && mGOUICanvas.ContainsKey(_layerSrc) && mGOObjectsPerLayer[_layerSrc] != null)
        {
            foreach (GameObject gameObject in mGOObjectsPerLayer[_layerSrc])
            {
                if (gameObject == _element)
                {
                    found = true;
                    break;
                }
            }
        }

        if (found == true)
        {
            removeElementFromLayer(_element);
            addElementToLayer(_element, _layerDst);
        }
        __enableCanvas3D();
    }

    /// <summary>
    /// _excluded is a semicolon-separated list of names, with "(Clone)" stripped from each. For
    /// example, "Shop(Clone);Map" excludes "Shop" and "Map". Only E_FRONT_UI and then E_NORMAL_UI
    /// are searched. The result is the stripped name of the popup or screen with the highest
    /// sibling index in the first layer that has one, or an empty string.
    /// </summary>
    public string getTopElementName(string _excluded = "")
    {
        List<string> _screenExclusions = new List<string>();
        if (_excluded != string.Empty)
        {
            string[] _excludedParts = _excluded.Split(';');
            foreach (string _exclusion in _excludedParts)
            {
                _screenExclusions.Add(_exclusion.Replace("(Clone)", string.Empty));
            }
        }

        if (mGOObjectsPerLayer != null && mReverseLayers != null)
        {
            foreach (eUILayer _layer in mReverseLayers)
            {
                if (mGOObjectsPerLayer.ContainsKey(_layer) && mGOObjectsPerLayer[_layer] != null)
                {
                    //Set init values
                    int _maxSiblingIndex = int.MinValue;
                    GameObject _topElement = null;

                    if (_layer == eUILayer.E_FRONT_UI || _layer == eUILayer.E_NORMAL_UI)
                    {

                        List<GameObject> _filteredList = new List<GameObject>();

                        foreach (GameObject element in mGOObjectsPerLayer[_layer]) //Go through the layers and look at the popups and screens
                        {
                            if (element != null)
                            {
                                if (element.GetComponent<IScreen>() != null || element.GetComponent<IPopup>() != null) //At least one Popup or Screen
                                {
                                    string _name = element.gameObject.name;
                                    _name = _name.Replace("(Clone)", string.Empty);
                                    //If this element is not present in the exclusions list , then we can show it
                                    if (_screenExclusions.Contains(_name) == false)
                                    {
                                        _filteredList.Add(element);
                                    }
                                }
                            }
                        }

                        // Every entry in the filtered list has already passed the popup-or-screen
                        // check, so the first pass returns the element with the highest sibling
                        // index.
                        while (_filteredList.Count > 0)
                        {
                            for (int i = _filteredList.Count - 1; i >= 0; --i)
                            {
                                GameObject _element = _filteredList[i];
                                if (_element.transform.GetSiblingIndex() > _maxSiblingIndex)
                                {
                                    //Set max
                                    _topElement = _element;
                                    _maxSiblingIndex = _element.transform.GetSiblingIndex();
                                }
                            }

                            if (_topElement != null)
                            {
                                _filteredList.Remove(_topElement);
                                //Check if the element is not a render texture holder
                                if (_topElement.GetComponent<IScreen>() != null || _topElement.GetComponent<IPopup>() != null) //At least one Popup or Screen
                                {
                                    return _topElement.name.Replace("(Clone)", string.Empty);
                                }
                            }

                        }
                    }
                }
            }
        }
        return string.Empty;
    }

    //############################################################################################
    //This is the magic
    //############################################################################################
    public void add2DElementToLayer(GameObject _element, GameObject _parent, float _yOffset, eUICanvas _canvas)
    {
        // Makes sure the canvas pieces exist, then moves the element onto the render layer its
        // canvas kind draws. Any earlier registration is replaced, so re-adding an element updates
        // its target and offset. The element is parented under the canvas with its local transform
        // kept. Nothing is placed until update2DElement runs.
        if (mGOCanvasObjects != null && mGOCanvas != null && mGOCanvasObjects.ContainsKey(_canvas) && mGOCanvas.ContainsKey(_canvas))
        {
            __createCanvas(_canvas);
            //Changing layer
            switch (_canvas)
            {
                case eUICanvas.E_NORMAL_CANVAS:
                    //All elements go to "WorldUI" Layer, this way any camera ignoring the WorldUI layer won't render this
                    UIUtils.setLayer(_element, "WorldUI");
                    break;

                case eUICanvas.E_OVER_TEXTURE_CANVAS:
                    //All elements go to "CanvasOverlay" Layer, rendered only by the canvas camera
                    UIUtils.setLayer(_element, "CanvasOverlay");
                    break;

                case eUICanvas.E_ORTHO_OVER_TEXTURE_CANVAS:
                    //All elements go to "CanvasOverlay" Layer, rendered only by the canvas camera
                    UIUtils.setLayer(_element, "CanvasOverlay");
                    break;
            }

            //Create dictionary if it doesnt exist
            if (mGOCanvasObjects[_canvas] == null)
            {
                mGOCanvasObjects[_canvas] = new Dictionary<GameObject, TObject>();
            }

            if (mGOCanvasObjects[_canvas].ContainsKey(_element))
            {
                mGOCanvasObjects[_canvas].Remove(_element);
            }


            //Set my parent actions
            mGOCanvasObjects[_canvas].Add(_element, new TObject(_parent, _yOffset));

            // If the canvas kind is unknown to the dictionaries, the guard skips all of this and
            // only the sort below runs.
            _element.transform.SetParent(mGOCanvas[_canvas].transform, false);
        }

        __sortLayers();
    }

    /// <summary>
    /// When the last element of a kind is removed, that canvas and its camera, texture and RawImage
    /// are torn down; this has no effect for E_NORMAL_CANVAS. The element itself is neither
    /// re-parented nor destroyed here.
    /// </summary>
    public void remove2DElementFromLayer(GameObject _element, eUICanvas _layer)
    {
        if (mGOCanvasObjects != null && mGOCanvas != null && mGOCanvasObjects.ContainsKey(_layer) && mGOCanvas.ContainsKey(_layer) && mGOCanvasObjects[_layer] != null && mGOCanvasObjects[_layer].ContainsKey(_element))
        {
            mGOCanvasObjects[_layer].Remove(_element);

            if (mGOCanvasObjects[_layer].Count == 0)
            {
                __destroyCanvas(_layer);
            }
        }
    }

    /// <summary>
    /// Each time it is called, the element is placed at the followed object's position plus (0,
    /// mYOffset, 0). That point goes through SceneCam into viewport space and back out through
    /// SceneCamUI into world space. For example, a target at (2, 0, 5) with offset 1.5 gives (2,
    /// 1.5, 5); if that lands at viewport (0.5, 0.5, d), the element goes where SceneCamUI sees the
    /// screen centre at distance d. If the followed object is gone, the element is not moved.
    /// </summary>
    public void update2DElement(GameObject _element, float _multiplier = 1.0f)
    {
        if (mGOCanvasObjects != null)
        {
            foreach (eUICanvas eCanvas in Enum.GetValues(typeof(eUICanvas)))
            {
                if (mGOCanvasObjects.ContainsKey(eCanvas) && mGOCanvasObjects[eCanvas] != null && mGOCanvasObjects[eCanvas].ContainsKey(_element))
                {
                    //Get objective worldPos
                    mTempVector.x = 0;
                    mTempVector.y = mGOCanvasObjects[eCanvas][_element].mYOffset;
                    mTempVector.z = 0.0f;
                    if (mGOCanvasObjects[eCanvas][_element].mGO != null)
                    {
                        Vector3 _viewPos = mGOCanvasObjects[eCanvas][_element].mGO.transform.position + mTempVector;
                        _viewPos = CameraManager.SharedInstance.SceneCam.WorldToViewportPoint(_viewPos);
                        _viewPos = CameraManager.SharedInstance.SceneCamUI.ViewportToWorldPoint(_viewPos);
                        _element.transform.position = _viewPos;

                        //Overtexture
                        //Need update cameras
                        if (eCanvas == eUICanvas.E_OVER_TEXTURE_CANVAS)
                        {
                            // The over-texture camera copies the scene camera's pose so the filmed
                            // UI lines up with the world. The break stops scanning the remaining
                            // canvas kinds.
                            mGOCameras[eCanvas].transform.position = CameraManager.SharedInstance.SceneCam.transform.position;
                            mGOCameras[eCanvas].transform.rotation = CameraManager.SharedInstance.SceneCam.transform.rotation;
                            break;
                        }
                    }
                }
            }
        }
    }

    //END THE MAGIC
    //############################################################################################

    public bool isOnTop(GameObject _element)
    {

        // getLayer overwrites this default when the element is registered; otherwise the method
        // returns false. "On top" means the element is the last UIBase found under its parent
        // canvas in depth-first hierarchy order, so a UIBase nested inside the last child would
        // count as above it.
        eUILayer _layer = eUILayer.E_NORMAL_UI; //this seems innapropriate if the element is in other layers, but popups and screens are most likely to be really in that layer. 
        if (getLayer(_element, ref _layer) && mGOObjectsPerLayer != null && mGOObjectsPerLayer.ContainsKey(_layer)) //only considering popups and screens
        {
            foreach (GameObject element in mGOObjectsPerLayer[_layer]) //Get the layer and look at the popups and screens
            {
                if (element == _element)
                {
                    UIBase[] _lsUIBases = element.transform.parent.GetComponentsInChildren<UIBase>();
                    //I know all the elements in the parent are UIBase
                    return _lsUIBases[_lsUIBases.Length - 1].gameObject == _element;
                }
            }
        }

        return false;

    }

    public bool isScreenOnTop(GameObject _element)
    {
        // Like isOnTop, but only IScreen components are compared. A popup drawn above a screen
        // does not make the screen lose the top place.
        eUILayer _layer = eUILayer.E_NORMAL_UI; //this seems innapropriate if the element is in other layers, but popups and screens are most likely to be really in that layer. 
        if (getLayer(_element, ref _layer) && mGOObjectsPerLayer != null && mGOObjectsPerLayer.ContainsKey(_layer)) //only considering popups and screens
        {
            foreach (GameObject element in mGOObjectsPerLayer[_layer]) //Get the layer and look at the popups and screens
            {
                if (element == _element)
                {
                    // If the element is a popup with no IScreen anywhere in its parent, this array
                    // is empty and the result is false.
                    IScreen[] _lsIScreens = element.transform.parent.GetComponentsInChildren<IScreen>();
                    return _lsIScreens.Length > 0 && _lsIScreens[_lsIScreens.Length - 1].gameObject == _element;
                }
            }
        }

        return false;
    }

    public bool isPopupOnTop(GameObject _element)
    {
        // Like isOnTop, but only IPopup components are compared. The Length check returns false
        // rather than indexing an empty array.
        eUILayer _layer = eUILayer.E_NORMAL_UI; //this seems innapropriate if the element is in other layers, but popups and screens are most likely to be really in that layer. 
        if (getLayer(_element, ref _layer) && mGOObjectsPerLayer != null && mGOObjectsPerLayer.ContainsKey(_layer)) //only considering popups and screens
        {
            foreach (GameObject element in mGOObjectsPerLayer[_layer]) //Get the layer and look at the popups and screens
            {
                if (element == _element)
                {
                    IPopup[] _lsIPopups = element.transform.parent.GetComponentsInChildren<IPopup>();
                    //I know all the elements in the parent are IPopups
                    return _lsIPopups.Length > 0 && _lsIPopups[_lsIPopups.Length - 1].gameObject == _element;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Reports the first layer in enum order whose list holds the element. On false, _layer keeps
    /// the value it came in with.
    /// </summary>
    public bool getLayer(GameObject _element, ref eUILayer _layer)
    {
        if (mGOObjectsPerLayer != null)
        {
            foreach (eUILayer layer in Enum.GetValues(typeof(eUILayer)))
            {
                if (mGOObjectsPerLayer.ContainsKey(layer) && mGOObjectsPerLayer[layer] != null && mGOObjectsPerLayer[layer].Contains(_element))
                {
                    _layer = layer;
                    return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Reuses any CameraStrokeRenderer already in the scene; otherwise it builds a world-space
    /// canvas with a child orthographic camera. That camera sits 50 units back along local -z and
    /// sees only the "Text Rendering" layer, against a transparent background. The returned Canvas
    /// is searched upward from the renderer's object. A freshly built renderer always finds its
    /// parent canvas; an existing renderer that is not under a Canvas yields null.
    /// </summary>
    public static Canvas GetTextRenderCanvas()
    {
        //TEXT RENDER ADDS
        CameraStrokeRenderer _cameraRenderer = GameObject.FindObjectOfType<CameraStrokeRenderer>();
        
        if (_cameraRenderer == null)
        {
            GameObject _textRenderCanvas = new GameObject();
            _textRenderCanvas.AddComponent<Canvas>();
            _textRenderCanvas.AddComponent<CanvasScaler>();
            _textRenderCanvas.AddComponent<GraphicRaycaster>();
            _textRenderCanvas.layer = LayerMask.NameToLayer("Text Rendering");

            GameObject _textCameraRender = new GameObject();
            Camera _cam = _textCameraRender.AddComponent<Camera>();
            _textCameraRender.transform.SetParent(_textRenderCanvas.transform);
            _textCameraRender.name = "TextRenderCamera";
            _textCameraRender.transform.localPosition = _textCameraRender.transform.localPosition - 50.0f * Vector3.forward;
            _cam.orthographic = true;
            _cam.cullingMask = LayerMask.GetMask("Text Rendering");
            _cam.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            _cameraRenderer = _textCameraRender.AddComponent<CameraStrokeRenderer>();

            _textRenderCanvas.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            _textRenderCanvas.GetComponent<Canvas>().worldCamera = null;
            _textRenderCanvas.GetComponent<CanvasScaler>().uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            _textRenderCanvas.GetComponent<CanvasScaler>().referenceResolution = REFERENCE_RESOLUTION;
            _textRenderCanvas.name = "TextRendererCanvas";

        }

        Canvas _canvas = _cameraRenderer.gameObject.GetComponentInParent<Canvas>();

        return _canvas;
    }


    /*
     * This function will be used to inform the uiManager as the general navigation system of the app. Will close any popups if any is open.
     * It will get the coincidence of being the same address or the parent of the current selected screen as part of this navigation.
     * 
     */
    public ManagerBack.eBackSecondaryAction backAction()
    {
        // Does nothing while the lazy loader reports it cannot unload. Layers are checked top-down
        // among E_SYSTEM_MESSAGES_UI, E_FRONT_UI and E_NORMAL_UI. The topmost popup or screen of a
        // layer gets back() only when it is fully loaded. If it is still loading, the search goes
        // on to the next lower layer.
        if (GameObjectLazyLoader.getThis().CanUnload && mGOObjectsPerLayer != null && mReverseLayers != null)
        {
            foreach (eUILayer _layer in mReverseLayers)
            {
                if (mGOObjectsPerLayer.ContainsKey(_layer) && mGOObjectsPerLayer[_layer] != null)
                {
                    //Set init values
                    int _maxSiblingIndex = int.MinValue;
                    GameObject _topElement = null;

                    if (_layer == eUILayer.E_FRONT_UI || _layer == eUILayer.E_NORMAL_UI || _layer == eUILayer.E_SYSTEM_MESSAGES_UI)
                    {

                        List<GameObject> _filteredList = new List<GameObject>();

                        foreach (GameObject element in mGOObjectsPerLayer[_layer]) //Go through the layers and look at the popups and screens
                        {
                            if (element != null)
                            {
                                if (element.GetComponent<IScreen>() != null || element.GetComponent<IPopup>() != null) //At least one Popup or Screen
                                {
                                    _filteredList.Add(element);
                                }
                            }
                        }

                        for (int i = _filteredList.Count - 1; i >= 0; --i)
                        {
                            GameObject _element = _filteredList[i];
                            if (_element.transform.GetSiblingIndex() > _maxSiblingIndex)
                            {
                                //Set max
                                _topElement = _element;
                                _maxSiblingIndex = _element.transform.GetSiblingIndex();
                            }
                        }
                        if (_topElement != null && _topElement.GetComponent<UIBase>() != null && _topElement.GetComponent<UIBase>().IsFullyLoaded)
                        {
                            _topElement.GetComponent<UIBase>().back(); //we can't assume this will return a back of f, especially if the object is a UIView and it can go back to the last state.
                            // The secondary action is read after back() has run, so it reflects
                            // whatever back() set.
                            return _topElement.GetComponent<UIBase>().BackSecondaryAction;
                        }

                    }
                }
            }
        }

        return ManagerBack.eBackSecondaryAction.E_NOT_EXECUTED;
    }


    /// <summary>
    /// Only the first of E_FRONT_UI and E_NORMAL_UI that holds a popup or screen decides the
    /// answer. For example, if "Settings(Clone)" tops E_FRONT_UI, IAmIn("Settings") is true and
    /// IAmIn("Map") is false even when Map tops E_NORMAL_UI. The comparison is an exact,
    /// case-sensitive string match.
    /// </summary>
    public bool IAmIn(string _path)
    {
        if (mGOObjectsPerLayer != null && mReverseLayers != null)
        {
            foreach (eUILayer _layer in mReverseLayers)
            {
                if (_layer == eUILayer.E_FRONT_UI || _layer == eUILayer.E_NORMAL_UI)
                {
                    if (mGOObjectsPerLayer.ContainsKey(_layer) && mGOObjectsPerLayer[_layer] != null)
                    {
                        //Set init values
                        int _maxSiblingIndex = int.MinValue;
                        GameObject _topElement = null;

                        foreach (GameObject element in mGOObjectsPerLayer[_layer]) //Go through the layers and look at the popups and screens
                        {
                            if (element != null)
                            {
                                if (element.GetComponent<IScreen>() != null || element.GetComponent<IPopup>() != null) //At least one Popup or Screen
                                {
                                    if (element.transform.GetSiblingIndex() > _maxSiblingIndex)
                                    {
                                        //Set max
                                        _topElement = element;
                                        _maxSiblingIndex = element.transform.GetSiblingIndex();
                                    }
                                }
                            }
                        }

                        if (_topElement != null)
                        {
                            return _topElement.name.Replace("(Clone)", string.Empty) == _path;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// GetComponentsInChildren without includeInactive skips inactive objects, so Translators under
    /// inactive children are not refreshed here.
    /// </summary>
    void __autoTranslate(GameObject _go)
    {

        Translator[] _components = _go.GetComponentsInChildren<Translator>();
        foreach (Translator _t in _components)
        {
            _t.translate();
        }
    }

    /// <summary>
    /// Every layer is covered, including background and debug. Each element is translated through
    /// its IScreen if it has one, else through its IPopup, and then every active Translator under
    /// it is run. The tooltip and notification managers are called last.
    /// </summary>
    public void translate()
    {
        if (mGOObjectsPerLayer != null)
        {
            foreach (eUILayer _layer in Enum.GetValues(typeof(eUILayer)))
            {
                if (mGOObjectsPerLayer.ContainsKey(_layer) && mGOObjectsPerLayer[_layer] != null)
                {
                    foreach (GameObject _go in mGOObjectsPerLayer[_layer])
                    {
                        if (_go != null)
                        {
                            if (_go.GetComponent<IScreen>() != null)
                            {
                                _go.GetComponent<IScreen>().translate();
                            }
                            else if (_go.GetComponent<IPopup>() != null)
                            {
                                _go.GetComponent<IPopup>().translate();
                            }

                            __autoTranslate(_go);
                        }
                    }
                }
            }
        }

        //Tooltips need to be translated.
        //Both TooltipManager and Notification Manager will call their internal IPopups.
        TooltipManager.Instance.translate();
        GameNotificationsManager.Instance.translate();

    }

    /// <summary>
    /// Asks every active Canvas3D and ICanvas3D under each registered element to rebuild its
    /// texture. The 2D canvas textures in mRTs are not touched.
    /// </summary>
    public void recreateRenderTextures()
    {
        if (mGOObjectsPerLayer != null)
        {
            foreach (eUILayer _layer in Enum.GetValues(typeof(eUILayer)))
            {
                if (mGOObjectsPerLayer.ContainsKey(_layer) && mGOObjectsPerLayer[_layer] != null)
                {
                    foreach (GameObject _go in mGOObjectsPerLayer[_layer])
                    {
                        if (_go != null)
                        {
                            Canvas3D[] _thirdChildren = _go.GetComponentsInChildren<Canvas3D>();
                            foreach (Canvas3D _child in _thirdChildren)
                            {
                                if (_child != null)
                                {
                                    _child.recreateRenderTexture();
                                }
                            }

                            ICanvas3D[] _IThirdChildren = _go.GetComponentsInChildren<ICanvas3D>();
                            foreach (ICanvas3D _Child in _IThirdChildren)
                            {
                                if (_Child != null)
                                {
                                    _Child.recreateRenderTexture();
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing until __createCanvas has built that camera. Unity uses fieldOfView only for
    /// perspective cameras.
    /// </summary>
    public void setCameraFOVOfLayer(float _fov, eUICanvas _layer)
    {
        if (mGOCameras != null && mGOCameras.ContainsKey(_layer) && mGOCameras[_layer] != null)
        {
            Camera _cameraToDisplay = mGOCameras[_layer].GetComponent<Camera>();
            if (_cameraToDisplay != null)
            {
                _cameraToDisplay.fieldOfView = _fov;
            }
        }
    }

    /// <summary>
    /// The new size is the stored original times the multiplier. For example, an original size of 5
    /// with a multiplier of 1.5 gives 7.5, and calling again with 1.0 restores 5.
    /// </summary>
    public void setCameraOrthoSizeMultiplierOfLayer(float _sizeMultiplier, eUICanvas _layer)
    {
        if (mOriginalCameraValues != null && mGOCameras != null && mOriginalCameraValues.ContainsKey(_layer) && mGOCameras.ContainsKey(_layer) && mGOCameras[_layer] != null)
        {
            Camera _cameraToDisplay = mGOCameras[_layer].GetComponent<Camera>();
            if (_cameraToDisplay != null)
            {
                _cameraToDisplay.orthographicSize = mOriginalCameraValues[_layer] * _sizeMultiplier;
            }
        }
    }

    //this method is needed as every UI bigger than 100k boots have a huge GC spike every time a new screen / tooltip / popup goes up
    //This is the fastest way to clean up almost all of it.
    public void UINotDirty()
    {
        // Gated the same way as backAction. It clears Dirty on every UIBase element in
        // E_SYSTEM_MESSAGES_UI, E_FRONT_UI and E_NORMAL_UI.
        if (GameObjectLazyLoader.getThis().CanUnload && mGOObjectsPerLayer != null && mReverseLayers != null)
        {
            foreach (eUILayer _layer in mReverseLayers)
            {
                if (mGOObjectsPerLayer.ContainsKey(_layer) && mGOObjectsPerLayer[_layer] != null)
                {
                    if (_layer == eUILayer.E_FRONT_UI || _layer == eUILayer.E_NORMAL_UI || _layer == eUILayer.E_SYSTEM_MESSAGES_UI)
                    {
                        foreach (GameObject element in mGOObjectsPerLayer[_layer])
                        {
                            if (element != null && element.GetComponent<UIBase>() != null)
                            {
                                element.GetComponent<UIBase>().Dirty = false;
                            }
                        }
                    }
                }
            }
        }
    }

    public bool UIIsLoaded()
    {
        // Returns false as soon as any UIBase element on those three layers is not fully loaded.
        // It returns true otherwise, including when the loader reports it cannot unload, because
        // the check is then skipped.
        if (GameObjectLazyLoader.getThis().CanUnload && mGOObjectsPerLayer != null && mReverseLayers != null)
        {
            foreach (eUILayer _layer in mReverseLayers)
            {
                if (mGOObjectsPerLayer.ContainsKey(_layer) && mGOObjectsPerLayer[_layer] != null)
                {
                    if (_layer == eUILayer.E_FRONT_UI || _layer == eUILayer.E_NORMAL_UI || _layer == eUILayer.E_SYSTEM_MESSAGES_UI)
                    {
                        foreach (GameObject element in mGOObjectsPerLayer[_layer])
                        {
                            if (element != null && element.GetComponent<UIBase>() != null && element.GetComponent<UIBase>().IsFullyLoaded == false)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Holds the target of a 2D element: the object it follows and the world-space vertical offset
    /// added before projection. The parameterless constructor is private, so both values are always
    /// supplied.
    /// </summary>
    class TObject
    {

        public float mYOffset;
        /// <summary>
        /// If this object is destroyed, Unity's == null reports true and update2DElement stops
        /// moving the element.
        /// </summary>
        public GameObject mGO;
        TObject()
        {

        }
        public TObject(GameObject _go, float _yOffset)
        {
            mYOffset = _yOffset;
            mGO = _go;
        }
    }
}
