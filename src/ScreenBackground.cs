/*
 * Loads a background sprite asynchronously into each child named Imagebg, then deactivates each
 * child named Color. configure starts this as a coroutine, so the sprite appears some frames after
 * the call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ScreenBackground : MonoBehaviour
{

    //-----------------------------------------------
    private IEnumerator __loadImage(string _background)
    {
        Transform[] ts = GetComponentsInChildren<Transform>();
        foreach (Transform child in ts) 
        {
            if(child.name == "Imagebg")
            {
                string lPath = "Empty-BG";
                // An empty name falls back to the Empty-BG image.
                if(_background != string.Empty)
                {
                    lPath = _background;
                }
                ResourceRequest resourceRequest = Resources.LoadAsync<Sprite>("UI/Assets/Backgrounds/Art BGS/" + lPath);
                
                // Yields one frame per check until loading finishes; if no sprite is found, the
                // existing one is kept.
                while (!resourceRequest.isDone)
                {
                    yield return 0;
                }
                if(resourceRequest.asset != null)
                {
                    child.GetComponent<Image>().sprite = (Sprite)resourceRequest.asset;
                }
            }
        }

        // Color children are turned off only after every load has finished, even when a load found
        // nothing.
        foreach (Transform child in ts) 
        {
            if(child.name == "Color")
            {
                child.gameObject.SetActive(false);
            }
        }        
        yield return null;
    }
    //-----------------------------------------------
    public void configure(string _background)
    {
        StartCoroutine(__loadImage(_background));
    }
}
