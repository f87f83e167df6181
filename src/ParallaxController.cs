/*
 * Drives a horizontally scrolling city view built from a base scene object plus optional
 * background and foreground layers, and keeps screen-space markers and a building navigation popup
 * pinned to buildings in that scene. configure must run first: it finds the layers, measures the
 * scene's horizontal extent from its BoxColliders and sets mInitialized, which gates everything in
 * update except the marker pass. update is a small state machine: E_IDLE waits for a press,
 * E_TOUCHING drags the layers, E_RECOVER plays an eased settle after release, and E_MOVING runs a
 * short pan started by openNavigation before the popup is shown. The drag offsets are always
 * measured from the stored initial positions, which are refreshed whenever a drag, settle or pan
 * ends, so each new gesture starts from where the last one left the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ParallaxController : MonoBehaviour {
    //-----------------------------------------------------
    enum eState
    {
        E_IDLE = 0
        ,E_TOUCHING
        ,E_RECOVER
        ,E_MOVING
    }

    //-----------------------------------------------------
    GameObject mGOBase = null;
    /// <summary>
    /// Found by name under the owning screen or popup in configure; either may stay null, and every
    /// use checks for that.
    /// </summary>
    GameObject mGOParallaxBackground = null;
    GameObject mGOParallaxForeground = null;
    /// <summary>
    /// The open BuildingNav instance, or null. After DestroyImmediate, Unity's overloaded null
    /// comparison makes it compare equal to null, which is what IsBuildingNavOpen and
    /// isMouseUnderThisPrefab rely on.
    /// </summary>
    GameObject mGONavItem = null;

    /// <summary>
    /// Reference positions that drag offsets are added to; they are overwritten at the end of every
    /// settle, pan or interrupted settle.
    /// </summary>
    Vector2 mParallaxBackgroundInitialPosition;
    Vector2 mParallaxForegroundInitialPosition;
    Vector3 mBaseInitialPosition;

    bool mInitialized = false;

    //-----------------------------------------------------
    eState mState = eState.E_IDLE;
    Vector2 mTouchPosition = Vector2.zero;

    /// <summary>
    /// mFXs animates the settle after a drag ends; mFXsMoving animates the pan that makes room for
    /// a navigation popup.
    /// </summary>
    VisualFXManager mFXs = null;
    VisualFXManager mFXsMoving = null;

    //-----------------------------------------------------
    Vector3 mTemp = Vector3.zero;
    //-----------------------------------------------------
    float mLengthX = 0.0f;
    /// <summary>
    /// Left and right world-space edges of the widest BoxCollider extent under the base, with
    /// mGOMin and mGOMax holding the colliders that set them; update re-checks those two objects on
    /// screen to decide whether dragging is allowed.
    /// </summary>
    Vector3 mMinPoint;
    Vector3 mMaxPoint;
    GameObject mGOMin;
    GameObject mGOMax;
    //-----------------------------------------------------
    Vector2 mLastInput = Vector2.zero;
    Camera mCamera;
    RectTransform mTransform;

    /// <summary>
    /// Building and prefab path remembered while E_MOVING pans, so the popup can be loaded and
    /// opened once the pan finishes.
    /// </summary>
    GameObject mGOBuildingToOpen;
    string mNavBuildingToOpen;

    /// <summary>
    /// When false, a press in E_IDLE is ignored, so no new drag can start; a drag or settle already
    /// running is not affected.
    /// </summary>
    bool mCanScroll = true;

    //Lock buildings
    Dictionary<GameObject, GameObject> mGOLockedComingSoon;

    //Controling top line of parallax
    float MIN_ANGLE = -12.595f;
    /// <summary>
    /// Only used in configure, where the larger magnitude (15.224) times 10 sets a minimum
    /// background margin of 152.24 units.
    /// </summary>
    float MAX_ANGLE = +15.224f;

    public Camera Camera {
        get { return mCamera; }
    }
    /// <summary>
    /// True while a navigation popup exists; closeNavigation destroys it immediately, so this turns
    /// false in the same frame.
    /// </summary>
    public bool IsBuildingNavOpen {
        get { return mGONavItem != null; }
    }
    public bool ScrollEnabled { set { mCanScroll = value; } }

    public static void Swap<T>(ref T lhs, ref T rhs) {
        T temp = lhs;
        lhs = rhs;
        rhs = temp;
    }

    /// <summary>
    /// Finds the enclosing IScreen or IPopup by walking up the parents; if there is none, nothing
    /// is set up, mInitialized stays false and update only repositions markers.
    /// </summary>
    public void configure( GameObject _scene, Camera _cam, RectTransform _area)
    {
        mGOBase = _scene;
        mCamera = _cam;
        Transform t = this.gameObject.transform;
        while (t != null) {
            if (t.GetComponent<IScreen>() != null || t.GetComponent<IPopup>() != null)
                break;
            t = t.parent;
        }
        if (t != null) {
            // Searches every descendant of that screen, including inactive ones; if several
            // objects share a layer name, the last one visited wins.
            Transform[] trans = t.GetComponentsInChildren<Transform>();
            foreach (Transform tra in trans) {
                if (tra.name == "ParallaxBackground")
                {
                    mGOParallaxBackground = tra.gameObject;
                }
                else if (tra.name == "ParallaxForeground")
                {
                    mGOParallaxForeground = tra.gameObject;
                }
            }
            if (mGOParallaxBackground != null)
            {
                mParallaxBackgroundInitialPosition = new Vector2(mGOParallaxBackground.transform.localPosition.x, mGOParallaxBackground.transform.localPosition.y);
            }
            if (mGOParallaxForeground != null)
            {
                mParallaxForegroundInitialPosition = new Vector2(mGOParallaxForeground.transform.localPosition.x, mGOParallaxForeground.transform.localPosition.y);
            }
            // Everything from here on needs the base: the scene bounds, the background margin and
            // the area transform used by openNavigation.
            if (mGOBase != null)
            {
                mBaseInitialPosition = mGOBase.transform.localPosition;
                // Starting min at float.MaxValue and max at float.MinValue lets the first collider
                // set both bounds.
                mMinPoint = new Vector3(float.MaxValue, 0, 0);
                mMaxPoint = new Vector3(float.MinValue, 0, 0);
                BoxCollider[] boxColliders = mGOBase.GetComponentsInChildren<BoxCollider>();
                foreach (BoxCollider box in boxColliders) {
                    float px = box.gameObject.transform.position.x;
                    // Each collider covers its world x plus or minus half of localScale.x times
                    // size.x; for example, a box at x 3 with scale 2 and size 1 spans 2 to 4.
                    if (px - box.transform.localScale.x * box.size.x * 0.5f < mMinPoint.x)
                    {
                        mMinPoint.x = px - box.transform.localScale.x * box.size.x * 0.5f;
                        mGOMin = box.gameObject;
                    }
                    if (px + box.transform.localScale.x * box.size.x * 0.5f > mMaxPoint.x)
                    {
                        mMaxPoint.x = px + box.transform.localScale.x * box.size.x * 0.5f;
                        mGOMax = box.gameObject;
                    }
                }
                mLengthX = mMaxPoint.x - mMinPoint.x;
                Vector3 minV = Vector3.zero;
                // Measures how far past the left edge of the area the scene reaches, in area
                // units: the viewport x of the min collider's center shifted left by its full
                // scaled width, times the area width. A point at viewport -0.1 in a 1000-wide area
                // gives -100.
                minV.x = mCamera.WorldToViewportPoint(mGOMin.transform.position - new Vector3(mGOMin.transform.localScale.x * mGOMin.GetComponent<BoxCollider>().size.x * 1.0f, 0, 0)).x;
                minV.x *= _area.rect.width;
                Vector3 maxV = Vector3.zero;
                // Same measure for the right side: subtracting 1 turns the viewport x into
                // overflow beyond the right edge, so viewport 1.2 in a 1000-wide area gives 200.
                maxV.x = mCamera.WorldToViewportPoint(mGOMax.transform.position + new Vector3(mGOMax.transform.localScale.x * mGOMax.GetComponent<BoxCollider>().size.x * 1.0f, 0, 0)).x - 1.0f;
                maxV.x *= _area.rect.width;
                // The margin a is the larger overflow, but never less than 152.24. With overflows
                // of -100 and 200, a is 200.
                float a = Mathf.Max( Mathf.Abs(minV.x), Mathf.Abs(maxV.x) );
                a = Mathf.Max( 10.0f*Mathf.Max(Mathf.Abs(MAX_ANGLE),Mathf.Abs(MIN_ANGLE)), a );
                if (mGOParallaxBackground != null)
                {
                    // Stretches the background over the whole area and pushes every edge out by a,
                    // so it stays covered as it is dragged and panned.
                    mGOParallaxBackground.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                    mGOParallaxBackground.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                    mGOParallaxBackground.GetComponent<RectTransform>().offsetMin = new Vector2(-a, -a);
                    mGOParallaxBackground.GetComponent<RectTransform>().offsetMax = new Vector2(a, a);
                }
                mTransform = _area;
            }
            mInitialized = true;
        }
    }

    /// <summary>
    /// Also passed to each BuildingNav as its close callback; it is safe to call when no popup is
    /// open.
    /// </summary>
    public void closeNavigation() {
        if (mGONavItem != null) {
            DestroyImmediate(mGONavItem);
        }
    }
    /// <summary>
    /// Reports the open popup's own hover flag; returns false when no popup is open.
    /// </summary>
    public bool isMouseUnderThisPrefab() {
        if (mGONavItem != null) {
            return mGONavItem.GetComponent<BuildingNav>().IsMouseOver;
        }
        return false;
    }

    /// <summary>
    /// Builds the popup under this object's parent, places it over the building by scaling the
    /// building's viewport position to Screen pixels, and hands it the building's type plus
    /// closeNavigation. A null prefab does nothing.
    /// </summary>
    void __openNavigation( GameObject _building, GameObject _navItem)
    {
        if (_navItem != null)
        {
            mGONavItem = GameObject.Instantiate(_navItem) as GameObject;
            mGONavItem.transform.SetParent(transform.parent, false);
            mGONavItem.transform.localScale = Vector3.one;
            mGONavItem.transform.localPosition = Vector3.zero;
            Vector3 screenPoint = mCamera.WorldToViewportPoint(_building.transform.position);
            screenPoint.x *= Screen.width;
            screenPoint.y *= Screen.height;
            screenPoint.z = 0;
            mGONavItem.transform.position = screenPoint;
            mGONavItem.GetComponent<BuildingNav>().configure(_building.GetComponent<IScreenCityBuilding>().Type, closeNavigation);
        }
    }

    /// <summary>
    /// Adds a marker over a building: true loads the coming-soon prefab and false loads the locked
    /// one. Markers share one dictionary keyed by building, and Dictionary.Add throws if the
    /// building already has a marker, so remove2D must come first.
    /// </summary>
    public void add2DComingSoon(GameObject _building, bool _comingSoon)
    {
        if (mGOLockedComingSoon == null)
        {
            mGOLockedComingSoon = new Dictionary<GameObject, GameObject>();
        }
        GameObject goAux = null;
        if (_comingSoon)
        {
            goAux = Resources.Load("UI/Screens/ScreenCityBuilding Items/ScreenCityBuildingComingSoon") as GameObject;
        }
        else {
            goAux = Resources.Load("UI/Screens/ScreenCityBuilding Items/ScreenCityBuildingLocked") as GameObject;
        }
        if (goAux != null)
        {
            GameObject go = GameObject.Instantiate(goAux) as GameObject;
            // The marker is translated, then parented and placed at the building's screen position
            // using the same viewport-to-Screen-pixels mapping that __update2D repeats every
            // frame.
            UIUtils.autoTranslate(go);
            go.transform.SetParent(transform.parent, false);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            Vector3 screenPoint = mCamera.WorldToViewportPoint(_building.transform.position);
            screenPoint.x *= Screen.width;
            screenPoint.y *= Screen.height;
            screenPoint.z = 0;
            go.transform.position = screenPoint;
            mGOLockedComingSoon.Add(_building, go);
            UIUtils.uiTrigger(string.Empty, go);
        }
    }

    /// <summary>
    /// Same as add2DComingSoon but with the warning prefab. It returns true only when the camera is
    /// set and the prefab loaded, and it shares the same dictionary, so it also throws on a
    /// building that already has a marker.
    /// </summary>
    public bool add2DExclamation(GameObject _building)
    {
        if (mCamera != null)
        {
            if (mGOLockedComingSoon == null)
            {
                mGOLockedComingSoon = new Dictionary<GameObject, GameObject>();
            }
            GameObject goAux = null;
            goAux = Resources.Load("UI/Screens/ScreenCityBuilding Items/ScreenCityBuildingWarning") as GameObject;
            if (goAux != null)
            {
                GameObject go = GameObject.Instantiate(goAux) as GameObject;
                UIUtils.autoTranslate(go);
                go.transform.SetParent(transform.parent, false);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                Vector3 screenPoint = mCamera.WorldToViewportPoint(_building.transform.position);
                screenPoint.x *= Screen.width;
                screenPoint.y *= Screen.height;
                screenPoint.z = 0;
                go.transform.position = screenPoint;
                mGOLockedComingSoon.Add(_building, go);
                UIUtils.uiTrigger(string.Empty, go);
                return true;
            }
        }
        return false;
    }

    public void remove2D(GameObject _building)
    {
        // Unknown buildings are ignored, so removing a marker twice is harmless.
        if (mGOLockedComingSoon != null && mGOLockedComingSoon.ContainsKey(_building))
        {
            Destroy(mGOLockedComingSoon[_building]);
            mGOLockedComingSoon.Remove(_building);
        }
    }

    /// <summary>
    /// Runs every update call, even before configure, so markers follow their buildings while the
    /// base is dragged or panned.
    /// </summary>
    void __update2D()
    {
        if (mGOLockedComingSoon != null)
        {
            foreach (KeyValuePair<GameObject, GameObject> kvp in mGOLockedComingSoon)
            {
                Vector3 screenPoint = mCamera.WorldToViewportPoint(kvp.Key.transform.position);
                screenPoint.x *= Screen.width;
                screenPoint.y *= Screen.height;
                screenPoint.z = 0;
                kvp.Value.transform.position = screenPoint;
            }
        }
    }


    /// <summary>
    /// Opens a building's popup at once if it fits inside the area horizontally; otherwise it
    /// starts a pan and lets E_MOVING open the popup once the pan ends.
    /// </summary>
    public void openNavigation(GameObject _building, string _path)
    {
        closeNavigation();
        GameObject goItem = Resources.Load(_path) as GameObject;
        // Unlike __openNavigation, the fit test works in area units (viewport times the area rect)
        // rather than Screen pixels.
        Vector3 screenPoint = mCamera.WorldToViewportPoint(_building.transform.position);
        screenPoint.x *= mTransform.rect.width;
        screenPoint.y *= mTransform.rect.height;
        // Example: area width 1000, popup width 300, building at viewport x 0.1 gives a center of
        // 100, so minX is -50 and maxX is 250, which does not fit.
        float minX = screenPoint.x - goItem.GetComponent<RectTransform>().rect.width * 0.5f;
        float maxX = screenPoint.x + goItem.GetComponent<RectTransform>().rect.width * 0.5f;
        if (minX < 0 || maxX > mTransform.rect.width)
        {
            mGOBuildingToOpen = _building;
            mNavBuildingToOpen = _path;
            mState = eState.E_MOVING;
            // destinyX is the edge that sticks out: -50 in the example above, or for instance 1100
            // when maxX passes a 1000-wide area.
            float destinyX = 0;
            if (minX < 0) {
                destinyX = minX;
            } else{
                destinyX = maxX;
            }
            // Converts that edge back to world space at the building's depth (screenPoint.z) and
            // takes its distance from the building, which gives how far the base has to shift.
            Vector3 goToWorldCoord = mCamera.ViewportToWorldPoint(new Vector3(destinyX / mTransform.rect.width, screenPoint.y / mTransform.rect.height, screenPoint.z));
            goToWorldCoord.x -= _building.transform.position.x;
            mFXsMoving = new VisualFXManager();
            // The background is offset by half the overflow, measured from the edge it crosses:
            // -50 gives -25, and a right overflow of 1100 in 1000 gives 50.
            if (mGOParallaxBackground != null) {
                if (minX < 0)
                {
                    mTemp.x = destinyX * 0.5f;
                }
                else {
                    mTemp.x = ((destinyX - mTransform.rect.width) * 0.5f);
                }
                mTemp.y = 0;
                mTemp.z = 0;
                mFXsMoving.addMovementOffset(mGOParallaxBackground, 0.05f, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, mTemp, ICrono.eType.E_FIXED);
            }
            // The base is offset opposite to the world distance from the building to the
            // overflowing edge; both offsets run linearly over 0.05 seconds in E_MOVING.
            if (mGOBase != null) {
                mTemp.x = -goToWorldCoord.x;
                mTemp.y = 0;
                mTemp.z = 0;
                mFXsMoving.addMovementOffset(mGOBase, 0.05f, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, mTemp, ICrono.eType.E_FIXED);
            }

        }
        else {
            __openNavigation(_building, goItem);
        }
    }

    // Use this for updatge
    public void update () {
        // Must be called every frame by the owner; the state machine is skipped until configure
        // has found a screen.
        if (mInitialized) {
            switch (mState)
            {
                case eState.E_IDLE:
                    {
                        // A press only records where it started; nothing moves until the pointer
                        // has travelled more than 10 units in E_TOUCHING.
                        if (mCanScroll && Input.GetMouseButton(0))
                        {
                            mTouchPosition = Input.mousePosition;
                            mState = eState.E_TOUCHING;
                        }
                    }break;
                case eState.E_TOUCHING:
                {
                        // isMinInside is true while the left end of the scene (the min collider
                        // shifted one full width left) is past the left edge of the viewport;
                        // isMaxInside is the same test for the right end. They decide whether a
                        // drag may reveal more on that side.
                        bool isMinInside = mCamera.WorldToViewportPoint(mGOMin.transform.position - new Vector3(mGOMin.transform.localScale.x * mGOMin.GetComponent<BoxCollider>().size.x * 1.0f, 0, 0)).x < 0;
                        bool isMaxInside = mCamera.WorldToViewportPoint(mGOMax.transform.position + new Vector3(mGOMax.transform.localScale.x * mGOMax.GetComponent<BoxCollider>().size.x * 1.0f, 0, 0)).x > 1;
                        bool isMovingToRight = mTouchPosition.x - Input.mousePosition.x < 0;
                        // On release, a 0.5-second eased movement is set up for each parallax
                        // layer, built from its current x with y zeroed, and E_RECOVER plays it.
                        if (!Input.GetMouseButton(0))
                        {
                            mFXs = new VisualFXManager();
                            if (mGOParallaxBackground != null) {
                                mFXs.addMovement(mGOParallaxBackground, 0.5f, 0.0f, IEaseFunction.eType.E_ACCEL_BREAK, false, false, new Vector3(mGOParallaxBackground.transform.localPosition.x, 0, 0), true, ICrono.eType.E_FIXED);
                            }
                            if (mGOParallaxForeground != null) {
                                mFXs.addMovement(mGOParallaxForeground, 0.5f, 0.0f, IEaseFunction.eType.E_ACCEL_BREAK, false, false, new Vector3(mGOParallaxForeground.transform.localPosition.x, 0, 0), true, ICrono.eType.E_FIXED);
                            }
                            mState = eState.E_RECOVER;
                        }
                        else
                        {
                            // A horizontal move of 10 or less is ignored. Past that, any open
                            // popup is closed on every dragging frame.
                            if (Mathf.Abs(Input.mousePosition.x - mTouchPosition.x) > 10.0f)
                            {
                                closeNavigation();
                            }
                            else
                            {
                                break;
                            }
                            if (mGOParallaxBackground != null) {
                                mTemp.x = mGOParallaxBackground.transform.localPosition.x;
                                // A layer only follows the drag while there is hidden scene on the
                                // side being revealed: dragging right needs the left end
                                // off-screen, and dragging left needs the right end off-screen.
                                // Otherwise its current x is kept.
                                if ((isMinInside && isMovingToRight) || (isMaxInside && !isMovingToRight))
                                {
                                    // The background moves against the drag at 0.2 times the
                                    // distance: a 100-unit drag to the right moves it 20 units
                                    // left of its stored start.
                                    mTemp.x = mParallaxBackgroundInitialPosition.x + (mTouchPosition.x - Input.mousePosition.x) * 0.2f;
                                }
                                mTemp.z = 0;
                                mGOParallaxBackground.transform.localPosition = mTemp;
                            }
                            if (mGOParallaxForeground != null) {
                                mTemp.x = mGOParallaxForeground.transform.localPosition.x;
                                if ((isMinInside && isMovingToRight) || (isMaxInside && !isMovingToRight))
                                {
                                    // The foreground moves with the drag at the same 0.2 rate, the
                                    // opposite way to the background.
                                    mTemp.x = mParallaxForegroundInitialPosition.x + (Input.mousePosition.x - mTouchPosition.x) * 0.2f;
                                }
                                mTemp.z = 0;
                                mGOParallaxForeground.transform.localPosition = mTemp;
                            }
                            if (mGOBase != null) {
                                if ((isMinInside && isMovingToRight) || (isMaxInside && !isMovingToRight))
                                {
                                    // The base moves with the drag, scaled so that a drag the
                                    // width of the reference resolution moves it half the scene
                                    // length. With mLengthX 20 and a reference width of 1000, a
                                    // 100-unit drag moves it 1 world unit.
                                    mTemp.x = mBaseInitialPosition.x - (mTouchPosition.x - Input.mousePosition.x) * (mLengthX * 0.5f) / UIManager.REFERENCE_RESOLUTION.x;
                                    mTemp.y = 0;
                                    mTemp.z = 0;
                                    mGOBase.transform.localPosition = mTemp;
                                }
                            }
                        }
                    }break;
                case eState.E_RECOVER:
                    {
                        if (mFXs != null)
                        {
                            mFXs.update();
                            // When the settle finishes, the settled positions become the new drag
                            // origins and the controller returns to idle.
                            if (!mFXs.Updating)
                            {
                                mState = eState.E_IDLE;
                                if (mGOBase != null)
                                {
                                    mBaseInitialPosition = mGOBase.transform.localPosition;
                                }
                                if (mGOParallaxBackground != null)
                                {
                                    mParallaxBackgroundInitialPosition = mGOParallaxBackground.transform.localPosition;
                                }
                                if (mGOParallaxForeground != null)
                                {
                                    mParallaxForegroundInitialPosition = mGOParallaxForeground.transform.localPosition;
                                }
                            }
                            // A new press during the settle drops it and starts a new drag from
                            // the current positions. Because this check comes second, it wins over
                            // the idle switch made above in the same frame.
                            if (Input.GetMouseButton(0))
                            {
                                mState = eState.E_TOUCHING;
                                mTouchPosition = Input.mousePosition;
                                mFXs = null;
                                if (mGOBase != null)
                                {
                                    mBaseInitialPosition = mGOBase.transform.localPosition;
                                }
                                if (mGOParallaxBackground != null)
                                {
                                    mParallaxBackgroundInitialPosition = mGOParallaxBackground.transform.localPosition;
                                }
                                if (mGOParallaxForeground != null)
                                {
                                    mParallaxForegroundInitialPosition = mGOParallaxForeground.transform.localPosition;
                                }
                            }
                        }
                    }break;
                case eState.E_MOVING:
                    {
                        if (mFXsMoving != null)
                        {
                            mFXsMoving.update();
                            // The popup prefab is reloaded from the stored path because only the
                            // path is kept during the pan; if it no longer loads, the pan still
                            // ends normally.
                            if (!mFXsMoving.Updating)
                            {
                                GameObject goItem = Resources.Load(mNavBuildingToOpen) as GameObject;
                                if (goItem != null)
                                {
                                    __openNavigation(mGOBuildingToOpen, goItem);
                                }
                                if (mGOBase != null)
                                {
                                    mBaseInitialPosition = mGOBase.transform.localPosition;
                                }
                                if (mGOParallaxBackground != null)
                                {
                                    mParallaxBackgroundInitialPosition = mGOParallaxBackground.transform.localPosition;
                                }
                                if (mGOParallaxForeground != null)
                                {
                                    mParallaxForegroundInitialPosition = mGOParallaxForeground.transform.localPosition;
                                }
                                mState = eState.E_IDLE;
                            }
                            else
                            {
                                // While the pan runs, any popup is closed every frame so none sits
                                // over a moving building.
                                closeNavigation();
                            }
                        }
                    }break;
            }
            mLastInput = Input.mousePosition;
        }
        // Called outside the mInitialized check, so it also runs before configure has succeeded.
        __update2D();
    }
}
