/*
 * Turns a target GameObject in response to presses and drags on this component's own GameObject,
 * and keeps it moving afterwards with decaying inertia, slot snapping or a looping auto-rotation
 * tween. configure must be called first; until it gives a non-null target, Update rotates nothing.
 * Each frame Update either follows the drag or runs the selected inertia mode, then advances any
 * tween or snap effect. All paths write mCurrentRotationX and mCurrentRotationY, and Rotate
 * rebuilds the transform from them. mMoving, mFXs and mVFXs are shared between the drag, inertia
 * and tween paths, and a new press clears all of them.
 */
using UnityEngine;

public class TactileController : MonoBehaviour
{
    public enum eInertiaType
    {
        E_DEFAULT_INERTIA,
        E_SLOTS_INERTIA
    }

    private bool mAllowRotateX;

    private bool mAllowRotateY;

    private Vector3 mTouchedPosition = Vector3.zero;

    private Vector3 mRotated = Vector3.zero;

    private float mAutoRotateX;

    private bool mAutorotateBlocked;

    private Vector3 mMouseLastPosition = Vector3.zero;

    private Vector3 mMouseSpeed = Vector3.zero;

    private MathUtils.Tween mFXs;

    private VisualFXManager mVFXs;

    private bool mEnabled = true;

    private bool mStopped = true;

    private GameObject mGO;

    private float mInitialRotationX;

    private float mInitialRotationY;

    private float mCurrentRotationX;

    private float mCurrentRotationY;

    /// <summary>
    /// Scales horizontal drag and horizontal speed: 1 by default, 0.1 in slot mode.
    /// </summary>
    private float mMultiplier = 1f;

    private bool mMoving;

    /// <summary>
    /// Whole turns away from the drag-start angle, counted during default inertia.
    /// </summary>
    private int mRotations;

    private float mPreviousRotY;

    private eInertiaType mIntertiaType;

    private int mSlots;

    public bool Moving
    {
        get
        {
            return mMoving;
        }
    }

    public bool IsDizzy
    {
        get
        {
            // mRotations is an int, so this is true from 4 whole turns upward.
            return mRotations > 3f && mGO != null;
        }
    }

    public bool HasIntertia
    {
        get
        {
            // True while mouse button 0 is up and the speed on either axis is above 1.
            return !Input.GetMouseButton(0) && (Mathf.Abs(mMouseSpeed.x) > 1f || Mathf.Abs(mMouseSpeed.y) > 1f);
        }
    }

    public bool IsStopped
    {
        get
        {
            return mStopped;
        }
    }

    public bool Enabled
    {
        set
        {
            mEnabled = value;
            // Disabling cancels any drag. Enabling restarts the auto-rotation tween from the
            // current Y angle.
            if (!value)
            {
                mMoving = false;
            }
            else if (mAutoRotateX != 0f)
            {
                mFXs = MathUtils.GetTween(mCurrentRotationY, mCurrentRotationY + 360f, mAutoRotateX, true, IEaseFunction.eType.E_LINEAL);
            }
        }
    }

    public bool AutoRotationBlocked
    {
        set
        {
            // Blocking drops any tween in progress, including one started by front or back45.
            if (!value)
            {
                if (mAutoRotateX != 0f)
                {
                    mFXs = MathUtils.GetTween(mCurrentRotationY, mCurrentRotationY + 360f, mAutoRotateX, true, IEaseFunction.eType.E_LINEAL);
                }
            }
            else
            {
                mFXs = null;
            }

            mAutorotateBlocked = value;
        }
    }

    public void configure(GameObject _go, bool _allowX, bool _allowY, float _autoRotateX, float _initialYAngle = 0f)
    {
        if (_go == null)
        {
            return;
        }

        mGO = _go;
        mAllowRotateX = _allowX;
        mAllowRotateY = _allowY;
        // The stored value is twice the argument and is passed as the tween's third argument.
        // Testing the argument here is the same as testing the stored value against zero.
        mAutoRotateX = _autoRotateX * 2f;
        mCurrentRotationY = _initialYAngle;
        if (_autoRotateX != 0f)
        {
            mFXs = MathUtils.GetTween(mCurrentRotationY, mCurrentRotationY + 360f, mAutoRotateX, true, IEaseFunction.eType.E_LINEAL);
        }
    }

    public void setRotation(Vector3 _eulerAngles)
    {
        // Takes effect only on a target that neither the user nor auto-rotation can turn. The
        // transform changes only when Rotate next runs.
        if (mGO != null && !mAllowRotateX && !mAllowRotateY && mAutoRotateX == 0f)
        {
            mCurrentRotationX = _eulerAngles.x;
            mCurrentRotationY = _eulerAngles.y;
        }
    }

    public void front()
    {
        // Linear tween from the current Y angle to 180, with false where the auto-rotation tween
        // passes true.
        mFXs = MathUtils.GetTween(mCurrentRotationY, 180f, 0.1f, false, IEaseFunction.eType.E_LINEAL);
    }

    public void back45()
    {
        mFXs = MathUtils.GetTween(mCurrentRotationY, 45f, 0.1f, false, IEaseFunction.eType.E_LINEAL);
    }

    /// <summary>
    /// Under default inertia, the next frame with no tween then takes the stopping branch.
    /// </summary>
    public void stop()
    {
        mMouseSpeed = Vector3.zero;
        mStopped = true;
        mRotations = 0;
    }

    public void setIntertiaToSlots(int _slots)
    {
        if (_slots > 0)
        {
            mIntertiaType = eInertiaType.E_SLOTS_INERTIA;
            mSlots = _slots;
            // Any positive count is accepted, so the slot angle in Update never divides by zero.
            mMultiplier = 0.1f;
        }
    }

    public void setInertiaToDefault()
    {
        mIntertiaType = eInertiaType.E_DEFAULT_INERTIA;
        mSlots = 0;
        mMultiplier = 1f;
    }

    private void Update()
    {
        if (!mEnabled)
        {
            return;
        }

        if (mGO != null)
        {
            if (!mMoving)
            {
                if (UIUtils.hasPressed())
                {
                    GameObject touchedUIGO = UIUtils.getTouchedUIGO();
                    // Only a press on this component's own GameObject starts a drag. The starting
                    // angles are captured so that drag offsets are measured from them.
                    if (touchedUIGO == base.gameObject)
                    {
                        mTouchedPosition = Input.mousePosition;
                        mMoving = true;
                        mFXs = null;
                        mVFXs = null;
                        mRotations = 0;
                        mInitialRotationX = mCurrentRotationX;
                        mInitialRotationY = mCurrentRotationY;
                        mRotated = mGO.transform.localEulerAngles;
                        mMouseLastPosition = Input.mousePosition;
                    }
                }
            }
            else if (UIUtils.hasReleased())
            {
                mMoving = false;
            }
        }

        if (mMoving)
        {
            // Per-frame mouse delta, kept as the inertia speed once the button is released.
            mMouseSpeed = Input.mousePosition - mMouseLastPosition;
            mMouseSpeed.x *= mMultiplier;
            mMouseLastPosition = Input.mousePosition;
            float rotationX = mInitialRotationX;
            float rotationY = mInitialRotationY;
            if (mAllowRotateX)
            {
                // The angle is absolute from the press point, not accumulated. Touching at x=500
                // and moving to x=400 gives the initial Y plus 100, or plus 10 in slot mode.
                rotationY += (mTouchedPosition.x - Input.mousePosition.x) * mMultiplier;
            }

            if (mAllowRotateY)
            {
                rotationX += Input.mousePosition.y - mTouchedPosition.y;
            }

            // Pitch stays within -80 to 0 degrees.
            rotationX = Mathf.Max(-80f, rotationX);
            rotationX = Mathf.Min(0f, rotationX);
            mCurrentRotationX = rotationX;
            mCurrentRotationY = rotationY;
            Rotate();
            mStopped = false;
        }
        else
        {
            switch (mIntertiaType)
            {
                case eInertiaType.E_DEFAULT_INERTIA:
                    // Speed decays by 0.95 each frame, so a speed of 20 falls below 1 after 59
                    // frames. Then, if no tween is running, the motion stops and auto-rotation
                    // restarts unless it is blocked.
                    if (Mathf.Abs(mMouseSpeed.x) < 1f && Mathf.Abs(mMouseSpeed.y) < 1f)
                    {
                        if (mFXs == null)
                        {
                            mMouseSpeed = Vector3.zero;
                            mStopped = true;
                            mRotations = 0;
                            if (mAutoRotateX != 0f && !mAutorotateBlocked)
                            {
                                mFXs = MathUtils.GetTween(mCurrentRotationY, mCurrentRotationY + 360f, mAutoRotateX, true, IEaseFunction.eType.E_LINEAL);
                            }
                        }
                    }
                    else
                    {
                        float rotationX = mCurrentRotationX;
                        float rotationY = mCurrentRotationY;
                        if (mAllowRotateX)
                        {
                            rotationY -= mMouseSpeed.x;
                        }

                        if (mAllowRotateY)
                        {
                            rotationX += mMouseSpeed.y;
                        }

                        if (mMouseSpeed.x > 0f)
                        {
                            if (mCurrentRotationY < mInitialRotationY)
                            {
                                // Whole turns use integer division. A difference of -750 degrees
                                // gives 750 / 360 = 2.
                                mRotations = -(int)(mCurrentRotationY - mInitialRotationY) / 360;
                            }
                        }
                        else if (mCurrentRotationY > mInitialRotationY)
                        {
                            mRotations = (int)(mCurrentRotationY - mInitialRotationY) / 360;
                        }

                        mMouseSpeed *= 0.95f;
                        mRotated = mGO.transform.localEulerAngles;
                        rotationX = Mathf.Max(-80f, rotationX);
                        rotationX = Mathf.Min(0f, rotationX);
                        mCurrentRotationX = rotationX;
                        mCurrentRotationY = rotationY;
                        Rotate();
                    }

                    break;
                case eInertiaType.E_SLOTS_INERTIA:
                    // The snap is set up once per release, because mVFXs is cleared only by a new
                    // press.
                    if (mVFXs == null)
                    {
                        Vector3 localEulerAngles = mGO.transform.localEulerAngles;
                        // Brings Y into 0 to 360 before the slot index is computed.
                        while (localEulerAngles.y > 360f)
                        {
                            localEulerAngles.y -= 360f;
                        }

                        while (localEulerAngles.y < 0f)
                        {
                            localEulerAngles.y += 360f;
                        }

                        mGO.transform.localEulerAngles = localEulerAngles;
                        float slotAngle = 360f / (float)mSlots;
                        int slotIndex = (int)(localEulerAngles.y / slotAngle);
                        // Slot bounds around the current angle: with 4 slots (90 degrees each) and
                        // y = 100, slotIndex = 1, lowerBound = 45 and upperBound = 135.
                        float lowerBound = (float)slotIndex * slotAngle - slotAngle * 0.5f;
                        float upperBound = (float)slotIndex * slotAngle + slotAngle * 0.5f;
                        mVFXs = new VisualFXManager();
                        // The upper bound wins whenever it is within half a slot. For y = 100 with
                        // 4 slots, |135 - 100| = 35 < 45, so the snap goes to 135.
                        if (Mathf.Abs(upperBound - localEulerAngles.y) < slotAngle * 0.5f)
                        {
                            mVFXs.addRotation(mGO, 0.2f, 0f, IEaseFunction.eType.E_LINEAL, false, false, localEulerAngles, new Vector3(0f, upperBound, 0f), true, ICrono.eType.E_FIXED);
                        }
                        else if (Mathf.Abs(localEulerAngles.y - lowerBound) < slotAngle * 0.5f)
                        {
                            mVFXs.addRotation(mGO, 0.2f, 0f, IEaseFunction.eType.E_LINEAL, false, false, localEulerAngles, new Vector3(0f, lowerBound, 0f), true, ICrono.eType.E_FIXED);
                        }
                    }

                    break;
            }
        }

        // Tweens advance only when auto-rotation is configured. The tween value then drives Y.
        if (mAutoRotateX != 0f && mFXs != null)
        {
            mFXs.Update();
            mCurrentRotationY = mFXs.Get();
            Rotate();
            // A finished front or back45 tween is dropped, so the stop above can complete.
            if (mFXs.IsFinished())
            {
                mFXs = null;
            }
        }

        if (mVFXs != null)
        {
            mVFXs.update();
            // Reads the snapped angle back, so the next drag or tween starts from it.
            mCurrentRotationY = mGO.transform.localEulerAngles.y;
        }
    }

    private void Rotate()
    {
        if (mGO != null)
        {
            // Rebuilds the rotation from scratch each call: pitch about local X first, then yaw
            // about the pitched local up axis.
            mGO.transform.rotation = Quaternion.identity;
            mGO.transform.Rotate(Vector3.right, mCurrentRotationX);
            mGO.transform.Rotate(Vector3.up, mCurrentRotationY);
            mPreviousRotY = mCurrentRotationY;
        }
    }
}
