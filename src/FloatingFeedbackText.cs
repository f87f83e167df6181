/*
 * Fills the child Text with the translation for a key; once its Animation stops playing, the
 * object removes itself from the UI layer and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingFeedbackText : MonoBehaviour
{

    private GameObject mGOText;

    private string mTid;

    public void configure(string _tid)
    {
        mTid = _tid;
        Transform[] children = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            if (child.name == "Text")
            {
                mGOText = child.gameObject;
            }
        }
        __translate();
    }

    private void __translate()
    {
        if (mGOText != null)
        {
            mGOText.GetComponent<Text>().text = TranslationsManager.Instance.get(mTid, string.Empty, string.Empty, string.Empty);
        }
    }

    // Update is called once per frame
    public void Update()
    {
        // Requires an Animation component; if nothing is playing on the first frame, the object is
        // removed at once.
        if (!GetComponent<Animation>().isPlaying)
        {
            UIManager.Instance.removeElementFromLayer(gameObject);
            Destroy(gameObject);
        }
    }
}
