/*
 * Moves this object to a Y coordinate when the matching trigger arrives, through applyMoveToY. To
 * is multiplied by the scales of all ancestors, and Local chooses between local and world
 * coordinates.
 */
#region HEADERS

using UnityEngine;

#endregion

/////////////////////////////////////////////////////////////////////////
///////////////////////////// UIFXMOVEMENTTOY ///////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXMovementToY : IUIFXTrigger
{
    #region DATA MEMBERS
    /// <summary>
    /// Target Y before ancestor scaling.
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
            UIFXHelper.applyMoveToY(ref mFXs, gameObject, Time, Ease, Delay, To, Local);            
                  
        }
    }
    #endregion
}
