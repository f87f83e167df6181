/*
 * Animates a text that grows from scale 1 to 2 while its alpha fades from 1 to 0 each time setUp
 * is called; Update advances the effects and drops the manager once they finish.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatureCriticalDamage : MonoBehaviour
{
    private VisualFXManager mFXs;
    // Use this for initialization
    void Awake()
    {
        transform.localScale = Vector3.one;
        transform.localPosition = new Vector3(3, 0, 0);
    }

    public void setUp(string _text)
    {
        gameObject.GetComponent<Text>().text = _text;

        if (mFXs == null)
        {
            mFXs = new VisualFXManager();
        }

        mFXs.addScale(gameObject, 1.0f, 0, IEaseFunction.eType.E_LINEAL, false, false, Vector3.one, new Vector3(2, 2, 2), ICrono.eType.E_FIXED);
        mFXs.addAlpha(gameObject, 1.0f, 0, IEaseFunction.eType.E_QUAD_IN, false, false, 1, 0, ICrono.eType.E_FIXED);
    }

    // Update is called once per frame
    void Update()
    {
        if (mFXs != null)
        {
            mFXs.update();
            if (mFXs.Updating == false)
            {
                // A later setUp creates a fresh manager.
                mFXs = null;
            }
        }
    }
}
