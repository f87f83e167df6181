/*
 * Drives a game-speed button that cycles the multiplier x1, x2, … and wraps back to 1. The upper
 * bound comes from the speed definitions that have a "multiplier" field. __setMultiplier always
 * saves the value. When the "UI" screen exists and all four children were found, it also looks up
 * the definition with the matching sku, updates the label and the spin visuals, and passes that
 * definition's float multiplier to the game scene. The setter and setSpeed accept only 1 to 3.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class ScreenUISpeed : MonoBehaviour
{
    private GameObject mGOVel1;
    private GameObject mGOVel2;
    private GameObject mGOVel3;
    private GameObject mGOText;

    private int mMultiplier = 1;
    public int Multiplier
    {
        get
        {
            return mMultiplier;
        }
        set
        {
            // An out-of-range value is ignored, but __setMultiplier still runs and reapplies the
            // current multiplier.
            if (value >= 1 && value <= 3)
            {
                mMultiplier = value;
            }
            __setMultiplier();
        }
    }

    void Start()
    {
        // At this point the children are not yet fetched, so this call only saves the value; the
        // __setMultiplier call at the end of Start applies the visuals.
        Multiplier = PersistenceManager.Instance.SpeedSelected;
        gameObject.GetComponent<Button>().onClick.AddListener(toggle);

        // Fetch objects.
        Transform[] lObjectsToFind = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform lObjectToFind in lObjectsToFind)
        {
            // Spin VFX 1.
            if (lObjectToFind.name == "Vel1")
            {
                mGOVel1 = lObjectToFind.gameObject;
            }
            // Spin VFX 2.
            else if (lObjectToFind.name == "Vel2")
            {
                mGOVel2 = lObjectToFind.gameObject;
            }
            // Spin VFX 3.
            else if (lObjectToFind.name == "Vel3")
            {
                mGOVel3 = lObjectToFind.gameObject;
            }
            // Text.
            else if (lObjectToFind.name == "Text")
            {
                mGOText = lObjectToFind.gameObject;
            }
        }

        // Set state.
        __setMultiplier();
    }

    void toggle()
    {
        // With three definitions that have "multiplier", clicks go 1→2→3→1. With none, lMax is 0
        // and the value resets to 1 on every click.
        int lMax = 0;
        Dictionary<string, DefinitionNode> lDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_SPEED_MULTIPLIER);
        foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
        {
            if (pair.Value.Has("multiplier"))
            {
                lMax++;
            }
        }

        mMultiplier++;
        if (mMultiplier > lMax)
        {
            mMultiplier = 1;
        }
        __setMultiplier();
    }

    void __visible(GameObject _go, bool _visible)
    {
        if (_go != null && _go.GetComponent<CanvasGroup>() != null)
        {
            // Hides by transparency rather than by deactivating the object; objects without a
            // CanvasGroup are left as they are.
            _go.GetComponent<CanvasGroup>().alpha = (_visible) ? 1f : 0f;
        }
    }

    void __setMultiplier()
    {
        PersistenceManager.Instance.SpeedSelected = mMultiplier;
        if (ScreenManager.Instance.exists("UI") && mGOText != null && mGOVel1 != null && mGOVel2 != null && mGOVel3 != null)
        {
            ScreenUI lScreenUI = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI).GetComponent<ScreenUI>();
            if (lScreenUI != null)
            {
                Dictionary<string, DefinitionNode> lDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_SPEED_MULTIPLIER);
                foreach (KeyValuePair<string, DefinitionNode> pair in lDefinitions)
                {
                    // Check sku.
                    if (pair.Value.Has("sku") && pair.Value.Has("multiplier") && pair.Value.Get("sku") == "speed_multiplier_000" + (mMultiplier - 1))
                    {
                        mGOText.GetComponent<Text>().text = "x" + mMultiplier.ToString();
                        // For example, multiplier 2 shows Vel1 and Vel2 and hides Vel3.
                        __visible(mGOVel1, (mMultiplier - 1 >= 0));
                        __visible(mGOVel2, (mMultiplier - 1 >= 1));
                        __visible(mGOVel3, (mMultiplier - 1 >= 2));

                        // 1f is passed as the fallback value for reading "multiplier".
                        float lValue = pair.Value.GetAsFloat("multiplier", 1f);
                        lScreenUI.GameScene.setTimeForCharacterActions(lValue);
                        break;
                    }
                }
            }
        }
    }

    public void setNormalSpeed()
    {
        mMultiplier = 1;
        __setMultiplier();
    }

    public void setSpeed(int _value)
    {
        // Unlike the Multiplier setter, an out-of-range value here skips __setMultiplier entirely,
        // so nothing is saved or refreshed.
        if (_value >= 1 && _value <= 3)
        {
            mMultiplier = _value;
            __setMultiplier();
        }
    }
}
