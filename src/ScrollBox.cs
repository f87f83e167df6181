/*
 * Builds and drives a scrollable strip of UI items on top of a Unity ScrollRect. The static
 * create() makes the container, its "Content" child and an optional scrollbar between two named
 * marker objects, and configure() then finds those children again by name. add() lays items out
 * one after another along the scroll axis, optionally wrapping them into extra rows or columns,
 * grows the content rect, and __blockWhenNecessary() turns scrolling off and centers the container
 * while everything fits. Each frame Update() fades the scrollbars, fades items at the viewport
 * edges through __updateOpacity(), and runs a touch state machine that tells taps, swipes and long
 * presses apart. A long press or a cross-axis drag clones the touched item so it can be dragged
 * out of the box; on release the clone is tweened back or dropped, and __release() restores
 * scrolling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Layout math treats mArea as the content size and mOriginalArea as the viewport size. Items are
/// placed at distances measured from the content's left or top edge, then shifted by half the area
/// to get coordinates around its center.
/// </summary>
public class ScrollBox : MonoBehaviour
{
    public enum eScrollType
    {
        E_HORIZONTAL = 0,
        E_VERTICAL
    }

    /// <summary>
    /// E_RETURN tweens the dragged clone back to its source over 0.2 s before __release destroys
    /// it. E_DESTROY goes straight to the E_DESTROY state, so the clone is removed as soon as no
    /// release FX is running.
    /// </summary>
    public enum ePolicyWhenReleasedElement
    {
        E_RETURN = 0,
        E_DESTROY
    }

    /// <summary>
    /// Touch flow: E_IDLE goes to E_TOUCHING or E_TOUCHING_DISABLED on a press over an item.
    /// E_TOUCHING may go to E_PICKING, which lasts one frame before E_MOVING. A release from
    /// E_MOVING leads to E_DESTROY, which __release returns to E_IDLE.
    /// </summary>
    public enum eState
    {
        E_IDLE = 0,
        E_TOUCHING,
        E_TOUCHING_DISABLED,
        E_PICKING,
        E_MOVING,
        E_DESTROY
    }

    eScrollType mScrollType = eScrollType.E_HORIZONTAL; //!< type

    //-------------- components --------------

    bool mBlocked = true; //!< is blocked?

    /// <summary>
    /// Scrollbar built by create(), or null; tintScrollBars and resizeScrollBars act only on it.
    /// </summary>
    GameObject mScrollBar = null; //!< contained scrollbar

    UIImageModifier mUIImageModifier = null; //!< resources modifier
    /// <summary>
    /// Set only when picking had to block a scrollable box, so __release knows to turn scrolling
    /// back on; clear() resets it.
    /// </summary>
    bool mNeedToUnblock = false; //!< need to unblock after swapping

    /// <summary>
    /// Current content size: starts as the viewport size, grows in add(), shrinks in remove(), and
    /// is the size written to the content RectTransform.
    /// </summary>
    Vector2 mArea = Vector2.zero; //!< actual area
    /// <summary>
    /// Viewport size taken from create's marker rectangle; used as the fit threshold, for edge
    /// fading and for centering.
    /// </summary>
    Vector2 mOriginalArea = Vector2.zero; //!< original area
    /// <summary>
    /// Container position at configure time; __blockWhenNecessary offsets from it when centering
    /// and returns to it when scrolling is possible.
    /// </summary>
    Vector3 mOriginalPosition = Vector3.zero; //!< original position
    
    /// <summary>
    /// Items in insertion order; positions are derived from sums over this list, so list order is
    /// layout order along the scroll axis.
    /// </summary>
    List<GameObject> mObjects = null; //!< contained objects
    /// <summary>
    /// Items that start a new column (horizontal) or row (vertical). When mMulti is false every
    /// item is added here, so sums over it give the full length along the axis.
    /// </summary>
    List<GameObject> mObjectsFirstRowColumn = null; //!< contained objects in the first row/column

    /// <summary>
    /// The child named "Content" that items are parented to; also the ScrollRect content.
    /// </summary>
    GameObject mGOBox = null; //!< contained box
    VisualFXManager mVFXs = null; //!< visual fx for vertical scrollbars
    VisualFXManager mHFXs = null; //!< visual fx for horizontal scrollbars
    /// <summary>
    /// Created on the first swapAndRemove that has to animate and reused afterwards.
    /// </summary>
    VisualFXManager mSwapFXs = null; //!< visual fx for swapped items

    GameObject mGOVScrollBars = null; //!< contained vertical scroll bars
    GameObject mGOHScrollBars = null; //!< contained horizontal scroll bars

    //-------------- behaviour --------------

    eState mState = eState.E_IDLE; //!< state

    /// <summary>
    /// When the items fit, the container is shifted by half the spare space instead of staying at
    /// mOriginalPosition.
    /// </summary>
    bool mCenterWhenPossible = true; //!< center when possible?
    /// <summary>
    /// In multi mode, horizontal boxes stack items into columns and vertical boxes fill rows before
    /// starting a new one.
    /// </summary>
    bool mMulti = false; //!< multiple rows?
    bool mHasMoved = false; //!< has moved?
    bool mCalculateAlpha = true; //!< calculate alpha?
    bool mCanPickElement = false; //!< can pick an element from the box?
    /// <summary>
    /// Cleared for good by setPrecalculatedSize, after which resetPosition no longer moves the
    /// scroll.
    /// </summary>
    bool mReadjustPosition = true; //!< reset the scroll position when adding?
    /// <summary>
    /// While touching, holds the press position in screen pixels. While picking and moving, holds
    /// the offset from the cursor to the source item, so the clone keeps the point where it was
    /// grabbed.
    /// </summary>
    Vector3 mOffset = Vector3.zero; //!< offset

    GameObject mGOPicked = null; //!< element picked from the box
    /// <summary>
    /// Set on a press in E_IDLE and cleared whenever the touch ends or __release runs.
    /// </summary>
    GameObject mGOSrc = null; //!< source element picked: the one that acts as original (the element on the box goes away when the user pulls away)
    
    ePolicyWhenReleasedElement mPolicyWhenReleaseElement = ePolicyWhenReleasedElement.E_RETURN; //!< policy to follow when we've released the element and it needs to do something with it

    /// <summary>
    /// Shared by the return tween in __destroy and the shift tweens in remove(); cleared in
    /// __release.
    /// </summary>
    VisualFXManager mReleaseFXs = null; //!< releasing FXs manager

    Action<GameObject, GameObject> mCallWhenPick = null; //!< callback when the picking has occurred
    Action mCallWhenRelease = null; //!< callback when the element has been released
    Action mCallWhenFinishReleaseFXs = null; //!< callback when the releasing FXs has been finished
    Action<GameObject> mCallWhenTap = null; //!< callback when the element has been tapped
    Action<GameObject> mCallWhenTapDisabled = null; //!< callback when the element disabled has been tapped
    Action<GameObject> mCallWhenClick = null; //!< callback when the element has been clicked

    /// <summary>
    /// Extra parent levels above the container's parent that the picked clone is attached to; the
    /// climb stops at the root.
    /// </summary>
    int mLevelsUpToCloneChild = 0; //!< levels up to get the parent when cloning the object

    /// <summary>
    /// Created with 500 ms on each press. A release before it finishes counts as a tap, and
    /// finishing it while unmoved counts as a long press.
    /// </summary>
    FixedCronoMilliseconds mCrono = null; //!< crono to monitor delta for tap
    FixedCronoMilliseconds mSwipeCrono = null; //!< crono to monitor delta for swipe
    /// <summary>
    /// Image found on this object at configure time; setMask removes it.
    /// </summary>
    Image mMaskImage = null; //!< mask image

    //---------------- properties -----------
    public int Count { get { return mObjects != null ? mObjects.Count : 0; } }    //!< count of contained widgets
    public GameObject PickedElement { get { return mGOPicked; } }   //!< picked element
    public GameObject OriginalElement { get { return mGOSrc; } }    //!< source element
    /// <summary>
    /// True while either velocity component exceeds 0.1 in magnitude; Update refreshes item opacity
    /// only then.
    /// </summary>
    public bool Updating { get { return (Mathf.Abs(gameObject.GetComponent<ScrollRect>().velocity.y) > 0.1f) || (Mathf.Abs(gameObject.GetComponent<ScrollRect>().velocity.x) > 0.1f); } }   //!< returns whether it's updating (the user is scrolling)
    public eScrollType ScrollType { get { return mScrollType; } }   //!< type of the scroll
    public bool Multi { get { return mMulti; } }    //!< is multiple rows?
    public Vector2 OriginalArea { get { return mOriginalArea; } }    //!< original area

    public ePolicyWhenReleasedElement PolicyWhenReleaseElement { get { return mPolicyWhenReleaseElement; } set { mPolicyWhenReleaseElement = value; } }

    /// <summary>
    /// Normalized 0..1, where 0 is the start of the content on both axes. Horizontal 0 is the left
    /// end; ScrollRect's vertical value is 1 at the top, so it is inverted here to make 0 the top.
    /// </summary>
    public float ScrollPosition
    {
        get
        {
            switch (mScrollType)
            {
                case eScrollType.E_HORIZONTAL: return GetComponent<ScrollRect>().horizontalNormalizedPosition;
                case eScrollType.E_VERTICAL: return (1.0f - GetComponent<ScrollRect>().verticalNormalizedPosition);
                default: return 0.0f;
            }
        }
        set
        {
            switch (mScrollType)
            {
                case eScrollType.E_HORIZONTAL: GetComponent<ScrollRect>().horizontalNormalizedPosition = value; break;
                case eScrollType.E_VERTICAL: GetComponent<ScrollRect>().verticalNormalizedPosition = (1.0f - value); break;
            }

            // Opacity is recomputed because moving the content changes which items sit at the
            // edges.
            __updateOpacity();
        }
    }   //!< sets/gets the scroll position

    /// <summary>
    /// Write-only. Turning it off resets every item to full opacity on the refresh, unless the box
    /// is blocked, in which case __updateOpacity returns before touching anything.
    /// </summary>
    public bool CalculateAlpha { set { mCalculateAlpha = value; __updateOpacity(); } }   //!< calculate alpha?

    /***********************************
     * setMask
     ***********************************/
    public void setMask(string _img)
    {
        // DestroyImmediate removes the cached mask Image at once rather than at the end of the
        // frame, before a new Image is added and read back with GetComponent.
        DestroyImmediate(mMaskImage);
        gameObject.AddComponent<Image>();
        gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(_img);
    }

    /***********************************
     * setCallbackPickElements
     ***********************************/
    public void setCallbackPickElements(Action<GameObject, GameObject> _callback)
    {
        mCallWhenPick = _callback;
    }

    /***********************************
     * setCallbackReleaseElements
     ***********************************/
    public void setCallbackReleaseElements(Action _callback)
    {
        mCallWhenRelease = _callback;
    }

    /***********************************
     * setCallbackFinishRelease
     ***********************************/
    public void setCallbackFinishRelease(Action _callback)
    {
        mCallWhenFinishReleaseFXs = _callback;
    }

    /***********************************
     * setCallbackTapElement
     ***********************************/
    public void setCallbackTapElement(Action<GameObject> _callback)
    {
        // Tap and click modes exclude each other: setting a tap callback drops the click callback,
        // and setCallbackClickElement drops both tap callbacks.
        mCallWhenTap = _callback;
        mCallWhenClick = null;
    }

    /***********************************
     * setCallbackTapDisabledElement
     ***********************************/
    public void setCallbackTapDisabledElement(Action<GameObject> _callback)
    {
        mCallWhenTapDisabled = _callback;
        mCallWhenClick = null;
    }

    /***********************************
     * setCallbackClickElement
     ***********************************/
    public void setCallbackClickElement(Action<GameObject> _callback)
    {
        mCallWhenTap = null;
        mCallWhenTapDisabled = null;
        mCallWhenClick = _callback;
    }

    /***********************************
     * configure
     ***********************************/
    public void configure(bool _multi, bool _centerWhenPossible, Vector2 _area, GameObject _scrollBar, eScrollType _scrollType, bool _canPick, int _levelsUpToCloneChild)
    {
        // Must run after the "Content" child and any scrollbar exist under this object, since they
        // are found here by name; create() calls it in that order.
        mScrollType = _scrollType;
        mScrollBar = _scrollBar;
        mOriginalArea = mArea = _area;
        mOriginalPosition = transform.localPosition;
        mCanPickElement = _canPick;
        mMulti = _multi;
        mCenterWhenPossible = _centerWhenPossible;
        mLevelsUpToCloneChild = _levelsUpToCloneChild;

        // gets the contained box and the scrollbars
        Transform[] lTrs = gameObject.GetComponentsInChildren<Transform>();
        // Every active transform under this object is scanned, this object included; a later match
        // with the same name replaces an earlier one.
        foreach (Transform lTr in lTrs)
        {
            // is the "Content" game object?
            if (lTr.name == "Content")
            {
                mGOBox = lTr.gameObject;
            }
            // is the "ScrollbarHorizontal" game object?
            else if (lTr.name.IndexOf("ScrollbarHorizontal") == 0)
            {
                // Matched by prefix, so an instantiated prefab carrying the "(Clone)" suffix is
                // still found. Each scrollbar found gets its own fade manager, which Update
                // drives.
                mGOHScrollBars = lTr.gameObject;
                mHFXs = new VisualFXManager();
            }
            // is the "ScrollbarVertical" game object?
            else if (lTr.name.IndexOf("ScrollbarVertical") == 0)
            {
                mGOVScrollBars = lTr.gameObject;
                mVFXs = new VisualFXManager();
            }
        }
        if (gameObject.GetComponent<Image>() != null)
        {
            mMaskImage = gameObject.GetComponent<Image>();
        }

        // Scrollbars start invisible; Update shows them only while the content moves along their
        // axis.
        __hideScrollBars();
    }

    /***********************************
     * __hideScrollBars
     ***********************************/
    void __hideScrollBars()
    {
        // Only scrollbars that carry a CanvasGroup are hidden; others are left as they are.
        if (mGOHScrollBars != null && mGOHScrollBars.GetComponent<CanvasGroup>() != null)
        {
            mGOHScrollBars.GetComponent<CanvasGroup>().alpha = 0;
        }
        if (mGOVScrollBars != null && mGOVScrollBars.GetComponent<CanvasGroup>() != null)
        {
            mGOVScrollBars.GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    /***********************************
     * __readjustPositions
     ***********************************/
    void __readjustPositions()
    {
        // Repositions every item along the scroll axis from sums of item sizes, leaving the other
        // coordinate unchanged.
        if (mObjects != null)
        {
            // for each object
            for (int i = 0; i < mObjects.Count; ++i)
            {
                switch (mScrollType)
                {
                    case eScrollType.E_HORIZONTAL:
                        {
                            float lValue = __calculateHorizontal(i);

                            Vector3 lPos = mObjects[i].transform.localPosition;
                            // Turns the distance from the content's left edge into a
                            // center-relative x. With widths 100 and 120 and mArea.x 400, the
                            // third item gets 220 - 200 = 20.
                            lPos.x = lValue - mArea.x * 0.5f;
                            mObjects[i].transform.localPosition = lPos;
                        }
                        break;

                    case eScrollType.E_VERTICAL:
                        {
                            float lValue = __calculateVertical(i);

                            Vector3 lPos = mObjects[i].transform.localPosition;
                            lPos.y = lValue - mArea.y * 0.5f;
                            mObjects[i].transform.localPosition = lPos;
                        }
                        break;
                }
            }
        }
    }

    /***********************************
     * __destroy
     ***********************************/
    void __destroy()
    {
        // Called once on release from E_MOVING. In both cases the clone stays until Update sees
        // E_DESTROY and calls __release.
        switch (mPolicyWhenReleaseElement)
        {
            // return the object to the box
            case ePolicyWhenReleasedElement.E_RETURN:
                mReleaseFXs = new VisualFXManager();
                // The tween moves the clone in world space from its current position to the
                // source's; __release waits until it stops updating.
                mReleaseFXs.addMovement(mGOPicked, 0.2f, 0, IEaseFunction.eType.E_ACCEL_BREAK, false, false, mGOPicked.transform.position, mGOSrc.transform.position, false, ICrono.eType.E_FIXED);
                mState = eState.E_DESTROY;
                break;

            // destroy it
            case ePolicyWhenReleasedElement.E_DESTROY:
                mState = eState.E_DESTROY;
                break;
        }
    }

    /***********************************
     * __updateOpacity
     ***********************************/
    public void __updateOpacity()
    {
        // Fades items that straddle the viewport edges linearly over one item length and
        // deactivates items that end up fully transparent. The reference mark is computed from the
        // first item and reused for all of them, relying on every item having the content object
        // as parent, as add() and swapAndRemove arrange.
        GameObject lClosest = null;

        // Nothing changes while blocked: this covers the case where the items fit the viewport,
        // and the time a picked clone is being dragged.
        if (mBlocked)
        {
            return;
        }

        if (mObjects != null && mGOBox != null && mObjects.Count > 0)
        {
            float lDistanceMark = 0;

            // for each object
            for (int i = 0; i < mObjects.Count; ++i)
            {
                // reset alpha
                mObjects[i].GetComponent<CanvasGroup>().alpha = 1.0f;

                // calculate alpha?
                if (mCalculateAlpha)
                {
                    switch (mScrollType)
                    {
                        // ------------ HORIZONTAL ---------------
                        case eScrollType.E_HORIZONTAL:
                            {
                                // calculate the closest object to the end of the box
                                if (lClosest == null)
                                {
                                    lClosest = mObjects[i].transform.parent.gameObject;
                                    // lClosest is the content object; the mark plus an item's
                                    // local x gives that item's x measured from the viewport's
                                    // left edge.
                                    lDistanceMark = lClosest.transform.localPosition.x + mGOBox.transform.parent.GetComponent<RectTransform>().sizeDelta.x * 0.5f;
                                }

                                // needs to change its opacity
                                {
                                    // Item offset from the left edge, in item widths; negative
                                    // means it starts past the left edge. Example: viewport 400,
                                    // item 100 and content x -150 give a mark of 50. An item at
                                    // local x -100 gets -0.5, so its alpha is 0.5; one at -200
                                    // gets -1.5, clamped to 1, so its alpha is 0.
                                    float lValue = (lDistanceMark + mObjects[i].transform.localPosition.x) / mObjects[i].GetComponent<RectTransform>().sizeDelta.x;

                                    // left
                                    if (lValue < 0.0f)
                                    {
                                        lValue *= -1.0f;
                                        if (lValue > 1.0f) lValue = 1.0f;

                                        lValue = 1.0f - lValue;
                                        mObjects[i].GetComponent<CanvasGroup>().alpha = lValue;
                                    }
                                }
                                {
                                    // Room left between the item's left side and the viewport's
                                    // right edge, in item widths; below 1 the item overhangs the
                                    // right edge. With mark 50, an item at local x 300 gives (400
                                    // - 350) / 100 = 0.5, so alpha 0.5; values below 0 clamp to
                                    // fully transparent. This test runs after the left one and
                                    // overrides it.
                                    float lValue = (mOriginalArea.x - (lDistanceMark + mObjects[i].transform.localPosition.x)) / mObjects[i].GetComponent<RectTransform>().sizeDelta.x;

                                    // right
                                    if (lValue < 1.0f)
                                    {
                                        if (lValue < 0.0f) lValue = 0.0f;

                                        mObjects[i].GetComponent<CanvasGroup>().alpha = lValue;
                                    }
                                }
                            }
                            break;

                        // ------------ VERTICAL ---------------
                        case eScrollType.E_VERTICAL:
                            {
                                // calculate the closest object to the end of the box
                                if (lClosest == null)
                                {
                                    lClosest = mObjects[i].transform.parent.gameObject;
                                    // Same mark as the horizontal case, taken on the y axis and
                                    // also lowered by the first item's height.
                                    lDistanceMark = -mObjects[i].GetComponent<RectTransform>().sizeDelta.y + lClosest.transform.localPosition.y + mGOBox.transform.parent.GetComponent<RectTransform>().sizeDelta.y * 0.5f;
                                }

                                // needs to change its opacity
                                {
                                    // Items past the top edge fade over one item height, with the
                                    // same clamp as the left edge.
                                    float lValue = (lDistanceMark + mObjects[i].transform.localPosition.y) / mObjects[i].GetComponent<RectTransform>().sizeDelta.y;

                                    // top
                                    if (lValue < 0.0f)
                                    {
                                        lValue *= -1.0f;
                                        if (lValue > 1.0f) lValue = 1.0f;

                                        lValue = 1.0f - lValue;
                                        mObjects[i].GetComponent<CanvasGroup>().alpha = lValue;
                                    }
                                }
                                {
                                    // The bottom edge mirrors the right edge: less than one item
                                    // height of room gives partial alpha, and no room gives 0.
                                    float lValue = (mOriginalArea.y - (lDistanceMark + mObjects[i].transform.localPosition.y)) / mObjects[i].GetComponent<RectTransform>().sizeDelta.y;

                                    // bottom
                                    if (lValue < 1.0f)
                                    {
                                        if (lValue < 0.0f) lValue = 0.0f;

                                        mObjects[i].GetComponent<CanvasGroup>().alpha = lValue;
                                    }
                                }
                            }
                            break;
                    }
                }
                else
                {
                    mObjects[i].GetComponent<CanvasGroup>().alpha = 1.0f;
                }

                // check to remove the object from the box
                if (mObjects[i].GetComponent<CanvasGroup>().alpha == 0.0f && mObjects[i].activeInHierarchy == true)
                {
                    // Fully transparent items are deactivated and reactivated as soon as a later
                    // refresh gives them any alpha. The check reads the alpha set just above, so
                    // it also covers the reset to 1 when alpha calculation is off.
                    mObjects[i].SetActive(false);
                }
                else if (mObjects[i].GetComponent<CanvasGroup>().alpha != 0.0f && mObjects[i].activeInHierarchy == false)
                {
                    mObjects[i].SetActive(true);
                }
            }
        }
    }

    /***********************************
     * Update
     * Update loop
     ***********************************/
    void Update()
    {
        // Per-frame order: opacity while scrolling, scrollbar fades, swap and release tweens, then
        // one step of the touch state machine.
        if (this.Updating == true)
        {
            __updateOpacity();
        }

        if (mGOVScrollBars != null)
        {
            if (gameObject.GetComponent<ScrollRect>() != null)
            {
                // While the content moves vertically the bar is fully shown and any queued fade is
                // dropped. Once it stops, a 0.2 s linear fade from 1 to 0 is queued if the manager
                // is neither updating nor holding effects.
                if (Mathf.Abs(gameObject.GetComponent<ScrollRect>().velocity.y) > 0.1f)
                {
                    mGOVScrollBars.GetComponent<CanvasGroup>().alpha = 1.0f;
                    mVFXs.clear();
                }
                else if (mVFXs.Updating == false && mVFXs.hasFXs() == false)
                {
                    mVFXs.addAlpha(mGOVScrollBars, 0.2f, 0, IEaseFunction.eType.E_LINEAL, false, false, 1.0f, 0.0f, ICrono.eType.E_FIXED);
                }
            }

            if (mVFXs != null)
            {
                mVFXs.update();
            }
        }

        if (mGOHScrollBars != null)
        {
            if (gameObject.GetComponent<ScrollRect>() != null)
            {
                // Same show-then-fade rule as the vertical bar, driven by the horizontal velocity.
                if (Mathf.Abs(gameObject.GetComponent<ScrollRect>().velocity.x) > 0.1f)
                {
                    mGOHScrollBars.GetComponent<CanvasGroup>().alpha = 1.0f;
                    mHFXs.clear();
                }
                else if (mHFXs.Updating == false && mHFXs.hasFXs() == false)
                {
                    mHFXs.addAlpha(mGOHScrollBars, 0.2f, 0, IEaseFunction.eType.E_LINEAL, false, false, 1.0f, 0.0f, ICrono.eType.E_FIXED);
                }
            }

            if (mHFXs != null)
            {
                mHFXs.update();
            }
        }

        // control swapping FXs
        if (mSwapFXs != null)
        {
            // Items moved by swapAndRemove change their overlap with the edges, so opacity is
            // refreshed while the swap tween runs.
            mSwapFXs.update();
            if (mSwapFXs.Updating == true)
            {
                __updateOpacity();
            }
        }

        if (mReleaseFXs != null)
        {
            // Also drives the shift tweens queued by remove(), which share this manager with the
            // return tween.
            mReleaseFXs.update();
        }

        switch (mState)
        {
            // wait until the user "taps"
            case eState.E_IDLE:
                {
                    // A press only starts a touch if it lands on a UI object; the walk below
                    // climbs from that object to the item under the content.
                    if (UIUtils.hasPressed() == true && UIUtils.getTouchedUIGO() != null)
                    {
                        // get the game object
                        for (Transform lTemp = UIUtils.getTouchedUIGO().transform; lTemp != null; lTemp = lTemp.transform.parent)
                        {
                            // Matches the ancestor that is a direct child of the content and
                            // carries IScrollBoxItem, so a press on a nested part of an item
                            // resolves to the item itself.
                            if (lTemp != null && lTemp.parent != null && lTemp.parent.gameObject == mGOBox && lTemp.GetComponent<IScrollBoxItem>() != null)
                            {
                                // clickable?
                                if (lTemp.GetComponent<IScrollBoxItem>().Clickable == true)
                                {
                                    // Both branches record the source, start the 500 ms window and
                                    // store the press position; Clickable only decides which touch
                                    // state handles the rest.
                                    mCrono = new FixedCronoMilliseconds(500);
                                    mGOSrc = lTemp.gameObject;
                                    mOffset = Input.mousePosition;
                                    mState = eState.E_TOUCHING;
                                }
                                // not clickable
                                else
                                {
                                    mCrono = new FixedCronoMilliseconds(500);
                                    mGOSrc = lTemp.gameObject;
                                    mOffset = Input.mousePosition;
                                    mState = eState.E_TOUCHING_DISABLED;
                                }

                                // callback?
                                if (mCallWhenClick != null)
                                {
                                    // The click callback fires on the press itself, before any
                                    // tap, swipe or pick is decided, and for disabled items too.
                                    mCallWhenClick(mGOSrc);
                                }

                                break;
                            }
                        }
                    }
                }
                break;

            // the user's touching an element?
            case eState.E_TOUCHING:
                {
                    // tap?
                    if (mCrono.Finished == false && mHasMoved == false && Input.GetMouseButton(0) == false)
                    {
                        // callback?
                        if (mHasMoved == false && mCallWhenTap != null)
                        {
                            // Tap: the button was released within 500 ms without moving past the
                            // along-axis threshold.
                            mCallWhenTap(mGOSrc);
                        }

                        // Every exit back to E_IDLE clears the source, offset, moved flag and
                        // timer so the next press starts fresh.
                        mGOSrc = null;
                        mState = eState.E_IDLE;
                        mOffset = Vector3.zero;
                        mHasMoved = false;
                        mCrono = null;
                    }
                    // touch?
                    else if (mCrono.Finished == true && mCanPickElement == true && mHasMoved == false)
                    {
                        // Long press: the 500 ms window ended while the touch was still unmoved
                        // and picking is allowed; this branch does not check that the button is
                        // still down. The offset becomes the source position minus the cursor, so
                        // the clone keeps its grab point.
                        mOffset = Input.mousePosition;
                        mState = eState.E_PICKING;
                        mOffset = new Vector3(
                            mGOSrc.transform.position.x - Input.mousePosition.x,
                            mGOSrc.transform.position.y - Input.mousePosition.y,
                            0);
                        mHasMoved = false;
                    }
                    // swipe?
                    else if (mHasMoved == true && Input.GetMouseButton(0) == false)
                    {
                        // Swipe: the finger moved along the axis and was released. The ScrollRect
                        // handled the scrolling, so no callback fires.
                        mGOSrc = null;
                        mState = eState.E_IDLE;
                        mOffset = Vector3.zero;
                        mHasMoved = false;
                        mCrono = null;
                    }
                    else if (mCanPickElement == false && mCallWhenTap == null && mCrono.Finished == true)
                    {
                        // With no picking and no tap callback, nothing can follow once the window
                        // ends, so the touch is dropped even while the button is held.
                        mGOSrc = null;
                        mState = eState.E_IDLE;
                        mOffset = Vector3.zero;
                        mHasMoved = false;
                        mCrono = null;
                    }
                    else
                    {
                        // Still holding inside the window: how far the cursor moved since the
                        // press decides between scrolling and picking.
                        switch (mScrollType)
                        {
                            case eScrollType.E_HORIZONTAL:
                                {
                                    // Along-axis movement above 10% of the item's scaled width
                                    // marks a scroll; for a 200-wide item at scale 1 that is 20
                                    // pixels.
                                    if (Mathf.Abs(mOffset.x - Input.mousePosition.x) > (0.1f) * mGOSrc.GetComponent<RectTransform>().rect.width * mGOSrc.transform.localScale.x)
                                    {
                                        mHasMoved = true;
                                    }

                                    if (mCanPickElement == true && mHasMoved == false)
                                    {
                                        // check vertical
                                        if (Mathf.Abs(mOffset.y - Input.mousePosition.y) > (0.005f) * mGOSrc.GetComponent<RectTransform>().rect.width * mGOSrc.transform.localScale.y)
                                        {
                                            // Cross-axis movement above 0.5% of the scaled width
                                            // (1 pixel for a 200-wide item) starts a pick at once,
                                            // without waiting for the long press.
                                            mOffset = Input.mousePosition;

                                            // calculate the difference from the cursor to the center of the object
                                            mState = eState.E_PICKING;
                                            mOffset = new Vector3(
                                                mGOSrc.transform.position.x - Input.mousePosition.x,
                                                mGOSrc.transform.position.y - Input.mousePosition.y,
                                                0);
                                            mHasMoved = false;
                                        }
                                    }
                                }
                                break;

                            case eScrollType.E_VERTICAL:
                                {
                                    // Vertical boxes test y against the same fraction of the
                                    // item's rect width, scaled by its y scale.
                                    if (Mathf.Abs(mOffset.y - Input.mousePosition.y) > (0.1f) * mGOSrc.GetComponent<RectTransform>().rect.width * mGOSrc.transform.localScale.y)
                                    {
                                        mHasMoved = true;
                                    }

                                    if (mCanPickElement == true && mHasMoved == false)
                                    {
                                        // check horizontal
                                        if (Mathf.Abs(mOffset.x - Input.mousePosition.x) > (0.005f) * mGOSrc.GetComponent<RectTransform>().rect.width * mGOSrc.transform.localScale.x)
                                        {
                                            mOffset = Input.mousePosition;

                                            // calculate the difference from the cursor to the center of the object
                                            mState = eState.E_PICKING;
                                            mOffset = new Vector3(
                                                mGOSrc.transform.position.x - Input.mousePosition.x,
                                                mGOSrc.transform.position.y - Input.mousePosition.y,
                                                0);
                                            mHasMoved = false;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
                break;

            // the user's touching an element? (disabled element)
            case eState.E_TOUCHING_DISABLED:
                {
                    // Disabled items are never picked; movement only decides whether a release
                    // still counts as a tap.
                    if (mScrollType == eScrollType.E_HORIZONTAL)
                    {
                        if (Mathf.Abs(mOffset.x - Input.mousePosition.x) > (0.1f) * mGOSrc.GetComponent<RectTransform>().rect.width * mGOSrc.transform.localScale.x)
                        {
                            mHasMoved = true;
                        }
                    }

                    if (mScrollType == eScrollType.E_VERTICAL)
                    {
                        if (Mathf.Abs(mOffset.y - Input.mousePosition.y) > (0.1f) * mGOSrc.GetComponent<RectTransform>().rect.width * mGOSrc.transform.localScale.y)
                        {
                            mHasMoved = true;
                        }
                    }

                    // tap?
                    if (mCrono.Finished == false && UIUtils.hasReleased() == true)
                    {
                        // callback?
                        if (mHasMoved == false && mCallWhenTapDisabled != null)
                        {
                            // A release is read here through UIUtils.hasReleased, while the tap
                            // test for enabled items checks that mouse button 0 is up.
                            mCallWhenTapDisabled(mGOSrc);
                        }

                        mGOSrc = null;
                        mState = eState.E_IDLE;
                        mOffset = Vector3.zero;
                        mHasMoved = false;
                        mCrono = null;
                    }
                    // wait
                    else if (mCrono.Finished == true)
                    {
                        // After 500 ms, a touch on a disabled item ends whether or not the button
                        // is still held.
                        mGOSrc = null;
                        mState = eState.E_IDLE;
                        mOffset = Vector3.zero;
                        mHasMoved = false;
                        mCrono = null;
                    }
                }
                break;

            // pick the object
            case eState.E_PICKING:
                {
                    // create new object just like the one proposed
                    mState = eState.E_IDLE;
                    // The clone is instantiated from the live source and then given the source's
                    // state through IScrollBoxItem.clone.
                    mGOPicked = Instantiate(mGOSrc);
                    mGOPicked.GetComponent<IScrollBoxItem>().clone(mGOSrc);
                    
                    // search for parent
                    Transform lParent = mGOBox.transform.parent.parent;
                    // Starts at the container's parent and climbs up to mLevelsUpToCloneChild more
                    // levels, stopping early at a transform that has no parent; with 0 the clone
                    // sits beside the container.
                    for (int lLevels = mLevelsUpToCloneChild; lParent.parent != null && lLevels > 0; lParent = lParent.parent, --lLevels)
                    {
                    }
                    // Parented without keeping world position, then moved to the source's world
                    // position so it appears exactly over the source.
                    mGOPicked.transform.SetParent(lParent, false);
                    mGOPicked.transform.position = mGOSrc.transform.position;

                    // block if necessary
                    if (mBlocked == false)
                    {
                        // Scrolling is turned off during the drag, and mNeedToUnblock records that
                        // __release must turn it back on; a box that is already blocked is left as
                        // it is.
                        __block();
                        mBlocked = true;
                        mNeedToUnblock = true;
                    }

                    // callback?
                    if (mCallWhenPick != null)
                    {
                        // The pick callback gets the source first and the clone second;
                        // OriginalElement and PickedElement return the same pair.
                        mCallWhenPick(mGOSrc, mGOPicked);
                    }

                    mState = eState.E_MOVING;
                }
                break;

            // moving...
            case eState.E_MOVING:
                {
                    if (mGOPicked != null)
                    {
                        // The clone's world position is the cursor plus the grab offset taken in
                        // E_PICKING.
                        mGOPicked.transform.position = Input.mousePosition + mOffset;

                        // release?
                        if (UIUtils.hasReleased())
                        {
                            // callback?
                            if (mCallWhenRelease != null)
                            {
                                mCallWhenRelease();
                            }

                            // The release callback runs before the policy is read, so it can still
                            // change PolicyWhenReleaseElement.
                            __destroy();
                        }
                    }
                }
                break;

            // wait until we're destroyed, if necessary
            case eState.E_DESTROY:
                // Waits for every tween in the release manager to finish, including shift tweens
                // started by remove().
                if (mReleaseFXs == null || (mReleaseFXs != null && mReleaseFXs.Updating == false))
                {
                    __release();
                }
                break;
        }
    }

    /***********************************
     * __release
     * release the possible holded object
     ***********************************/
    void __release()
    {
        // callback?
        if (mCallWhenFinishReleaseFXs != null)
        {
            // Runs before the clone is destroyed, so the callback can still read PickedElement.
            mCallWhenFinishReleaseFXs();
        }

        // Destroy is deferred to the end of the frame; the reference is cleared now so nothing
        // uses the clone meanwhile.
        Destroy(mGOPicked);
        mGOPicked = null;
        mOffset = Vector3.zero;

        if (mNeedToUnblock == true)
        {
            // Re-enables scrolling only if picking blocked it; __blockWhenNecessary below may
            // block it again if the items fit.
            __unblock();
            mBlocked = false;
        }

        mReleaseFXs = null;
        mState = eState.E_IDLE;

        // reset the source's opacity...
        if (mGOSrc != null)
        {
            // Source opacity goes back to full, whatever was set on it while the clone was out.
            mGOSrc.GetComponent<CanvasGroup>().alpha = 1.0f;
        }
        mGOSrc = null;

        // Re-evaluates fit, centering and blocking from the current item list.
        __blockWhenNecessary();
    }

    /***********************************
     * __calculateHorizontal
     * returns the X corresponding to "_to" index. If -1 => count is used
     ***********************************/
    float __calculateHorizontal(int _to = -1)
    {
        // Sums the scaled widths of items [0, _to); a negative or too large _to means all items.
        // Widths 100, 120 and 80 give 220 for _to = 2 and 300 for -1.
        float lResult = 0;

        if (mObjects != null)
        {
            if (_to < 0)
            {
                _to = mObjects.Count;
            }

            if (_to > mObjects.Count)
            {
                _to = mObjects.Count;
            }

            for (int i = 0; i < _to && i < mObjects.Count; ++i)
            {
                lResult += mObjects[i].GetComponent<RectTransform>().sizeDelta.x * mObjects[i].transform.localScale.x;
            }
        }

        return lResult;
    }

    /***********************************
     * __calculateMaxHorizontal
     ***********************************/
    float __calculateMaxHorizontal()
    {
        // Width of the first row only: in multi mode, items stacked in one column share an x, so
        // only the items that start a column add width.
        float lResult = 0.0f;

        if (mObjectsFirstRowColumn != null)
        {
            for (int i = 0; i < mObjectsFirstRowColumn.Count; ++i)
            {
                lResult += mObjectsFirstRowColumn[i].GetComponent<RectTransform>().sizeDelta.x * mObjectsFirstRowColumn[i].transform.localScale.x;
            }
        }

        return lResult;
    }

    /***********************************
     * __calculateVertical
     * returns the total height of the first column
     ***********************************/
    float __calculateVertical(int _to = -1)
    {
        // Sums the scaled heights of the first-column items. add() calls it before listing the new
        // item, so the sum gives that item's offset from the top.
        float lResult = 0;

        if (mObjectsFirstRowColumn != null)
        {
            for (int i = 0; i < mObjectsFirstRowColumn.Count; ++i)
            {
                lResult += mObjectsFirstRowColumn[i].GetComponent<RectTransform>().sizeDelta.y * mObjectsFirstRowColumn[i].transform.localScale.y;
            }
        }

        return lResult;
    }

    /***********************************
     * __calculateMaxVertical
     ***********************************/
    float __calculateMaxVertical()
    {
        // Same sum as __calculateVertical; used for centering multi-column boxes.
        float lResult = 0.0f;

        if (mObjectsFirstRowColumn != null)
        {
            for (int i = 0; i < mObjectsFirstRowColumn.Count; ++i)
            {
                lResult += mObjectsFirstRowColumn[i].GetComponent<RectTransform>().sizeDelta.y * mObjectsFirstRowColumn[i].transform.localScale.y;
            }
        }

        return lResult;
    }

    /***********************************
     * __blockWhenNecessary
     * reblock if necessary because there are too few objects
     ***********************************/
    void __blockWhenNecessary()
    {
        // Compares the content length along the scroll axis with the viewport. If it fits, the
        // container is centered or reset and scrolling is blocked; otherwise the container returns
        // to its original position and scrolling is allowed.
        switch (mScrollType)
        {
            // ------------ HORIZONTAL ---------------
            case eScrollType.E_HORIZONTAL:
                {
                    float lWidth = __calculateHorizontal();

                    if (lWidth < mOriginalArea.x)
                    {
                        if (mCenterWhenPossible == true)
                        {
                            if (mMulti == false)
                            {
                                // Shifts right by half the spare width: a 400 viewport holding
                                // items 300 wide moves the container 50 to the right.
                                gameObject.transform.localPosition = mOriginalPosition + new Vector3((mOriginalArea.x - lWidth) * 0.5f, 0, 0);
                            }
                            else
                            {
                                // Multi mode centers on the first-row width instead of the sum
                                // over all items.
                                gameObject.transform.localPosition = mOriginalPosition + new Vector3((mOriginalArea.x - __calculateMaxHorizontal()) * 0.5f, 0, 0);
                            }
                        }
                        else
                        {
                            gameObject.transform.localPosition = mOriginalPosition;
                        }

                        mBlocked = true;

                        __block();
                    }
                    else
                    {
                        gameObject.transform.localPosition = mOriginalPosition;

                        mBlocked = false;

                        __unblock();
                    }
                }
                break;

            // ------------ VERTICAL ---------------
            case eScrollType.E_VERTICAL:
                {
                    float lHeight = __calculateVertical();

                    if (lHeight < mOriginalArea.y)
                    {
                        if (mCenterWhenPossible)
                        {
                            if (mMulti == false)
                            {
                                // Shifts down by half the spare height: a 400 viewport holding
                                // items 300 tall gives an offset of -50.
                                gameObject.transform.localPosition = mOriginalPosition + new Vector3(0, (lHeight - mOriginalArea.y) * 0.5f, 0);
                            }
                            else
                            {
                                gameObject.transform.localPosition = mOriginalPosition + new Vector3(0, (__calculateMaxVertical() - mOriginalArea.y) * 0.5f, 0);
                            }
                        }
                        else
                        {
                            gameObject.transform.localPosition = mOriginalPosition;
                        }

                        mBlocked = true;

                        __block();
                    }
                    else
                    {
                        gameObject.transform.localPosition = mOriginalPosition;

                        mBlocked = false;

                        __unblock();
                    }
                }
                break;
        }
    }

    /***********************************
     * swapAndRemove
     ***********************************/
    public void swapAndRemove(GameObject _prev, GameObject _new, int _pos)
    {
        // Requires every listed item and _prev to carry IScreenMissionsItem, since slots are
        // matched by Mission.Group. Nothing happens if either object is null or no item was ever
        // added.
        if (_prev != null && _new != null && mObjects != null)
        {
            // calculate original position
            {
                int lPos = -1;
                for (int i = 0; i < mObjects.Count; ++i)
                {
                    // The first item whose group equals _prev's group gives the slot. _new copies
                    // its parent and local transform so it appears in place, and gets a
                    // CanvasGroup because __updateOpacity reads one on every item.
                    if (mObjects[i].GetComponent<IScreenMissionsItem>().Mission.Group == _prev.GetComponent<IScreenMissionsItem>().Mission.Group)
                    {
                        _new.transform.parent = mObjects[i].transform.parent;
                        _new.transform.localPosition = mObjects[i].transform.localPosition;
                        _new.transform.localRotation = mObjects[i].transform.localRotation;
                        _new.transform.localScale = mObjects[i].transform.localScale;
                        if(_new.GetComponent< CanvasGroup >() == null)
                        {
                            _new.AddComponent< CanvasGroup >();
                        }
                        lPos = i;
                        break;
                    }
                }

                // do the sweapping
                if (lPos != -1 && lPos != _pos)
                {
                    // The animation runs only when the matched slot differs from _pos; each tween
                    // lasts 0.25 s and is stepped in Update.
                    if (mSwapFXs == null)
                    {
                        mSwapFXs = new VisualFXManager();
                    }

                    // all the objects need to jump ONE position
                    for (int i = lPos + 1; i < _pos; ++i)
                    {
                        // Items after the old slot, up to _pos, each slide one slot back, and _new
                        // goes to the slot at _pos. Example: with old slot 1 and _pos 3, item 2
                        // moves to _prev's place, item 3 to item 2's, and _new to item 3's.
                        mSwapFXs.addMovement(mObjects[i + 1], 0.25f, 0, IEaseFunction.eType.E_LINEAL, false, false, mObjects[i].transform.localPosition, true, ICrono.eType.E_FIXED);
                    }

                    // the previous needs to be moved the most
                    mSwapFXs.addMovement(mObjects[lPos + 1], 0.25f, 0, IEaseFunction.eType.E_LINEAL, false, false, _prev.transform.localPosition, true, ICrono.eType.E_FIXED);

                    // ... and the last one needs to be move to the first position
                    mSwapFXs.addMovement(_new, 0.25f, 0, IEaseFunction.eType.E_LINEAL, false, false, mObjects[_pos].transform.localPosition, true, ICrono.eType.E_FIXED);
                }
            }

            // add/remove
            mObjects.Insert(_pos, _new);
            // _new was inserted at _pos before _prev is removed from the list.
            mObjects.Remove(_prev);
            // If _prev started a row or column, _new takes its place in the first row/column list.
            int lFirstIdx = mObjectsFirstRowColumn.IndexOf(_prev);
            if (lFirstIdx >= 0) mObjectsFirstRowColumn[lFirstIdx] = _new;

            // Destroyed at once rather than at the end of the frame.
            DestroyImmediate(_prev);
        }
    }

    /***********************************
     * add
     ***********************************/
    public void add(GameObject _go, bool _recalcSize = true)
    {
        // Null items are ignored, but the scroll reset and opacity refresh at the end still run.
        if (_go != null)
        {
            if (mObjects == null)
            {
                mObjects = new List<GameObject>();
            }

            if (mObjectsFirstRowColumn == null)
            {
                mObjectsFirstRowColumn = new List<GameObject>();
            }

            // Every item needs a CanvasGroup because __updateOpacity sets its alpha.
            if (_go.GetComponent<CanvasGroup>() == null)
            {
                _go.AddComponent<CanvasGroup>();
            }

            // Parented to the content without keeping world position, so the local coordinates set
            // below apply directly.
            _go.transform.SetParent(mGOBox.transform, false);

            switch (mScrollType)
            {
                case eScrollType.E_HORIZONTAL:
                    {
                        // By default the new item goes right after all existing items, measured
                        // from the content's left edge.
                        float lAccum = __calculateHorizontal();
                        float lHeightLevel = 0.0f;

                        // is 2 lines mode?
                        if (mMulti == true && mObjects.Count > 0)
                        {
                            GameObject lLast = mObjects[mObjects.Count - 1];

                            // Another item fits under the last one if the last one's distance from
                            // the top plus both heights stays below the viewport height. With
                            // heights of 100 in a 300-tall box, the second item gives 0 + 100 +
                            // 100 = 200 and stacks; the third gives 100 + 100 + 100 = 300 and
                            // starts a new column.
                            if (Mathf.Abs(lLast.transform.localPosition.y - mOriginalArea.y * 0.5f) + lLast.GetComponent<RectTransform>().sizeDelta.y * lLast.transform.localScale.y + _go.GetComponent<RectTransform>().sizeDelta.y * _go.transform.localScale.y < mOriginalArea.y)
                            {
                                // A stacked item goes just below the last one and reuses its x.
                                lHeightLevel = Mathf.Abs(lLast.transform.localPosition.y - mOriginalArea.y * 0.5f) + lLast.GetComponent<RectTransform>().sizeDelta.y * lLast.transform.localScale.y;
                                lAccum = lLast.transform.localPosition.x + mArea.x * 0.5f;
                            }
                            else
                            {
                                // A new column starts right of the last item, at the top, and is
                                // recorded as a first-row item.
                                mObjectsFirstRowColumn.Add(_go);
                                lAccum = lLast.transform.localPosition.x + mArea.x * 0.5f + lLast.GetComponent<RectTransform>().sizeDelta.x * lLast.transform.localScale.x;
                            }
                        }
                        // needs to be centered automatically?
                        else
                        {
                            if (mMulti == false)
                            {
                                // Single-row boxes center each item vertically: an area height of
                                // 200 and an item height of 120 give a level of 40 from the top.
                                lHeightLevel = (mArea.y - _go.GetComponent<RectTransform>().sizeDelta.y) * 0.5f;
                            }

                            mObjectsFirstRowColumn.Add(_go);
                        }

                        // The level and the accumulated length are distances from the top-left
                        // corner, turned here into coordinates around the content's center.
                        _go.transform.localPosition = new Vector3(lAccum - mArea.x * 0.5f, -lHeightLevel + mArea.y * 0.5f, 0);

                        // needs to be added to the size?
                        if (_recalcSize == true)
                        {
                            // When the item would overflow, the content width grows by the item's
                            // width: mArea.x 400, accum 350 and width 100 make mArea.x 500.
                            if (lAccum + _go.GetComponent<RectTransform>().sizeDelta.x * _go.transform.localScale.x > mArea.x)
                            {
                                mArea.x += _go.GetComponent<RectTransform>().sizeDelta.x * _go.transform.localScale.x;
                                mGOBox.GetComponent<RectTransform>().sizeDelta = mArea;
                            }
                        }
                    }
                    break;

                case eScrollType.E_VERTICAL:
                    {
                        // By default the new item goes below all existing rows; the first-column
                        // sum does not yet include it.
                        float lAccum = __calculateVertical();
                        float lWidthLevel = 0.0f;

                        // is 2 columns mode?
                        if (mMulti == true && mObjects.Count > 0)
                        {
                            GameObject lLast = mObjects[mObjects.Count - 1];

                            // Horizontal counterpart of the column test: another item fits in the
                            // last row if the last item's distance from the left edge plus both
                            // widths is less than the viewport width.
                            if (Mathf.Abs(lLast.transform.localPosition.x + mOriginalArea.x * 0.5f) + lLast.GetComponent<RectTransform>().sizeDelta.x * lLast.transform.localScale.x + _go.GetComponent<RectTransform>().sizeDelta.x * _go.transform.localScale.x < mOriginalArea.x)
                            {
                                lWidthLevel = Mathf.Abs(lLast.transform.localPosition.x + mOriginalArea.x * 0.5f) + lLast.GetComponent<RectTransform>().sizeDelta.x * lLast.transform.localScale.x;
                                _go.transform.localPosition = new Vector3(lWidthLevel - mArea.x * 0.5f, lLast.transform.localPosition.y, 0);
                            }
                            else
                            {
                                // A new row starts at the left edge, one item height below the
                                // last item, and is recorded as a first-column item.
                                mObjectsFirstRowColumn.Add(_go);
                                _go.transform.localPosition = new Vector3(lWidthLevel - mArea.x * 0.5f, lLast.transform.localPosition.y - lLast.GetComponent<RectTransform>().sizeDelta.y * lLast.transform.localScale.y, 0);
                            }
                        }
                        // needs to be centered automatically?
                        else
                        {
                            if (Multi == false)
                            {
                                // Single-column boxes center each item horizontally within the
                                // area width.
                                lWidthLevel = (mArea.x - _go.GetComponent<RectTransform>().sizeDelta.x) * 0.5f;
                            }

                            mObjectsFirstRowColumn.Add(_go);

                            _go.transform.localPosition = new Vector3(lWidthLevel - mArea.x * 0.5f, -lAccum + mArea.y * 0.5f, 0);
                        }

                        // needs to be added to the size?
                        if (_recalcSize == true)
                        {
                            // When the accumulated height plus this item exceeds the area, the
                            // height is set to exactly that sum; for example 300 + 100 against 350
                            // gives 400.
                            if (lAccum + _go.GetComponent<RectTransform>().sizeDelta.y * _go.transform.localScale.y > mArea.y)
                            {
                                mArea.y = lAccum + _go.GetComponent<RectTransform>().sizeDelta.y * _go.transform.localScale.y;
                                mGOBox.GetComponent<RectTransform>().sizeDelta = mArea;
                            }
                        }
                    }
                    break;
            }

            // Scrolling is enabled before the item is listed; __blockWhenNecessary then decides
            // the final state from the new total.
            __unblock();

            // Listed only after placement, because the position sums above must exclude the new
            // item.
            mObjects.Add(_go);

            // blockWhenNecessary
            __blockWhenNecessary();

            // adjust resources
            if (mUIImageModifier != null)
            {
                mUIImageModifier.AddToImageResources(_go);
            }
        }

        // The scroll goes back to the start on every call unless setPrecalculatedSize switched
        // this off.
        resetPosition();

        // update
        __updateOpacity();
    }

    /***********************************
     * clear
     ***********************************/
    public void clear()
    {
        // clear the first row/column
        if (mObjectsFirstRowColumn != null)
        {
            // The first-row list is cleared even when no items were ever added.
            mObjectsFirstRowColumn.Clear();
        }

        // remove all the registered objects
        if (mObjects != null)
        {
            // Both normalized positions go to 0, which for the vertical axis is the bottom of the
            // content; resetPosition uses 1 for the top instead.
            GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.0f;
            GetComponent<ScrollRect>().verticalNormalizedPosition = 0.0f;

            foreach (GameObject lGO in mObjects)
            {
                if (mUIImageModifier != null)
                {
                    mUIImageModifier.RemoveFromImageResources(lGO);
                }

                // Destroyed at once rather than at the end of the frame.
                DestroyImmediate(lGO);
            }

            mObjects.Clear();
            mArea = mOriginalArea;
            // The content rect returns to the viewport size.
            mGOBox.GetComponent<RectTransform>().sizeDelta = mArea;
        }

        // Both axes are disabled and the box is marked blocked until add() finds more content than
        // fits.
        GetComponent<ScrollRect>().horizontal = false;
        GetComponent<ScrollRect>().vertical = false;
        mBlocked = true;
        mNeedToUnblock = false;
    }

    /***********************************
     * getAt
     ***********************************/
    public GameObject getAt(int _pos)
    {
        // An index out of range, or any call before the first add, gives null.
        if(_pos >= 0 && mObjects != null && mObjects.Count > _pos)
        {
            return mObjects[_pos];
        }
        return null;
    }

    /***********************************
     * remove
     ***********************************/
    public void remove(GameObject _go)
    {
        // remove an object
        if (_go != null && mObjects != null)
        {
            // remove from resources (if necessary)
            if (mUIImageModifier != null)
            {
                // The image modifier is told to drop the object before list membership is checked.
                mUIImageModifier.RemoveFromImageResources(_go);
            }

            // Only listed items change sizes, trigger tweens or get destroyed.
            bool lExist = false;
            foreach (GameObject lGO in mObjects)
            {
                // it's the same?
                if (_go == lGO)
                {
                    lExist = true;
                    break;
                }
            }
            if (lExist == true)
            {
                switch (mScrollType)
                {
                    // ------------ HORIZONTAL ---------------
                    case eScrollType.E_HORIZONTAL:
                        {
                            // The content shrinks by the item's scaled size only while it is
                            // larger than the viewport.
                            if (mArea.x > mOriginalArea.x)
                            {
                                mArea.x -= _go.GetComponent<RectTransform>().sizeDelta.x * _go.transform.localScale.x;
                                mGOBox.GetComponent<RectTransform>().sizeDelta = mArea;
                            }
                        }
                        break;

                    // ------------ VERTICAL ---------------
                    case eScrollType.E_VERTICAL:
                        {
                            if (mArea.y > mOriginalArea.y)
                            {
                                mArea.y -= _go.GetComponent<RectTransform>().sizeDelta.y * _go.transform.localScale.y;
                                mGOBox.GetComponent<RectTransform>().sizeDelta = mArea;
                            }
                        }
                        break;
                }

                // move the objects with some fxs
                Vector3 lDiff = new Vector3();
                switch (mScrollType)
                {
                    // ------------ HORIZONTAL ---------------
                    case eScrollType.E_HORIZONTAL:
                        // Items after the removed one move by its scaled size: left by its width,
                        // or up by its height, since lDiff.y is negative and the offset applied is
                        // -lDiff.
                        lDiff.x = _go.GetComponent<RectTransform>().sizeDelta.x * _go.transform.localScale.x;
                        break;

                    // ------------ VERTICAL ---------------
                    case eScrollType.E_VERTICAL:
                        lDiff.y = -_go.GetComponent<RectTransform>().sizeDelta.y * _go.transform.localScale.y;
                        break;
                }

                foreach (GameObject lGO in mObjects)
                {
                    switch (mScrollType)
                    {
                        // ------------ HORIZONTAL ---------------
                        case eScrollType.E_HORIZONTAL:
                            {
                                // horizontal can only move the right hand-side elements
                                if (lGO.transform.localPosition.x > _go.transform.localPosition.x)
                                {
                                    if (mReleaseFXs == null)
                                    {
                                        mReleaseFXs = new VisualFXManager();
                                    }

                                    // 0.2 s offset tweens through the release manager, which
                                    // Update steps each frame. Removing a 100-wide item at x 0
                                    // slides every item with x above 0 left by 100.
                                    mReleaseFXs.addMovementOffset(lGO, 0.2f, 0, IEaseFunction.eType.E_ACCEL_BREAK, false, false, -lDiff, ICrono.eType.E_FIXED);
                                }
                            }
                            break;

                        // ------------ VERTICAL ---------------
                        case eScrollType.E_VERTICAL:
                            {
                                // vertical can only move the elements below
                                if (lGO.transform.localPosition.y < _go.transform.localPosition.y)
                                {
                                    if (mReleaseFXs == null)
                                    {
                                        mReleaseFXs = new VisualFXManager();
                                    }

                                    mReleaseFXs.addMovementOffset(lGO, 0.2f, 0, IEaseFunction.eType.E_ACCEL_BREAK, false, false, -lDiff, ICrono.eType.E_FIXED);
                                }
                            }
                            break;
                    }
                }
                // Removed from both lists; Destroy is deferred to the end of the frame.
                mObjects.Remove(_go);
                mObjectsFirstRowColumn.Remove(_go);
                Destroy(_go);
            }
        }
    }

    /***********************************
     * resetPosition
     ***********************************/
    public void resetPosition()
    {
        // Disabled for good after setPrecalculatedSize, so a content position chosen by the caller
        // survives later adds.
        if (mReadjustPosition == false)
        {
            return;
        }

        switch(mScrollType)
        {
            case eScrollType.E_HORIZONTAL:
                // 0 is the left end of horizontal content.
                this.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.0f;
                break;

            case eScrollType.E_VERTICAL:
                // 1 is the top end of vertical content.
                this.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;
                break;
        }
    }

    /***********************************
     * __block
     * blocks the scroll
     ***********************************/
    void __block()
    {
        // Only the configured axis is toggled; the other axis keeps whatever value it has.
        switch (mScrollType)
        {
            case eScrollType.E_HORIZONTAL:
                GetComponent<ScrollRect>().horizontal = false;
                break;

            case eScrollType.E_VERTICAL:
                GetComponent<ScrollRect>().vertical = false;
                break;
        }
    }

    /***********************************
     * __unblock
     * unblocks the scroll
     ***********************************/
    void __unblock()
    {
        switch (mScrollType)
        {
            case eScrollType.E_HORIZONTAL:
                GetComponent<ScrollRect>().horizontal = true;
                break;

            case eScrollType.E_VERTICAL:
                GetComponent<ScrollRect>().vertical = true;
                break;
        }
    }

    /***********************************
     * tintScrollBars
     ***********************************/
    public void tintScrollBars(Color _newColor)
    {
        if (mScrollBar != null)
        {
            // Recolors every active Image under the scrollbar object, the scrollbar's own Image
            // included.
            Image[] lImages = mScrollBar.GetComponentsInChildren<Image>();
            foreach (Image lImage in lImages)
            {
                lImage.color = _newColor;
            }
        }
    }

    /***********************************
     * resizeScrollBars
     ***********************************/
    public void resizeScrollBars(float _newSize)
    {
        if (mScrollBar != null)
        {
            // sizeDelta.y is the bar thickness for both orientations, since create puts the bar's
            // length in sizeDelta.x.
            mScrollBar.GetComponent<RectTransform>().sizeDelta = new Vector2(mScrollBar.GetComponent<RectTransform>().sizeDelta.x, _newSize);
            switch (mScrollType)
            {
                case eScrollType.E_HORIZONTAL:
                    // Same placement as in create: the horizontal bar is raised from the bottom
                    // edge by its thickness, and the vertical bar is moved in from the right edge
                    // by it.
                    mScrollBar.transform.localPosition = new Vector3(0, -mOriginalArea.y * 0.5f + mScrollBar.GetComponent<RectTransform>().sizeDelta.y, 0);
                    break;

                case eScrollType.E_VERTICAL:
                    mScrollBar.transform.localPosition = new Vector3(mOriginalArea.x * 0.5f - mScrollBar.GetComponent<RectTransform>().sizeDelta.y, 0, 0);
                    break;
            }
        }
    }

    /***********************************
     * create
     * creates the box with a scroll
     ***********************************/
    public static GameObject create(bool _multi, bool _centerWhenPossible, bool _createScrollBar, GameObject _searchParent, GameObject _parent, string _limitsName, eScrollType _scrollType, bool _canPickElements = false, int _levelsUpToCloneChild = 0)
    {
        // get the start and end transforms
        Transform[] lTransforms = _searchParent.GetComponentsInChildren<Transform>();
        // Start is read as the top-left corner and End as the bottom-right corner of the box; both
        // are searched among the active transforms under _searchParent, itself included.
        GameObject lStart = null;
        GameObject lEnd = null;
        foreach (Transform lTransform in lTransforms)
        {
            // is the "_limitsName"+"Start" game object?
            if (lTransform.name == _limitsName + "Start")
            {
                lStart = lTransform.gameObject;
            }
            // is the "_limitsName"+"End" game object?
            else if (lTransform.name == _limitsName + "End")
            {
                lEnd = lTransform.gameObject;
            }

            // The search stops once both markers are found; until then, a later object with a
            // marker name replaces an earlier one.
            if (lStart != null && lEnd != null)
            {
                break;
            }
        }

        // create the scroll box if all right
        if (lStart != null && lEnd != null)
        {
            // calculate the size
            Vector2 lSize = new Vector2(
                lEnd.transform.localPosition.x - lStart.transform.localPosition.x,
                lStart.transform.localPosition.y - lEnd.transform.localPosition.y);

            // create the component
            GameObject lResult = new GameObject();
            // The markers' local positions are compared directly, as coordinates in one space:
            // Start at (-200, 100) and End at (200, -100) give a size of 400 by 200.
            lResult.AddComponent<ScrollRect>();
            lResult.AddComponent<CanvasGroup>();
            lResult.AddComponent<CanvasRenderer>();
            lResult.GetComponent<RectTransform>().sizeDelta = lSize;

            // add the alfa mask to scroll container
            lResult.AddComponent<Image>();
            // Color with alpha 4/255, so the image is almost invisible; setMask may later replace
            // it.
            lResult.GetComponent<Image>().color = new Color(0, 0, 0, 4f/255f);

            // stop scrolling
            lResult.GetComponent<ScrollRect>().horizontal = false;
            lResult.GetComponent<ScrollRect>().vertical = false;

            // create all the stuff
            GameObject lScrollBar = null;
            // Both axes start disabled; add() enables the configured axis only when the items
            // outgrow the viewport.
            switch (_scrollType)
            {
                // ------------ HORIZONTAL ---------------
                case eScrollType.E_HORIZONTAL:
                    if (_createScrollBar == true)
                    {
                        // create the scroll bar if we want one
                        lScrollBar = Instantiate((GameObject)Resources.Load("UI/Prefabs/Form/ScrollbarHorizontal"));
                        // The bar is hooked into the ScrollRect and stretched to the box width;
                        // its thickness keeps the prefab value.
                        lResult.GetComponent<ScrollRect>().horizontalScrollbar = lScrollBar.GetComponent<Scrollbar>();
                        lScrollBar.GetComponent<RectTransform>().sizeDelta = new Vector2(lSize.x, lScrollBar.GetComponent<RectTransform>().sizeDelta.y);
                        lScrollBar.transform.localScale = Vector3.one;
                    }
                    lResult.GetComponent<ScrollRect>().horizontal = false;
                    break;

                // ------------ VERTICAL ---------------
                case eScrollType.E_VERTICAL:
                    if (_createScrollBar == true)
                    {
                        // create the scroll bar if we want one
                        lScrollBar = Instantiate((GameObject)Resources.Load("UI/Prefabs/Form/ScrollbarVertical"));
                        // The vertical bar's length also goes into sizeDelta.x and is set to the
                        // box height.
                        lResult.GetComponent<ScrollRect>().verticalScrollbar = lScrollBar.GetComponent<Scrollbar>();
                        lScrollBar.GetComponent<RectTransform>().sizeDelta = new Vector2(lSize.y, lScrollBar.GetComponent<RectTransform>().sizeDelta.y);
                        lScrollBar.transform.localScale = Vector3.one;
                    }
                    lResult.GetComponent<ScrollRect>().vertical = false;
                    break;
            }

            // First placed under Start's parent so the marker coordinates apply, then centered on
            // the marker rectangle: Start at (-200, 100) with a size of 400 by 200 gives (0, 0).
            lResult.transform.SetParent(lStart.transform.parent, false);
            lResult.transform.localPosition = lStart.transform.localPosition + new Vector3(lSize.x * 0.5f, -lSize.y * 0.5f, 0);

            // is _parent different from _searchParent?
            if (_parent != _searchParent)
            {
                // Reparenting without keeping world position reuses the same local coordinates in
                // _parent's space.
                lResult.transform.SetParent(_parent.transform, false);
            }

            // create the content object
            GameObject lSC = new GameObject();
            // The name matters: configure finds the content child by exactly this name.
            lSC.name = "Content";
            lSC.transform.SetParent(lResult.transform, false);
            lSC.AddComponent<RectTransform>();
            lSC.GetComponent<RectTransform>().sizeDelta = lSize;

            // this is for the scrollbar gizmo
            if (lScrollBar != null)
            {
                switch (_scrollType)
                {
                    // ------------ HORIZONTAL ---------------
                    case eScrollType.E_HORIZONTAL:
                        // The bar is placed inside the container, raised from the bottom edge by
                        // its thickness.
                        lScrollBar.transform.SetParent(lResult.transform, false);
                        lScrollBar.transform.localPosition = new Vector3(0, -lSize.y * 0.5f + lScrollBar.GetComponent<RectTransform>().sizeDelta.y, 0);
                        break;

                    // ------------ VERTICAL ---------------
                    case eScrollType.E_VERTICAL:
                        lScrollBar.transform.SetParent(lResult.transform, false);
                        lScrollBar.transform.localPosition = new Vector3(lSize.x * 0.5f - lScrollBar.GetComponent<RectTransform>().sizeDelta.y, 0, 0);
                        break;
                }
            }

            // configure the scroll box object and gets its scroll box
            ScrollBox lScollBox = lResult.AddComponent<ScrollBox>();
            // configure runs only after the content child and the scrollbar are children of the
            // container, since it finds them by name and hides the scrollbar.
            lResult.GetComponent<ScrollBox>().configure(_multi, _centerWhenPossible, lSize, lScrollBar, _scrollType, _canPickElements, _levelsUpToCloneChild);

            // set him as content
            lResult.GetComponent<ScrollRect>().content = lSC.GetComponent<RectTransform>();

            // set him before in the position
            // this is because the position is relative
            lResult.transform.SetSiblingIndex(lStart.transform.GetSiblingIndex() + 1);

            // add the image modifier stencil
            lScollBox.mUIImageModifier = lResult.AddComponent<UIImageModifierStencil>();

            // that's it
            return lResult;
        }

        // Returns null when either marker is missing; nothing is created in that case.
        return null;
    }

    /// <summary>
    /// Forwards translate() to each listed item that has an IScrollBoxItem component; null or
    /// destroyed entries fail the null check and are skipped.
    /// </summary>
    public void translate()
    {
        if (mObjects != null)
        {
            foreach (GameObject lGO in mObjects)
            {
                if (lGO != null && lGO.GetComponent<IScrollBoxItem>() != null)
                {
                    lGO.GetComponent<IScrollBoxItem>().translate();
                }
            }
        }
    }

    public void setPrecalculatedSize(Vector2 _changeSize, Vector2 _newPos)
    {
        // A positive component of _changeSize is used as given; zero or negative keeps the
        // content's current size on that axis.
        Vector2 lCalculatedSize = new Vector2(_changeSize.x>0.0f?_changeSize.x: mGOBox.GetComponent<RectTransform>().sizeDelta.x, _changeSize.y > 0.0f ? _changeSize.y : mGOBox.GetComponent<RectTransform>().sizeDelta.y);

        // Precalculated size can't be lower than the original
        lCalculatedSize.x = Math.Max(lCalculatedSize.x, mArea.x);
        lCalculatedSize.y = Math.Max(lCalculatedSize.y, mArea.y);
        // The area never shrinks: with a content size of 400 by 300, a request of (0, 900) gives
        // 400 by 900.
        mArea = lCalculatedSize;

        mGOBox.GetComponent<RectTransform>().sizeDelta = mArea;

        // fix position
        if (mArea.x > mOriginalArea.x && mScrollType == eScrollType.E_HORIZONTAL)
        {
            // The content moves to _newPos only when it is now larger than the viewport along the
            // scroll axis; otherwise it sits at zero.
            mGOBox.GetComponent<RectTransform>().localPosition = _newPos;
        }
        else if (mArea.y > mOriginalArea.y && mScrollType == eScrollType.E_VERTICAL)
        {
            mGOBox.GetComponent<RectTransform>().localPosition = _newPos;
        }
        else
        {
            mGOBox.GetComponent<RectTransform>().localPosition = Vector2.zero;
        }

        // From now on resetPosition does nothing, so later calls to add() keep the scroll position
        // chosen here.
        mReadjustPosition = false;
    }

}
