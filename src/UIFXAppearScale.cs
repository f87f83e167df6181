#region HEADERS

using UnityEngine;

#endregion

/////////////////////////////////////////////////////////////////////////
//////////////////////////// UIFXAPPEARSCALE ////////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXAppearScale : IUIFXAppear
{
    #region API METHODS
    public override void execute()
    {
        mFXs = new VisualFXManager();
        UIFXHelper.applyScale(ref mFXs, gameObject, true, Time, Ease, Delay);
        // Steps the effect once right away so the first frame shows it at scale zero, not the
        // final scale.
        mFXs.update(); // Avoid to see the final state of the object at the begining
    }
    #endregion
}
