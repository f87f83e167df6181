/*
 * Lifts the 3D views' render-texture objects and touch areas out of their parents to the top of an
 * enclosing UI object, fades a black full-screen backdrop in behind them, and later puts them
 * back. configure records each object with its original parent. __putOnFront reparents the
 * objects, scales them to 1.5, moves them by -200 on y and fades the backdrop to 0.9.
 * __beginRestore runs those animations in reverse, and Update calls __endRestore when they finish,
 * which reparents everything and destroys the backdrop. __flash adds a short white full-screen
 * flash that Update destroys once it has faded.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CreatureCanvas3DExtractFX : MonoBehaviour {

    /// <summary>
    /// E_BACKWARD tells Update that a finished animation needs __endRestore. The other two states
    /// are not read.
    /// </summary>
    private enum eState {
        E_IDLE,
        E_FORWARD,
        E_BACKWARD
    }

    /// <summary>
    /// An object to lift plus the parent to restore it to. Done is true while it is lifted, so it
    /// is moved out once and returned once.
    /// </summary>
    private class TTuple
    {
        private GameObject mSrc;
        private GameObject mSrcOriginalParent;
        private bool mDone;

        private TTuple()
        {
        }

        public TTuple(GameObject _src, GameObject _originalParent)
        {
            mSrc = _src;
            mSrcOriginalParent = _originalParent;
            mDone = false;
        }

        public GameObject Src {
            get {
                return mSrc;
            }
        }

        public GameObject Parent {
            get {
                return mSrcOriginalParent;
            }
        }

        public bool Done {
            set {
                mDone = value;
            }
            get {
                return mDone;
            }
        }

    } 

    /// <summary>
    /// Rebuilt by configure, which clears it first so repeated calls do not add duplicates.
    /// </summary>
    private List<TTuple> mList;
    
    /// <summary>
    /// Exists from a lift until the restore ends. While it exists __putOnFront returns at once, and
    /// both restore steps require it.
    /// </summary>
    private GameObject mGOBackground;
    private GameObject mGOFlash;

    /// <summary>
    /// Lift or restore animations, null when none are running. A non-null value blocks the lift and
    /// both restore steps.
    /// </summary>
    private VisualFXManager mFXs;
    private VisualFXManager mFlashFX;

    private eState mState = eState.E_IDLE;

    private readonly float OFFSET = 200;
    private readonly float SCALE = 1.5f;
    private readonly float ALPHA = 0.9f;
    private readonly float TIME = 0.2f;
    private readonly float TIME_FLASH = 0.05f;

    /// <summary>
    /// Does nothing while a backdrop or animation already exists. The walk climbs past objects that
    /// have an IPopup and stops at the first one without it, starting with this object.
    /// </summary>
    private void __putOnFront() {
        if (mGOBackground != null || mFXs != null) {
            return;
        }
        Transform _popup = gameObject.transform;
        while (_popup != null && _popup.GetComponent<IPopup>() != null)
        {
            _popup = _popup.parent;
        }
        if (_popup == null)
        {
            _popup = gameObject.transform;
            while (_popup != null && _popup.GetComponent<IScreen>() != null)
            {
                _popup = _popup.parent;
            }
        }
        if (_popup != null && mList != null)
        {
            mFXs = new VisualFXManager();
            bool _first = true;
            int _index = int.MinValue;

            foreach (TTuple _tuple in mList)
            {
                if (_tuple != null && !_tuple.Done)
                {
                    // SetParent with true keeps each object's world position while it changes
                    // parent.
                    _tuple.Src.transform.SetParent(_popup, true);
                    _tuple.Src.transform.SetAsLastSibling();
                    _tuple.Done = true;

                    mFXs.addScale(_tuple.Src, TIME, 0, IEaseFunction.eType.E_LINEAL, false, false, Vector3.one * SCALE, ICrono.eType.E_FIXED);
                    mFXs.addMovementOffset(_tuple.Src, TIME, 0, IEaseFunction.eType.E_LINEAL, false, false, new Vector3(0, -OFFSET, 0), ICrono.eType.E_FIXED);

                    if (_first)
                    {
                        _first = false;
                        // Sibling index of the first lifted object. The backdrop is inserted
                        // there, which pushes the lifted objects up by one; for example, with
                        // index 5 the backdrop takes 5 and the first lifted object moves to 6, so
                        // the backdrop sits just below all of them.
                        _index = _tuple.Src.transform.GetSiblingIndex();
                    }
                }
            }


            mGOBackground = new GameObject();
            RawImage _image = mGOBackground.AddComponent<RawImage>();
            mGOBackground.AddComponent<CanvasGroup>();
            // The colour is opaque black; the visible dimming comes from the alpha animation from
            // 0 to ALPHA.
            _image.color = new Color(0, 0, 0, 1);
            mFXs.addAlpha(mGOBackground, TIME, 0, IEaseFunction.eType.E_LINEAL, false, false, 0, ALPHA, ICrono.eType.E_FIXED);

            
            mGOBackground.transform.SetParent(_popup, false);
            mGOBackground.transform.SetSiblingIndex(_index);
            RectTransform _rtBackground = mGOBackground.GetComponent<RectTransform>();
            // Anchors of 0..1 with a zero sizeDelta stretch the image over the whole parent rect.
            _rtBackground.anchorMin = Vector2.zero;
            _rtBackground.anchorMax = Vector2.one;
            _rtBackground.sizeDelta = Vector2.zero;


            mState = eState.E_FORWARD;
        }
    }


    /// <summary>
    /// Only one flash exists at a time. It fades in over TIME_FLASH, then fades out over TIME_FLASH
    /// starting after a TIME_FLASH delay. As the last sibling it draws above the lifted objects and
    /// the backdrop.
    /// </summary>
    private void __flash()
    {
        if (mGOFlash == null)
        {
            Transform _popup = gameObject.transform;
            while (_popup != null && _popup.GetComponent<IPopup>() != null)
            {
                _popup = _popup.parent;
            }
            if (_popup == null)
            {
                _popup = gameObject.transform;
                while (_popup != null && _popup.GetComponent<IScreen>() != null)
                {
                    _popup = _popup.parent;
                }
            }


            if (_popup != null)
            {
                //Flash

                mGOFlash = new GameObject();
                mFlashFX = new VisualFXManager();

                RawImage _imageFlash = mGOFlash.AddComponent<RawImage>();
                mGOFlash.AddComponent<CanvasGroup>();
                _imageFlash.color = new Color(1, 1, 1, 1);
                mFlashFX.addAlpha(mGOFlash, TIME_FLASH, 0, IEaseFunction.eType.E_LINEAL, false, false, 0, 1, ICrono.eType.E_FIXED);
                mFlashFX.addAlpha(mGOFlash, TIME_FLASH, TIME_FLASH, IEaseFunction.eType.E_LINEAL, false, false, 1, 0, ICrono.eType.E_FIXED);
                mGOFlash.transform.SetParent(_popup, false);
                mGOFlash.transform.SetAsLastSibling();
                RectTransform _rtFlash = mGOFlash.GetComponent<RectTransform>();
                _rtFlash.anchorMin = Vector2.zero;
                _rtFlash.anchorMax = Vector2.one;
                _rtFlash.sizeDelta = Vector2.zero;

            }
        }
    }

    /// <summary>
    /// Runs only while objects are lifted and no animation is playing. It animates them back to
    /// scale 1 and up by OFFSET, fades the backdrop from ALPHA to 0, and marks the state backward.
    /// </summary>
    private void __beginRestore() {
        if (mList != null && mGOBackground != null && mFXs == null)
        {
            mFXs = new VisualFXManager();
            foreach (TTuple _tuple in mList)
            {
                if (_tuple != null && _tuple.Done && _tuple.Parent != null)
                {
                    mFXs.addScale(_tuple.Src, TIME, 0, IEaseFunction.eType.E_LINEAL, false, false, Vector3.one * 1, ICrono.eType.E_FIXED);
                    mFXs.addMovementOffset(_tuple.Src, TIME, 0, IEaseFunction.eType.E_LINEAL, false, false, new Vector3(0, OFFSET, 0), ICrono.eType.E_FIXED);
                }
            }
            mFXs.addAlpha(mGOBackground, TIME, 0, IEaseFunction.eType.E_LINEAL, false, false, ALPHA, 0, ICrono.eType.E_FIXED);
            mState = eState.E_BACKWARD;
        }
    }

    /// <summary>
    /// Reparents each lifted object to its recorded parent, keeping its world position, and clears
    /// Done. It destroys the backdrop immediately so a later lift can run.
    /// </summary>
    private void __endRestore() {
        if (mList != null && mGOBackground != null && mFXs == null)
        {
            mFXs = new VisualFXManager();
            foreach (TTuple _tuple in mList)
            {
                if (_tuple != null && _tuple.Done && _tuple.Parent != null)
                {                    
                    _tuple.Src.transform.SetParent(_tuple.Parent.transform, true);
                    _tuple.Done = false;
                }
            }


            if (mGOBackground != null)
            {
                DestroyImmediate(mGOBackground);
            }
        }
    }

    /// <summary>
    /// Collects the render-texture objects of every child Canvas3D and every child
    /// TactileController object, along with their current parents. Objects without a parent are
    /// skipped.
    /// </summary>
    public void configure() {
        if (mList == null) {
            mList = new List<TTuple>();
        }
        mList.Clear();

        Canvas3D[] _canvas = gameObject.GetComponentsInChildren<Canvas3D>();
        foreach (Canvas3D _c in _canvas) {
            if (_c != null && _c.RenderTexture != null && _c.RenderTexture.transform.parent != null)
            {
                mList.Add(new TTuple(_c.RenderTexture.gameObject, _c.RenderTexture.transform.parent.gameObject));
            }
        }


        TactileController[] _controllers = gameObject.GetComponentsInChildren<TactileController>();
        foreach (TactileController _tc in _controllers) {
            if (_tc != null && _tc.transform.parent != null)
            {
                mList.Add(new TTuple(_tc.gameObject, _tc.transform.parent.gameObject));
            }
        }
    }

    void Update () {
	    if (mFXs != null)
        {
            mFXs.update();
            // mFXs is cleared before __endRestore because that method only runs while it is null.
            if (!mFXs.Updating) {
                mFXs = null;
                if (mState == eState.E_BACKWARD) {
                    __endRestore();
                }
                mState = eState.E_IDLE;
            }
        }
        if (mFlashFX != null)
        {
            mFlashFX.update();
            // Destroying the flash makes mGOFlash compare equal to null, so a later __flash can
            // build a new one.
            if (!mFlashFX.Updating)
            {
                mFlashFX = null;
                DestroyImmediate(mGOFlash);
            }
        }

    }
}
