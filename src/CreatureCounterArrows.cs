/*
 * Shows an arrow that bobs by a vertical movement offset of 70 units and whose texture follows the
 * counter type. Start finds the Arrow child, registers the movement with a VisualFXManager that
 * Update advances each frame, and begins with E_NONE. Setting Type looks up counter icon
 * definitions by name and either loads the matching texture or hides the arrow.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatureCounterArrows : MonoBehaviour
{
    public enum eCounterType { E_GOOD, E_BAD, E_NEUTRAL, E_HEAL, E_NONE };
    private GameObject mArrow;
    private VisualFXManager mFXs;
    private Color mTempColor;

    public eCounterType Type
    {
        set
        {
            if (mArrow != null && mArrow.GetComponent<RawImage>())
            {
                System.Collections.Generic.Dictionary<string, DefinitionNode> _defs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_COUNTER_ICONS);
                foreach (System.Collections.Generic.KeyValuePair<string, DefinitionNode> _pair in _defs)
                {
                    if (_pair.Value.Has("name") && _pair.Value.Has("icon"))
                    {
                        // Walks the definitions until one's name matches the requested type. Each
                        // non-matching entry with both keys sets alpha to 0, and a match restores
                        // alpha 1 and stops the loop. E_NONE matches nothing, so the arrow ends
                        // hidden; if no entry has both keys, the color is left as it was.
                        if (
                            (_pair.Value.Get("name") == "bad" && value == eCounterType.E_BAD)
                            || (_pair.Value.Get("name") == "good" && value == eCounterType.E_GOOD)
                            || (_pair.Value.Get("name") == "heal" && value == eCounterType.E_HEAL)
                            || (_pair.Value.Get("name") == "neutral" && value == eCounterType.E_NEUTRAL)
                            )
                        {
                            mArrow.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Prefabs/InGame/CounterArrows Items/" + _pair.Value.Get("icon"));
                            mTempColor.a = 1.0f;
                            mArrow.GetComponent<RawImage>().color = mTempColor;
                            break;
                        }
                        else
                        {
                            mTempColor.a = 0.0f;
                            mArrow.GetComponent<RawImage>().color = mTempColor;

                        }
                    }
                }
            }
        }
    }

    void Start()
    {
        Transform[] children = gameObject.transform.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            if (child.name == "Arrow")
            {
                mArrow = child.gameObject;
            }
        }

        mFXs = new VisualFXManager();
        mTempColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        if (mArrow != null)
        {
            mFXs.addMovementOffset(mArrow, 1.5f, 0, IEaseFunction.eType.E_ABS_SIN_2_PI, true, true, new Vector3(0, 70, 0), ICrono.eType.E_FIXED);
        }

        // Set only after mArrow is found; before Start runs, setting Type does nothing because
        // mArrow is null.
        Type = eCounterType.E_NONE;
    }

    void Update()
    {
        if (mFXs != null) { mFXs.update(); }
    }
}
