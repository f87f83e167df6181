/*
 * Spins this object away around one axis, picked by the FX flags, or at random when only the
 * Random flag is set. Unlike the appear version, the rotation is not snapped first: each variant
 * turns backward from the current angles, by three quarter turns for X and Y and by a full turn
 * for Z.
 */
#region HEADERS

using UnityEngine;

#endregion

/////////////////////////////////////////////////////////////////////////
//////////////////////////// UIFXDISAPPEARROTATE ////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXDisappearRotate : IUIFXDisappear
{
    #region ENUMS
    /// <summary>
    /// Values are single bits, so a stored value can combine several; execute tests them in
    /// declaration order and the first set bit wins.
    /// </summary>
    public enum eRotateFX : int
    {
        CounterClockWiseX = (1 << 0),
        ClockWiseX = (1 << 1),
        CounterClockWiseY = (1 << 2),
        ClockWiseY = (1 << 3),
        CounterClockWiseZ = (1 << 4),
        ClockWiseZ = (1 << 5),
        Random = (1 << 6),
    }
    #endregion

    #region DATA MEMBERS
    [SerializeField]
    private eRotateFX FX = eRotateFX.CounterClockWiseX;
    #endregion

    #region API METHODS
    /// <summary>
    /// If no bit is set, the new manager is left empty and nothing animates.
    /// </summary>
    public override void execute()
    {
        mFXs = new VisualFXManager();
        if ((FX & eRotateFX.CounterClockWiseX) != 0)
        {
            UIFXHelper.applyRotatePlusX(ref mFXs, gameObject, false, Time, Ease, Delay);
        }
        else if ((FX & eRotateFX.ClockWiseX) != 0)
        {
            UIFXHelper.applyRotateMinusX(ref mFXs, gameObject, false, Time, Ease, Delay);
        }
        else if ((FX & eRotateFX.CounterClockWiseY) != 0)
        {
            UIFXHelper.applyRotatePlusY(ref mFXs, gameObject, false, Time, Ease, Delay);
        }
        else if ((FX & eRotateFX.ClockWiseY) != 0)
        {
            UIFXHelper.applyRotateMinusY(ref mFXs, gameObject, false, Time, Ease, Delay);
        }
        else if ((FX & eRotateFX.CounterClockWiseZ) != 0)
        {
            UIFXHelper.applyRotatePlusZ(ref mFXs, gameObject, false, Time, Ease, Delay);
        }
        else if ((FX & eRotateFX.ClockWiseZ) != 0)
        {
            UIFXHelper.applyRotateMinusZ(ref mFXs, gameObject, false, Time, Ease, Delay);
        }
        else if ((FX & eRotateFX.Random) != 0)
        {
            // With integer arguments the upper bound is excluded: type is 0–2 and clockwise is
            // 0–1.
            int type = Random.Range(0, 3);
            int clockwise = Random.Range(0,2);
            if (type == 0)
            {
                if (clockwise == 0)
                {
                    UIFXHelper.applyRotatePlusX(ref mFXs, gameObject, false, Time, Ease, Delay);
                }
                else if (clockwise == 1)
                {
                    UIFXHelper.applyRotateMinusX(ref mFXs, gameObject, false, Time, Ease, Delay);
                }
            }
            else if (type == 1)
            {
                if (clockwise == 0)
                {
                    UIFXHelper.applyRotatePlusY(ref mFXs, gameObject, false, Time, Ease, Delay);
                }
                else if (clockwise == 1)
                {
                    UIFXHelper.applyRotateMinusY(ref mFXs, gameObject, false, Time, Ease, Delay);
                }
            }
            else if (type == 2)
            {
                if (clockwise == 0)
                {
                    UIFXHelper.applyRotatePlusZ(ref mFXs, gameObject, false, Time, Ease, Delay);
                }
                else if (clockwise == 1)
                {
                    UIFXHelper.applyRotateMinusZ(ref mFXs, gameObject, false, Time, Ease, Delay);
                }
            }
        }
    }
    #endregion
}
