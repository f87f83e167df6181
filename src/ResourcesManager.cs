/*
 * Singleton component that classifies asset paths by file extension and fronts an
 * AssetBundleManager for loading downloadable bundles. The manager is supplied through
 * SetAssetBundleManager, which starts a coroutine that initialises it and then sets
 * m_bIsAssetBundleManagerInitialised. LoadDLC relies on that manager being set.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using AssetBundles;

public class ResourcesManager : MonoBehaviour {

    // The SharedInstance of ResourcesManager
    private static ResourcesManager s_pInstance = null;

    /** Initialised State */
    public bool m_bIsInitialised;

    public bool m_bIsAssetBundleManagerInitialised;

    public class DLCAssetInfo
    {
        public string m_strAssetBundle;
        public string m_strAssetRAWName;
        public List<string> m_kAssetBundleDependencies;
    }

    public enum EAssetType {

        ASSET_TYPE_PREFAB   =   0
        ,ASSET_TYPE_MATERIAL
        ,ASSET_TYPE_TEXTURE
        ,ASSET_TYPE_TEXT
        ,ASSET_TYPE_XML
        ,ASSET_TYPE_COUNT

        ,ASSET_TYPE_UNKNOWN     = ASSET_TYPE_COUNT + 1
        
    };

    /// <summary>
    /// Row i holds the extensions for EAssetType value i, so a new type needs a row at the matching
    /// position. A row may list several extensions.
    /// </summary>
    public static string[][] c_kAssetFileExtensions = new string[][]
    {
        new string[] { ".prefab" }, // Prefab
        new string[] { ".mat" }, // Material
        new string[] { ".png" }, // Texture
        new string[] { ".txt" }, // Text (Can be xml)
        new string[] { ".xml" }  // XML
    };
    
    private AssetBundleManager m_kAsseetBundleManager;
    
    public static ResourcesManager SharedInstance {
        get
        {
            if (s_pInstance == null)
            {                
                s_pInstance = GameContext.AddMainComponent<ResourcesManager>();
                s_pInstance.InitialiseInternal();
            }
            return s_pInstance;
        }
    }


    public static EAssetType GetAssetTypeFromPath(string strAssetPath)
    {
        // Path.GetExtension keeps the dot, and the comparison below is case-sensitive. For
        // example, ui/menu.prefab gives .prefab, index 0, prefab, while icon.PNG matches no row
        // and returns ASSET_TYPE_UNKNOWN.
        string strAssetExtension = Path.GetExtension(strAssetPath);

        for (int kAssetTypeIndex = 0; kAssetTypeIndex < (int)EAssetType.ASSET_TYPE_COUNT; ++kAssetTypeIndex)
        {
            foreach (string strAssetStringExtension in c_kAssetFileExtensions[kAssetTypeIndex])
            {
                if (strAssetStringExtension == strAssetExtension)
                {
                    return (EAssetType)kAssetTypeIndex;
                }
            }
        }

        return EAssetType.ASSET_TYPE_UNKNOWN;
    }

    //One time Initialisation
    private void InitialiseInternal()
    {
        m_bIsInitialised = true;
    }

    /*
     * Loads a DLC file into memory
     * @param strDLCAssetPath Path to the DLC.
     */
    public void LoadDLC(string strDLCAssetPath)
    {
        // The type is only logged. The load uses m_kAsseetBundleManager, which is null until
        // SetAssetBundleManager has been called, and only the error text from that call is kept.
        EAssetType eAssetType = GetAssetTypeFromPath(strDLCAssetPath);


        Debug.Log("Loading DLC " + strDLCAssetPath + " with type: " + eAssetType.ToString());

        string errorMessage = "";

        m_kAsseetBundleManager.GetLoadedAssetBundle(strDLCAssetPath, out errorMessage);

        Debug.Log("error? : " + errorMessage);
    }

    public void SetAssetBundleManager(AssetBundleManager abm)
    {
        m_kAsseetBundleManager = abm;
        m_kAsseetBundleManager.SetDevelopmentAssetBundleServer();

        StartCoroutine(SetAssetBundleManagerInternal());
    }

    IEnumerator SetAssetBundleManagerInternal()
    {
        
        // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
        var request = m_kAsseetBundleManager.Initialize();

        // When Initialize returns null, the flag is set before StartCoroutine returns, because a
        // coroutine runs synchronously up to its first yield.
        if (request != null)
            yield return request;

        m_bIsAssetBundleManagerInitialised = true;

        yield break;
    }

    /*************************************************************************************************************************
     * Private
     *************************************************************************************************************************/
    
    private void Awake()
    {
        // Both flags start false here. The singleton getter later sets m_bIsInitialised, and the
        // coroutine sets the bundle flag.
        m_bIsInitialised        = false;
        m_bIsAssetBundleManagerInitialised = false;
    }
}
