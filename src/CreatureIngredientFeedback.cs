/*
 * Shows a colored text that rises 90 units and fades out each time setUp is called, reusing one
 * VisualFXManager until its effects finish; Update advances the manager and then releases it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatureIngredientFeedback : MonoBehaviour
{
    private VisualFXManager mFXs;
    // Use this for initialization
    void Awake()
    {
        transform.localScale = Vector3.one;
        // CreatureCanvas later copies its feedback anchor's position onto this object every frame,
        // which overrides this offset.
        transform.localPosition = new Vector3(3, 0, 0);
    }

    public void setUp(string _text, Color _color)
    {
        gameObject.GetComponent<Text>().text = _text;
        gameObject.GetComponent<Text>().color = _color;

        if (mFXs == null)
        {
            mFXs = new VisualFXManager();
        }

        mFXs.addMovementOffset(gameObject, 2.5f, 0, IEaseFunction.eType.E_BACK_OUT, false, true, Vector3.up * 90, ICrono.eType.E_FIXED);
        mFXs.addAlpha(gameObject, 2.5f, 0, IEaseFunction.eType.E_QUINT_IN, false, false, 1, 0, ICrono.eType.E_FIXED);
    }

    // Update is called once per frame
    void Update()
    {
        if (mFXs != null)
        {
            mFXs.update();
            if (mFXs.Updating == false)
            {
                mFXs = null;
            }
        }
    }

}
