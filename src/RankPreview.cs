/*
 * Fills two labels of a rank preview: the current rank, prefixed with the translated TID_RANK text
 * and a space, and the upgrade value as given. Both labels are found lazily by child name on the
 * first call that needs them.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankPreview : MonoBehaviour
{
    private GameObject      mGOCurrent;
    private GameObject      mGOUpgrade;
    //-----------------------------------------------
    void __configure()
    {
        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
        foreach(Transform lTransform in lTransforms)
        {
            if(lTransform.name == "RankCurrent")
            {
                mGOCurrent = lTransform.gameObject;
            }
            else
            if(lTransform.name == "RankUpgrade")
            {
                mGOUpgrade = lTransform.gameObject;
            }
        }
    }
    //-----------------------------------------------
    public void setCurrent(string _value)
    {
        // The lookup is retried on every call while RankCurrent has not been found; if it never
        // exists, the call does nothing.
        if(mGOCurrent == null)
        {
            __configure();
        }

        if(mGOCurrent != null)
        {
            mGOCurrent.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_RANK") + " " + _value;
        }
    }
    //-----------------------------------------------
    public void setUpgrade(string _value)
    {
        if(mGOUpgrade == null)
        {
            __configure();
        }

        if(mGOUpgrade != null)
        {
            mGOUpgrade.GetComponent<Text>().text = _value;
        }
    }
}
