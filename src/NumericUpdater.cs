/*
 * Animates a number shown in a sibling UI Text by moving the displayed value toward a target a
 * fixed step each frame. mUpdateTo holds the value on screen and mCurrent the target, so Current
 * reports the displayed value and Final the target. setValue sets a new target and works out the
 * step from the remaining distance, GlobalConfiguration.UPDATE_FRAME_RATE and mTime. Update
 * rewrites the text, as prefix, formatted rounded number and suffix, only when the shown value or
 * the prefix or suffix changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumericUpdater : MonoBehaviour
{
    private float mIncrement = 1.0f;

    private float mUpdateTo;
    private float mCurrent;

    /// <summary>
    /// Last value written to the text; starts at float.MinValue so the first Update always writes.
    /// </summary>
    private float mUpdateToPrevious;

    private UIUtils.eNumberFormatType mFormatNumber;
    private string mPre;
    private string mPost;

    /// <summary>
    /// Set by the Pre and Post setters so the text is rebuilt even when the number has not moved.
    /// </summary>
    private bool mDirty;

    // Time in seconds; 0 jumps straight to the target
    private float mTime = 0;

    private bool mEnabled = true;

    private bool mUseDecimals = true;

    //--------------------------------------------------------------------------------//
    public float Current
    {
        get { return mUpdateTo; }
    }
    //--------------------------------------------------------------------------------//
    public float Final
    {
        get { return mCurrent; }
    }
    //--------------------------------------------------------------------------------//
    public bool Updating
    {
        get { return (mUpdateTo != mCurrent); }
    }
    //--------------------------------------------------------------------------------//
    public string Pre
    {
        set {
            mPre = value;
            mDirty = true;
        }
    }
    //--------------------------------------------------------------------------------//
    public string Post
    {
        set {
            mPost = value;

            mDirty = true;
        }
    }
    //--------------------------------------------------------------------------------//
    public bool Enabled
    {
        get {  return mEnabled; }
        set {  mEnabled = value; }
    }
    //--------------------------------------------------------------------------------//
    private void Awake()
    {
        mCurrent = mUpdateTo = 0;
        mUpdateToPrevious = float.MinValue;
    }
    //--------------------------------------------------------------------------------//
    public void setNumberFormat(UIUtils.eNumberFormatType _nft, bool _useDecimals)
    {
        mFormatNumber = _nft;
        mUseDecimals = _useDecimals;
    }
    //--------------------------------------------------------------------------------//
    public void configure(float _amount, float _time, UIUtils.eNumberFormatType _nft = UIUtils.eNumberFormatType.E_NONE, bool _useDecimals = true, string _pre = "", string _post = "")
    {
        // Both values are set equal, so the number appears at once with no animation.
        mUpdateTo = mCurrent = _amount;
        mPre = _pre;
        mPost = _post;

        mTime = _time;

        mFormatNumber = _nft;

        mUseDecimals = _useDecimals;
    }
    //--------------------------------------------------------------------------------//
    public void configure(float _amount, UIUtils.eNumberFormatType _nft = UIUtils.eNumberFormatType.E_NONE, bool _useDecimals = true, string _pre = "", string _post = "")
    {
        // Leaves mTime unchanged, so a later setValue uses whatever duration was set before.
        mUpdateTo = mCurrent = _amount;
        mPre = _pre;
        mPost = _post;

        mFormatNumber = _nft;
        mUseDecimals = _useDecimals;
    }
    //--------------------------------------------------------------------------------//
    public void setValue(float _value)
    {
        mCurrent = _value;

        // Example: going from 0 to 240 with a rate of 60 and mTime 2 gives a step of 2 per frame.
        // With mTime 0 the step is infinite, so Update snaps straight to the target.
        mIncrement = Mathf.Abs(mUpdateTo - mCurrent) / ((float)GlobalConfiguration.UPDATE_FRAME_RATE * mTime);
    }
    //--------------------------------------------------------------------------------//
    public void setTime(float _seconds)
    {
        mTime = _seconds;
    }
    //--------------------------------------------------------------------------------//
    private void Update()
    {
        if(!mEnabled)
        {
            return;
        }

        // Steps by mIncrement while more than one step remains, then snaps exactly onto the target
        // so rounding never leaves it short.
        if (mUpdateTo - mCurrent > mIncrement)
        {
            mUpdateTo -= mIncrement;
        }
        else if (mUpdateTo - mCurrent < -mIncrement)
        {
            mUpdateTo += mIncrement;
        }
        else if (mUpdateTo != mCurrent)
        {
            mUpdateTo = mCurrent;
        }

        if (mUpdateTo != mUpdateToPrevious || mDirty)
        {
            // The shown number is rounded to an integer before formatting; example: 12.6 displays
            // as 13.
            int v = Mathf.RoundToInt(mUpdateTo);
            gameObject.GetComponent<Text>().text = mPre + UIUtils.formatNumber(v, mFormatNumber, mUseDecimals).ToString() + mPost;

            mUpdateToPrevious = mUpdateTo;
            mDirty = false;
        }
    }
    //--------------------------------------------------------------------------------//
}
