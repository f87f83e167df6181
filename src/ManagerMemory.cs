/*
 * Batches requests to free memory. Callers mark the UI or the canvas dirty, and Update waits until
 * the UI is loaded and the lazy loader allows unloading. It then clears both marks and runs
 * Resources.UnloadUnusedAssets, so several requests made before then lead to one unload.
 */
using UnityEngine;

public class ManagerMemory : MonoBehaviour
{
    private static ManagerMemory mThis = null;

    private bool mDirtyUI = false;
    private bool mDirtyCanvas = false;


	public static ManagerMemory getThis()
	{
		// Returns null without caching when no object named "ManagerMemory" exists, so a later
		// call searches again.
		if ( mThis == null )
		{
			GameObject _gameFlow = GameObject.Find("ManagerMemory");		
            if (_gameFlow != null)
            {
                mThis = _gameFlow.GetComponent<ManagerMemory>();
            }
            else
            {
                return null;
            }
        }
		return mThis;
	}
	void Awake()
	{
		base.gameObject.name = "ManagerMemory";
	}

    //---------------------------
    // update
    //---------------------------
    void Update()
    {
        if ( this.mDirtyUI || this.mDirtyCanvas )
        {
            if ( UIManager.Instance.UIIsLoaded() && GameObjectLazyLoader.getThis().CanUnload )
            {
                UIManager.Instance.UINotDirty();


                this.mDirtyUI = this.mDirtyCanvas = false;

                Resources.UnloadUnusedAssets();
            }
            
        }
    }

    //---------------------------
    // external
    //---------------------------
    public void dirtyUI()
    {
        this.mDirtyUI = true;
    }

    public void dirtyCanvas()
    {
        this.mDirtyCanvas = true;
    }
}
