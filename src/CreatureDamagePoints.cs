/*
 * Renders one damage or heal number that drifts and fades. Awake finds the CriticalBackground and
 * Amount children and hides the background. setUp places the object at the given offset, shows the
 * background for criticals, writes a signed amount and starts a movement and an alpha fade that
 * Update advances. CreatureCanvas destroys the object once its alpha reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatureDamagePoints : MonoBehaviour
{

    private VisualFXManager mFXs;
    private GameObject mGOBackground;
    private GameObject mGOText;
    private Vector3 mTemp = Vector3.zero;
    readonly private Color GREEN_COLOR = new Color(0.2078f, 1f, 0f);
    readonly private Color RED_COLOR = new Color(0.8745f, 0, 0);

    void Awake()
    {

        Transform[] children = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            if (child.name == "CriticalBackground")
            {
                mGOBackground = child.gameObject;
                mGOBackground.GetComponent<CanvasGroup>().alpha = 0.0f;
            }
            else if (child.name == "Amount")
            {
                mGOText = child.gameObject;
            }
        }
    }

    public void setUp(int _amount, bool _critical, Vector3 _posOffset)
    {

        transform.localScale = Vector3.one;
        transform.localPosition = _posOffset;
        transform.localEulerAngles = Vector3.zero;

        mFXs = new VisualFXManager();

        if (mGOBackground != null && _critical)
        {
            mGOBackground.GetComponent<CanvasGroup>().alpha = 1f;
        }
        else
        {
            mGOBackground.GetComponent<CanvasGroup>().alpha = 0f;
        }

        // An amount of zero leaves the text and mTemp untouched, so the object fades in place
        // without moving.
        if (_amount != 0)
        {
            if (mGOText != null)
            {
                if (_amount > 0)
                {
                    mGOText.GetComponent<Text>().text = "+";
                    mGOText.GetComponent<Text>().color = GREEN_COLOR;
                    // Both signs rise by 90; only the symbol and the color differ.
                    mTemp.y = 90;
                }
                else
                {
                    mGOText.GetComponent<Text>().text = "-";
                    mGOText.GetComponent<Text>().color = RED_COLOR;
                    mTemp.y = 90;
                }

                // The sign is written first and the magnitude appended after it: -25 becomes "-"
                // then 25, showing "-25", and 40 shows "+40".
                if (_amount < 0) { _amount *= -1; }

                mGOText.GetComponent<Text>().text += _amount;
            }

        }

        mFXs.addMovementOffset(gameObject, 1.5f, 0, IEaseFunction.eType.E_BACK_OUT, false, false, mTemp, ICrono.eType.E_FIXED);
        mFXs.addAlpha(gameObject, 1.5f, 0, IEaseFunction.eType.E_LINEAL, false, false, 1f, 0.0f, ICrono.eType.E_FIXED);
    }

    void Update()
    {
        if (mFXs != null)
        {
            mFXs.update();
        }
    }
}
