/*
 * Forwards ScrollRect drag events to optional callbacks and can glide the scroll view to a target
 * normalized position. Setting TargetHorizontalPosition or TargetVerticalPosition to 0 or more
 * starts a glide that Update advances at mSnapSpeed. Update clears the target once the glide
 * arrives. A negative value means no glide, and starting a drag cancels any glide in progress. A
 * ScrollRect is expected on the same object, since Update uses it whenever a target is set.
 * configure supplies the speed and callbacks, and any callback may be null.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollEvents : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    //--------------------------------------------------------------------------------//
    private Action<PointerEventData> mBeginDragCallback;
    private Action<PointerEventData> mDragCallback;
    private Action<PointerEventData> mEndDragCallback;
    //--------------------------------------------------------------------------------//
    private ScrollRect                  mScrollRect;
    //--------------------------------------------------------------------------------//
    private float                       mSnapSpeed;
    /// <summary>
    /// -1 is the "no target" marker; any negative value set through the properties acts the same
    /// way.
    /// </summary>
    private float                       mTargetHorizontalPosition = -1;
    private float                       mTargetVerticalPosition = -1;
    //--------------------------------------------------------------------------------//
    public float TargetHorizontalPosition
    {
        set { mTargetHorizontalPosition = value; }
    }
    //--------------------------------------------------------------------------------//
    public float TargetVerticalPosition
    {
        set { mTargetVerticalPosition = value; }
    }
    //------------------------------------------------------------------------//
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Cancelled so the glide does not fight the user's drag.
        mTargetVerticalPosition = -1;
        mTargetHorizontalPosition = -1;

        if (mBeginDragCallback != null)
        {
            mBeginDragCallback(eventData);
        }
    }
    //------------------------------------------------------------------------//
    public void OnDrag(PointerEventData eventData)
    {
        if (mDragCallback != null)
        {
            mDragCallback(eventData);
        }
    }
    //------------------------------------------------------------------------//
    public void OnEndDrag(PointerEventData eventData)
    {
        if (mEndDragCallback != null)
        {
            mEndDragCallback(eventData);
        }
    }
    //--------------------------------------------------------------------------------//
    private void Awake()
    {
        mScrollRect = GetComponent<ScrollRect>();
    }
    //--------------------------------------------------------------------------------//
    public void configure(float _snapSpeed,
        Action<PointerEventData> _beginDragCallback,
        Action<PointerEventData> _dragCallback,
        Action<PointerEventData> _endDragCallback)
    {
        mSnapSpeed = _snapSpeed;

        mBeginDragCallback = _beginDragCallback;
        mDragCallback = _dragCallback;
        mEndDragCallback = _endDragCallback;
    }
    //--------------------------------------------------------------------------------//
    private void Update()
    {
        if (mTargetHorizontalPosition >= 0)
        {
            // mSnapSpeed is in normalized units per second; example: speed 2 at 0.016 s per frame
            // moves 0.032 of the content each frame.
            mScrollRect.horizontalNormalizedPosition = Mathf.MoveTowards(
                mScrollRect.horizontalNormalizedPosition,
                mTargetHorizontalPosition,
                Time.deltaTime * mSnapSpeed);

            // Once close enough, it snaps exactly onto the target and clears it, so the glide
            // stops.
            if (Mathf.Approximately(mScrollRect.horizontalNormalizedPosition, mTargetHorizontalPosition))
            {
                mScrollRect.horizontalNormalizedPosition = mTargetHorizontalPosition;
                mTargetHorizontalPosition = -1;
            }
        }

        if (mTargetVerticalPosition >= 0)
        {
            mScrollRect.verticalNormalizedPosition = Mathf.MoveTowards(
                mScrollRect.verticalNormalizedPosition,
                mTargetVerticalPosition,
                Time.deltaTime * mSnapSpeed);

            if (Mathf.Approximately(mScrollRect.verticalNormalizedPosition, mTargetVerticalPosition))
            {
                mScrollRect.verticalNormalizedPosition = mTargetVerticalPosition;
                mTargetVerticalPosition = -1;
            }
        }
    }
    //--------------------------------------------------------------------------------//
}
