/*
 * Raises this object by the height of the on-screen keyboard each frame, measured in
 * reference-resolution units. Awake stores the starting local position. Update adds the converted
 * keyboard height to it, so the object returns to its start once the keyboard area height reads 0.
 */
#region HEADERS
using UnityEngine;
#endregion

/////////////////////////////////////////////////////////////////////////
/////////////////////////// UIFXKEYBOARD ////////////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXKeyboard : MonoBehaviour
{
    #region DATA MEMBERS
    /// <summary>
    /// Guards Update until Awake has recorded the start position.
    /// </summary>
    private bool mInitialized = false;
    private Vector3 mInitialPos = Vector3.zero;
    /// <summary>
    /// Reused offset vector; only Y is ever written, so X and Z stay 0.
    /// </summary>
    private Vector3 mTemp = Vector3.zero;
    #endregion

    #region UNITY
    void Awake()
    {
        mInitialPos = this.gameObject.transform.localPosition;
        mInitialized = true;
    }

    public void Update ()
    {
        if (mInitialized)
        {
            // Converts screen pixels to reference units: a 600-pixel keyboard on a 2400-pixel
            // screen with a reference height of 1920 gives 480.
            mTemp.y = TouchScreenKeyboard.area.height * UIManager.REFERENCE_RESOLUTION.y / Screen.height;
            this.gameObject.transform.localPosition = mInitialPos + mTemp;
        }
    }
    #endregion
}
