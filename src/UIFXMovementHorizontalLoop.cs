/*
 * Moves this object sideways by X units and, in Update, wraps it to the opposite side once it has
 * gone past the reference width. After each wrap the Y is set near the height recorded at execute,
 * so repeated passes vary slightly. execute must run before Update can use mFXs.
 */
#region HEADERS
using UnityEngine;
using System;
#endregion

/////////////////////////////////////////////////////////////////////////
///////////////////////////// UIFXMovementHorizontalLoop ////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXMovementHorizontalLoop : IUIFXTrigger
{
    #region DATA MEMBERS
    /// <summary>
    /// Horizontal travel in units; its sign chooses which wrap check Update runs, and 0 turns both
    /// off.
    /// </summary>
    [SerializeField, Range(-2048.0f, 2048.0f)]
    private float X;
    [SerializeField, Range(-2048.0f, 2048.0f)]
    private bool Loop = true;

    /// <summary>
    /// Local Y captured at execute; each wrap places the object within ±150 of it.
    /// </summary>
    private float mInitialY = 0.0f;
    #endregion

    #region API METHODS
    /// <summary>
    /// Besides starting the movement, each matching call records the current local Y and adds a
    /// BoxCollider2D to the object.
    /// </summary>
    public override void execute(string _trigger = "")
    {
        if (_trigger == Trigger)
        {
            mFXs = new VisualFXManager();
            UIFXHelper.applyMovementOffset(ref mFXs, gameObject, Time, IEaseFunction.eType.E_LINEAL, Delay, X, 0.0f, Loop);
            mInitialY = this.transform.localPosition.y;
            gameObject.AddComponent<BoxCollider2D>();
        }
    }
    #endregion

    public override void Update()
    {
        base.Update();
        
        // Moving left: resets once anchoredPosition.x is below minus the reference width. For
        // example, with a reference width of 1000 it wraps once x < -1000.
        if(X < 0.0f)
        {
            if (GetComponent<RectTransform>().anchoredPosition.x + UIManager.REFERENCE_RESOLUTION.x < 0.0f)
            {
                mFXs.clear(gameObject);
                Vector3 newPosition = GetComponent<RectTransform>().localPosition;
                // Restarts just past the right, at an x equal to the rect's width; Random.Range
                // with floats includes both ends, so Y lands in [initial - 150, initial + 150].
                newPosition.x = GetComponent<RectTransform>().sizeDelta.x;
                newPosition.y = mInitialY + UnityEngine.Random.Range(-150.0f, 150.0f);
                // Assigning the Vector3 to anchoredPosition keeps only X and Y.
                GetComponent<RectTransform>().anchoredPosition = newPosition;
                // Clearing and then re-adding the offset restarts the movement from the new spot.
                UIFXHelper.applyMovementOffset(ref mFXs, gameObject, Time, IEaseFunction.eType.E_LINEAL, Delay, X, 0.0f, Loop);
            }
        }

        if (X > 0.0f)
        {
            // Moving right: resets when the rect's left edge (its x minus half its width) passes
            // the reference width.
            if (GetComponent<RectTransform>().anchoredPosition.x - GetComponent<RectTransform>().sizeDelta.x * 0.5f > UIManager.REFERENCE_RESOLUTION.x)
            {
                mFXs.clear(gameObject);
                Vector3 newPosition = GetComponent<RectTransform>().localPosition;
                // Restarts one rect width to the left of the anchor, on the opposite side from
                // where it left.
                newPosition.x = -GetComponent<RectTransform>().sizeDelta.x;
                newPosition.y = mInitialY + UnityEngine.Random.Range(-150.0f, 150.0f);
                GetComponent<RectTransform>().anchoredPosition = newPosition;
                UIFXHelper.applyMovementOffset(ref mFXs, gameObject, Time, IEaseFunction.eType.E_LINEAL, Delay, X, 0.0f, Loop);
            }
        }
    }
}
