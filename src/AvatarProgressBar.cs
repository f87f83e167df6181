/*
 * Drives an Image's fill from a progress value; setUp finds the child named Foreground, and until
 * it runs, Fill writes are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarProgressBar : MonoBehaviour
{
    private GameObject mGOForeground;
    private float mMaxValue = 0.334f;

    public float Fill
    {
        set
        {
            // A Fill of 1 gives fillAmount 0.334, and 0.5 gives 0.167.
            if (mGOForeground != null) { mGOForeground.GetComponent<Image>().fillAmount = mMaxValue * value; }
        }
    }

    public void setUp()
    {
        Transform[] children = GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            if (child.name == "Foreground")
            {
                mGOForeground = child.gameObject;
            }
        }
    }
}
