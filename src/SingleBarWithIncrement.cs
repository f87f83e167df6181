/*
 * A fill bar with two stacked images: "Foreground" for the value and a green "ForegroundInc" for
 * an increment above it. setUp finds both by name. setValue animates both images toward the value,
 * and setIncrement animates only the increment image to the foreground fill plus the increment.
 * All effects go into one VisualFXManager that is created lazily, is never replaced and is
 * advanced in Update.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class to handle the single progressive bars, where a FillAmount number from 0 to 1 is used with value and max value for setting up the bar.
/// Can hold an extra increment fill amount image for small changes in values.
/// </summary>
public class SingleBarWithIncrement : MonoBehaviour
{
    private GameObject mGOForeground;
    private GameObject mGOForegroundInc;
    private VisualFXManager mFXs;
    
    public void setUp()
    {
        Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
        
        for (int i = 0; i < childs.Length; ++i)
        {
            if (childs[i].name == "Foreground")
            {
                mGOForeground = childs[i].gameObject;
            }
            else if (childs[i].name == "ForegroundInc")
            {
                mGOForegroundInc = childs[i].gameObject;
            }
        }
        
        if (mGOForegroundInc != null)
        {
            mGOForegroundInc.GetComponent<Image>().color = Color.green;
        }
    }
    
    public void setValue(float _perOne)
    {
        if (mGOForeground != null && mGOForegroundInc != null)
        {
            // The manager is reused across calls, so a new fill effect is added alongside earlier
            // ones rather than replacing them.
            if (mFXs == null)
            {
                mFXs = new VisualFXManager();
            }
            
            // Both effects start from the foreground's fill at call time and end at _perOne. This
            // pulls the increment layer back to the value, and any earlier increment disappears.
            mFXs.addFillAmount(mGOForeground, 0.75f * _perOne, 0, IEaseFunction.eType.E_CIRC_OUT, false, false,
                               mGOForeground.GetComponent<Image>().fillAmount, _perOne);
            
            mFXs.addFillAmount(mGOForegroundInc, 0.75f * _perOne, 0, IEaseFunction.eType.E_CIRC_OUT, false, false,
                               mGOForeground.GetComponent<Image>().fillAmount, _perOne);
        }
    }
    
    public void setIncrement(float _perOne)
    {
        if (mGOForeground != null && mGOForegroundInc != null)
        {
            if (mFXs == null)
            {
                mFXs = new VisualFXManager();
            }
            
            // The target adds to the foreground's current fill. For example, foreground 0.5 and
            // _perOne 0.2 give a target of 0.7 with timing argument 0.15; if the foreground is
            // mid-animation, its current fill is used.
            mFXs.addFillAmount(mGOForegroundInc, 0.75f * _perOne, 0, IEaseFunction.eType.E_CIRC_OUT, false, false,
                               mGOForegroundInc.GetComponent<Image>().fillAmount, mGOForeground.GetComponent<Image>().fillAmount + _perOne);
        }
    }
    
    public void resetValue()
    {
        setValue(0);
    }
    
    void Update()
    {
        if (mFXs != null)
        {
            mFXs.update();
        }
    }
    
    private enum eState
    {
        E_BAR = 0,
        E_VALUE
    }
}
