/*
 * Reads the hcLevelRetry price from the prices definitions and exposes it through a lazily created
 * singleton that loads it on construction.
 */
using System.Collections.Generic;
using UnityEngine;


public class PricesManager : IContentManager
{
    /// <summary>
    /// Stays 0 when no loaded definition provides hcLevelRetry.
    /// </summary>
    private int mHCLevelRetry = 0;
    private static PricesManager sInstance;
    private PricesManager()
    {
        reloadContent();
    }

    public int hcLevelRetry
    {
        get { return mHCLevelRetry; }
    }

    public override void reloadContent()
    {
        Dictionary<string, DefinitionNode> mDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_PRICES);
        if (mDefinitions != null)
        {
            foreach (KeyValuePair<string, DefinitionNode> _pair in mDefinitions)
            {
                // Only the first definition enumerated is inspected. If it lacks hcLevelRetry, the
                // value from an earlier load is kept.
                if(_pair.Value.Has("hcLevelRetry"))
                {
                    mHCLevelRetry = _pair.Value.GetAsInt("hcLevelRetry", 0);
                }
                break; //we should have only one, and we are not doing a proper mix of keys
            }
        }
    }

    public static PricesManager Instance
    {
        get {
            if(sInstance == null)
            {
                sInstance = new PricesManager();
                SingletonManager.Instance.addSingleton(sInstance);
            }
            return sInstance;
        }
    }
}
