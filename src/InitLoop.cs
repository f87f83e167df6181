using UnityEngine;
using UnityEngine.SceneManagement;

/*
|-----------------------------
Main App loop.
|-----------------------------
*/
public class InitLoop : MonoBehaviour
{

    //
    // Manager
    //
    GameObject mGOInitGameFlowManager = null;
    public TextAsset[] mLocalizationFiles;
    public CaletySettings mCaletySettings;

    //
    // Singleton.
    //
    static InitLoop mThis = null;
    /// <summary>
    /// Creates the init flow manager on a fresh object kept across scene loads, so it outlives the
    /// scene that holds this loop.
    /// </summary>
    void Awake()
    {
        //
        // Create the Game Flow Manager.
        //

        // Create the object that contains the Init Game Flow Manager.
        mGOInitGameFlowManager = new GameObject();

        // Create the component that contains the Init Game Flow Manager.
        mGOInitGameFlowManager.AddComponent<ManagerInitGameFlow>();

        // Persist Game InitFlow Manager.
        GameObject.DontDestroyOnLoad(mGOInitGameFlowManager);
    }

    /*
    |--------------------------------------
    | METHODS
    |--------------------------------------
    */
    public static InitLoop getThis()
    {
        // Is InitLoop initialised ?
        if (mThis == null)
        {
            // Falls back to a scene lookup by name; returns null if no object named "InitLoop"
            // exists or it lacks this component.
            GameObject GOInitLoop = GameObject.Find("InitLoop");
            if (GOInitLoop != null)
            {
                mThis = GOInitLoop.GetComponent<InitLoop>();
            }
        }

        return mThis;
    }

    /*
    ============================================================================================================
    PERSISTENCE
    ============================================================================================================
    */
    public void makeObjectPersistent(GameObject _go)
    {
        // Null input is ignored instead of being passed on.
        if (_go != null)
        {
            GameObject.DontDestroyOnLoad(_go);
        }
    }

}
