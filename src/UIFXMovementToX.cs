/*
 * Moves this object to an X coordinate when the matching trigger arrives, through applyMoveToX. To
 * is multiplied by the scales of all ancestors, and Local chooses between local and world
 * coordinates.
 */
#region HEADERS

using UnityEngine;

#endregion

/////////////////////////////////////////////////////////////////////////
///////////////////////////// UIFXMOVEMENTTOX ///////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXMovementToX : IUIFXTrigger
{
    #region DATA MEMBERS
    /// <summary>
    /// Target X before ancestor scaling.
    /// </summary>
    [SerializeField, Range(-2048.0f, 2048.0f)]
    public float To;
    [SerializeField]
    private bool Local = false;
    [SerializeField]
    private IEaseFunction.eType Ease = IEaseFunction.eType.E_LINEAL;
    #endregion

    #region API METHODS
    /// <summary>
    /// Each match starts a new manager; a non-positive Time adds nothing.
    /// </summary>
    public override void execute(string _trigger = "")
    {
        if (_trigger == Trigger)
        {
            mFXs = new VisualFXManager();
            UIFXHelper.applyMoveToX(ref mFXs, gameObject, Time, Ease, Delay, To, Local);

        }
    }
    #endregion
}
