/*
 * Slides this object into its current position from an offset given as fractions of the screen
 * size. For example, X = 0.25 on a 1920-pixel-wide screen starts it 480 pixels to the left.
 */
#region HEADERS

using System;
using UnityEngine;

#endregion

/////////////////////////////////////////////////////////////////////////
/////////////////////////// UIFXAPPEARMOVE //////////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXAppearMove : IUIFXAppear
{
    #region DATA MEMBERS
    [SerializeField, Range(-1.0f, 1.0f)]
    private float X;
    [SerializeField, Range(-1.0f, 1.0f)]
    private float Y;
    #endregion

    #region API METHODS
    /// <summary>
    /// The helper moves the object back by the offset before queuing the move, so it appears to
    /// arrive at where it was placed.
    /// </summary>
    public override void execute()
    {
        mFXs = new VisualFXManager();
        UIFXHelper.applyMove(ref mFXs, gameObject, true, Time, Ease, Delay, X, Y);
    }
    #endregion
}
