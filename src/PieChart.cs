/*
 * Shows an angle as the remaining fill of a radial UI Image on the same object, updating
 * fillAmount only when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PieChart : MonoBehaviour
{
    private float mAngle;
    private Image mImageComponent;

    private float m_fPreviousAmount;

    //--------------------------------------------------------------------------------//
    public float Angle
    {
        set
        {
            mAngle = value;
        }
    }
    //--------------------------------------------------------------------------------//
    private void Awake()
    {
        mImageComponent = gameObject.GetComponent<Image>();

        // float.MinValue ensures the first Update writes the fill.
        m_fPreviousAmount = float.MinValue;
    }
    //--------------------------------------------------------------------------------//
    private void Update()
    {
        if (mImageComponent != null)
        {
            // Angle 0 gives a full circle, and angle 90 gives 270/360 = 0.75.
            float amount = (360 - mAngle) / 360;

            if (amount != m_fPreviousAmount)
            {
                mImageComponent.fillAmount = amount;
                m_fPreviousAmount = amount;
            }
        }
    }
    //--------------------------------------------------------------------------------//
}
