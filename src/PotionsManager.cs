/*
 * Keeps potion definitions by sku, each with a size, an SC value and an XP value. It also keeps
 * the player's obtained potions as a flat list with one sku entry per potion owned. Counts come
 * from scanning that list, and larger amounts are added or removed by repeating single-entry
 * operations. addObtainedItem and removal accept only skus present in the definitions, while the
 * size-based adders map a size to the first matching sku. loadPersistence rebuilds the definitions
 * before restoring owned counts, and static helpers turn a size into an icon path or a text ID.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System.Linq;

public class PotionsManager : IContentManager
{
    public enum eSize
    {
        E_SMALL = 0,
        E_MEDIUM,
        E_BIG
    }

    /// <summary>
    /// What one potion definition grants: its size plus the SC integer and XP float read from the
    /// definition.
    /// </summary>
    public class TPotionUsage
    {
        private eSize mSize;
        private int mSC;
        private float mXP;

        private TPotionUsage() { }
        public TPotionUsage(eSize _size, int _sc, float _xp)
        {
            mSize = _size;
            mSC = _sc;
            mXP = _xp;
        }

        public eSize Size
        {
            get {
                return mSize;
            }
        }

        public int SC {
            get {
                return mSC;
            }
        }

        public float XP {
            get {
                return mXP;
            }
        }
    }

    /// <summary>
    /// Owned potions, one entry per unit, so owning three of sku p means p appears three times;
    /// null until something is added or loaded.
    /// </summary>
    private Dictionary<string, TPotionUsage> mPotionUsages;
    private List<string> mObtainedItems;

    private static PotionsManager sInstance;
    public static PotionsManager Instance
    {
        get {
            if(sInstance == null)
            {
                sInstance = new PotionsManager();
                SingletonManager.Instance.addSingleton(sInstance);
            }
            return sInstance;
        }
    }

    private PotionsManager()
    {
        reloadContent();
    }

    public List<string> Skus {
        get {
            if (mPotionUsages != null)
            {
                // ToList builds a new list on each call, so changes to the returned list do not
                // affect the definitions.
                return mPotionUsages.Keys.ToList<string>();
            }
            return new List<string>();
        }
    }

    private void __createPotions()
    {
        mPotionUsages = new Dictionary<string, TPotionUsage>();
        Dictionary<string, DefinitionNode> mDefinitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_POTIONS);
        if (mDefinitions != null)
        {
            foreach (KeyValuePair<string, DefinitionNode> _pair in mDefinitions)
            {
                if (_pair.Value.Has("type") && _pair.Value.Has("sc") && _pair.Value.Has("xp"))
                {
                    string _typeSku = _pair.Value.Get("type");
                    // Types other than small, medium or big are skipped, as are entries missing
                    // type, sc or xp.
                    if (_typeSku == "small")
                    {
                        mPotionUsages.Add(_pair.Key, new TPotionUsage(eSize.E_SMALL, _pair.Value.GetAsInt("sc", 0), _pair.Value.GetAsFloat("xp", 1.0f)));
                    }
                    else if (_typeSku == "medium")
                    {
                        mPotionUsages.Add(_pair.Key, new TPotionUsage(eSize.E_MEDIUM, _pair.Value.GetAsInt("sc", 0), _pair.Value.GetAsFloat("xp", 1.0f)));
                    }
                    else if (_typeSku == "big")
                    {
                        mPotionUsages.Add(_pair.Key, new TPotionUsage(eSize.E_BIG, _pair.Value.GetAsInt("sc", 0), _pair.Value.GetAsFloat("xp", 1.0f)));
                    }
                }
            }
        }
    }

    public override void reloadContent()
    {
        __createPotions();
    }

    public bool existsItem(string _sku)
    {
        return mPotionUsages != null && mPotionUsages.ContainsKey(_sku);
    }

    public int CountObtained
    {
        get
        {
            return mObtainedItems != null ? mObtainedItems.Count : 0;
        }
    }

    public void addObtainedItem(string _sku)
    {
        // Skus that are not defined are ignored without notice.
        if (existsItem(_sku))
        {
            if (mObtainedItems == null)
            {
                mObtainedItems = new List<string>();
            }

            mObtainedItems.Add(_sku);
        }
    }

    public void addObtainedItem(string _sku, int _amount)
    {
        // A zero or negative amount adds nothing.
        for (int i = 0; i < _amount; ++i)
        {
            addObtainedItem(_sku);
        }
    }

    private void __removeObtainedItem(string _sku)
    {
        if (existsItem(_sku) && mObtainedItems != null)
        {
            // Removes only the first matching entry, so each call removes one potion, and nothing
            // happens if none is held.
            for (int i = 0; i < mObtainedItems.Count; ++i)
            {
                if (mObtainedItems[i] == _sku)
                {
                    mObtainedItems.RemoveAt(i);
                    break;
                }
            }
        }
    }

    public void removeObtainedItem(string _sku, int _amount = 1)
    {
        // MissionsManager is told the full requested amount before any removal, whether or not
        // that many potions are held.
        MissionsManager.Instance.usePotions(_sku, _amount);
        for (int i = 0; i < _amount; ++i)
        {
            __removeObtainedItem(_sku);
        }
    }

    public void loadPersistence(JSONNode _obtainedItems)
    {
        // Definitions are rebuilt first, so later lookups use the current content.
        __createPotions();

        if(_obtainedItems != null)
        {
            // A non-null node replaces the whole owned list; a null node keeps the current one.
            mObtainedItems = new List<string>();
            var _skusObject = _obtainedItems.AsObject.GetKeys();
            for(int k = 0; k < _skusObject.Count; ++k)
            {
                string _sku = _skusObject[k].ToString().Replace("\"", string.Empty);
                // The node is expected to be an object mapping sku to count, so {"p":2} adds p
                // twice. Unlike addObtainedItem, these skus are not checked against the
                // definitions.
                int _count = _obtainedItems[_sku].AsInt;
                for (int j = 0; j < _count; ++j)
                {
                    mObtainedItems.Add(_sku);
                }
            }
        }
    }

    public string getSkuForSize(eSize _size)
    {
        if(mPotionUsages != null)
        {
            // Returns the first sku of that size in enumeration order; if several potions share a
            // size, that order decides which sku is returned.
            foreach(KeyValuePair<string, TPotionUsage> _pair in mPotionUsages)
            {
                if(_pair.Value.Size == _size)
                {
                    return _pair.Key;
                }
            }
        }
        // An empty string means no potion of that size is defined, and both addForSize overloads
        // test for it.
        return string.Empty;
    }

    public TPotionUsage get(string _sku)
    {
        if (mPotionUsages != null && mPotionUsages.ContainsKey(_sku))
        {
            return mPotionUsages[_sku];
        }
        return null;
    }

    public int countObtained(string _sku)
    {
        int _count = 0;
        if(mObtainedItems != null)
        {
            foreach(string _id in mObtainedItems)
            {
                if(_id == _sku)
                {
                    _count++;
                }
            }
        }
        return _count;
    }


    public void addForSize(eSize _size)
    {
        // The list is created even when no sku matches the size.
        if (mObtainedItems == null)
        {
            mObtainedItems = new List<string>();
        }
        string _sku = getSkuForSize(_size);
        if (_sku != string.Empty)
        {
            mObtainedItems.Add(_sku);
        }
    }

    public void addForSize(eSize _size, int _amount)
    {
        if (mObtainedItems == null)
        {
            mObtainedItems = new List<string>();
        }
        string _sku = getSkuForSize(_size);
        if (_sku != string.Empty)
        {
            // Adds the same sku _amount times; a zero or negative amount adds nothing.
            for(int i = 0; i < _amount; ++i)
            {
                mObtainedItems.Add(_sku);
            }
        }
    }

    #region helpers
    public static string getIconForSize(eSize _size)
    {
        switch(_size)
        {
            case eSize.E_SMALL:
                return "UI/Assets/Icons/potion-l1";
            case eSize.E_MEDIUM:
                return "UI/Assets/Icons/potion-l2";
            case eSize.E_BIG:
                return "UI/Assets/Icons/potion-l3";
        }
        // Reached only for a value outside the three defined sizes.
        return string.Empty;
    }

    public static string getFullTIDForSize(eSize _size, bool _plural)
    {
        // Builds, for example, TID_MEDIUM_POTION_PLURAL for E_MEDIUM with _plural true; a value
        // outside the three sizes gives TID__POTION_SINGULAR or TID__POTION_PLURAL.
        string _str = "TID_";
        switch (_size)
        {
            case eSize.E_SMALL:
                _str += "SMALL";
                break;
            case eSize.E_MEDIUM:
                _str += "MEDIUM";
                break;
            case eSize.E_BIG:
                _str += "BIG";
                break;
        }

        _str += "_POTION_";

        if(_plural)
        {
            _str += "PLURAL";
        }else
        {
            _str += "SINGULAR";
        }
        return _str;
    }
    #endregion
}
