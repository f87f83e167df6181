/*
 * A fill bar that animates a "Foreground" image toward a 0-to-1 fraction and writes the raw value
 * into "Value". It can switch between showing the bar panel and the value holder with alpha
 * effects. setUp must run first to find the children by name and color the foreground. setValue
 * and toggle queue effects in two VisualFXManager instances, and Update advances both every frame.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class to handle the single progressive bars, where a FillAmount number from 0 to 1 is used with value and max value for setting up the bar.
/// </summary>
public class SingleBar : MonoBehaviour
{
	private GameObject mGOForeground;
	private GameObject mGOValue;
	private GameObject mGOValueHolder;
	private GameObject mGOPanel;
    private VisualFXManager mAppearFXs;
    private VisualFXManager mFXs;
    private eState mState;
	
	// FinishToogle is true when is the first time toogle called or otherwise when is done toggle effect.
	public bool FinishToogle
	{
		get
		{
			// True before the first toggle creates mAppearFXs, and again once its effects stop
			// updating.
			return mAppearFXs == null || (mAppearFXs != null && !mAppearFXs.Updating);
		}
	}
	
    public void setUp(BarTypes.eType _type)
    {
        Transform[] childs = gameObject.GetComponentsInChildren<Transform>();

        for (int i = 0; i < childs.Length; ++i)
        {
            if (childs[i].name == "Foreground")
            {
                mGOForeground = childs[i].gameObject;
            }
            else if (childs[i].name == "Value")
            {
                mGOValue = childs[i].gameObject;
            }
			else if (childs[i].name == "ValueHolder")
			{
				mGOValueHolder = childs[i].gameObject;
			}
			else if (childs[i].name == "Panel")
			{
				mGOPanel = childs[i].gameObject;
			}
        }

        if (mGOForeground != null)
        {
            BarTypes.setForegroundColor(mGOForeground, _type);
        }
    }

    public void setValue (float _value, float _perOne)
    {
        if (mGOForeground !=null && mGOValue != null)
        {
            mFXs = new VisualFXManager();
            // The first timing argument scales with the target: 0.4 gives 0.3, and resetValue's
            // target of 0 gives 0. Each call builds a new manager, so any fill still running is no
            // longer updated.
            mFXs.addFillAmount(mGOForeground, 0.75f * _perOne, 0, IEaseFunction.eType.E_CIRC_OUT, false, false, _perOne);
            mGOValue.GetComponent<Text>().text = _value.ToString();
        }
    }

    public void resetValue()
    {
        setValue(0, 0);
    }
	
	/// <summary>
	/// Each call clears pending appear effects and swaps the shown part. From E_BAR the panel goes
	/// to alpha 0 and the value holder to 1; from E_VALUE the reverse. The side becoming visible
	/// passes _time where the other passes 0. mState starts at its default, E_BAR, and setUp must
	/// have found Panel and ValueHolder.
	/// </summary>
	public void toggle(float _time)
	{
		if (mAppearFXs != null)
		{
			mAppearFXs.clear();
		}
		else
		{
			mAppearFXs = new VisualFXManager();
		}
		
		switch(mState)
		{
			case eState.E_BAR:
				mAppearFXs.addAlpha(mGOPanel, _time, 0, IEaseFunction.eType.E_LINEAL, false, false, 0);
				mAppearFXs.addAlpha(mGOValueHolder, _time, _time, IEaseFunction.eType.E_LINEAL, false, false, 1);
				mState = eState.E_VALUE;
				break;
				
			case eState.E_VALUE:
				mAppearFXs.addAlpha(mGOPanel, _time, _time, IEaseFunction.eType.E_LINEAL, false, false, 1);
				mAppearFXs.addAlpha(mGOValueHolder, _time, 0, IEaseFunction.eType.E_LINEAL, false, false, 0);
				mState = eState.E_BAR;
				break;
		}
	}
	
	void Update()
	{
		if (mFXs != null)
		{
			mFXs.update();
		}
		if (mAppearFXs != null)
		{
			mAppearFXs.update();
		}
	}

	private enum eState
	{
		E_BAR = 0,
		E_VALUE
	}
}
