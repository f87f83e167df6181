/*
 * Adds a full-screen background behind a screen's content: the ScreenBackground prefab is loaded
 * asynchronously, instantiated, configured with the background name and attached under this object
 * as its first child.
 */
using UnityEngine;
using System.Collections;

public class ScreenBackgroundLoader : MonoBehaviour
{
    //-----------------------------------------------
    private IEnumerator __add(GameObject _parent, string _background)
    {
        ResourceRequest resourceRequest = Resources.LoadAsync("UI/Prefabs/Screens & Popups/ScreenBackground");
        while (!resourceRequest.isDone)
        {
            yield return 0;
        }

        if(resourceRequest.asset != null)
        {
            GameObject lGOBackground = (GameObject)Instantiate(resourceRequest.asset);
            lGOBackground.GetComponent<ScreenBackground>().configure(_background);
            // SetParent keeps the world position here, so scale and local position are reset right
            // after.
            lGOBackground.transform.SetParent(_parent.transform);
            lGOBackground.transform.localScale = Vector3.one;
            lGOBackground.transform.localPosition = Vector3.zero;    
            // First sibling so the background renders behind the parent's other UI.
            lGOBackground.transform.SetAsFirstSibling();
            RectTransform lRectTransform = lGOBackground.GetComponent<RectTransform>();
            // Anchors at both corners with a zero sizeDelta stretch the background to fill its
            // parent.
            lRectTransform.anchorMin = Vector2.zero;
            lRectTransform.anchorMax = Vector2.one;
            lRectTransform.sizeDelta = Vector2.zero;            
        }

        yield return null;
    }
    //-----------------------------------------------
    public void configure(string _background)
    {
        StartCoroutine(__add(gameObject, _background));
    }
}
