/*
 * Keeps the evolution item catalogue, the priced item combinations (patterns) and the player's
 * inventory of obtained items and books. Items and patterns are built from the definitions store.
 * Patterns are filtered against the item catalogue, so items must be built first, and both
 * reloadContent and loadPersistence keep that order. The inventory is a flat list holding one sku
 * per unit: reload fills it from default definitions, loadPersistence can replace it from saved
 * JSON, and the add and remove methods change it. Static helpers turn item type and size into text
 * ids and icon paths.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class EvolveItemsManager : IContentManager
{
    //--------------------------------------------------------
    public class TEvolveItem
    {
        public enum eSize { E_SMALL, E_BIG };
        public enum eType { E_FIRE, E_WATER, E_AIR, E_EARTH, E_CHIMERA, E_ANIMA, E_MATERIA };

        private TEvolveItem() { }
        public TEvolveItem(string _sku, string _name, eType _type, eSize _size, string _typeStr, string _sizeStr)
        {
            mSku = _sku;
            mName = _name;
            mType = _type;
            mSize = _size;
            mTypeStr = _typeStr;
            mSizeStr = _sizeStr;
        }

        private string mSku;
        public string Sku{ get { return mSku; } }

        private string mName;
        public string Name{ get { return mName; } }

        private string mTypeStr;
        public string TypeStr { get { return mTypeStr; } }

        private string mSizeStr;
        public string SizeStr { get { return mSizeStr; } }

        private eType mType;
        public eType Type { get { return mType; } }

        private eSize mSize;
        public eSize Size { get { return mSize; } }

        /// <summary>
        /// The image name is just the raw type string, so both sizes of one type share it.
        /// </summary>
        public string ImageName { get { return mTypeStr; } }

        public Vector3 Scale
        {
            get
            {
                // Small items are drawn at 80% scale: a small item yields (0.8, 0.8, 0.8) and a
                // big one (1, 1, 1).
                if(mSize == eSize.E_SMALL)
                {
                    return (Vector3.one * 0.8f);
                }
                else
                {
                    return Vector3.one;
                }
            }
        }
    }

    //--------------------------------------------------------
    public class TEvolveItemPattern
    {
        private TEvolveItemPattern() { }

        public TEvolveItemPattern(int _sc)
        {
            mSoftCurrency = _sc;
            mItems = new List<TEvolveItemPatternItem>();
        }

        private int mSoftCurrency;
        public int SC{ get { return mSoftCurrency; } }

        private List<TEvolveItemPatternItem> mItems;
        public int Count { get { return mItems != null ? mItems.Count : 0; } }

        public void addItem(string _sku, int _amount)
        {
            mItems.Add(new TEvolveItemPatternItem(_sku, _amount));
        }

        /// <summary>
        /// Bounds-checked: a position outside 0..Count-1 returns null instead of throwing.
        /// </summary>
        public TEvolveItemPatternItem getItemAt(int _position)
        {
            if(mItems != null 
            && _position >= 0 && _position < mItems.Count)
            {
                return mItems[_position];
            }

            return null;
        }

        public class TEvolveItemPatternItem
        {
            private TEvolveItemPatternItem() { }
            public TEvolveItemPatternItem(string _sku, int _amount)
            {
                mAmount = _amount;
                mItemSku = _sku;
            }

            private int mAmount;
            public int Amount { get { return mAmount; } }

            private string mItemSku;
            public string Sku { get { return mItemSku; } }
        }
    }

    //--------------------------------------------------------
    private Dictionary<string, TEvolveItem> mEvolveItems;
    /// <summary>
    /// Pattern table keyed by definition key. It is built after mEvolveItems because its slots are
    /// filtered through existsItem.
    /// </summary>
    private Dictionary<string, TEvolveItemPattern> mEvolveItemPatterns;
    /// <summary>
    /// Inventory with one entry per unit: owning three of an item means three equal skus in the
    /// list, so per-sku counts come from scanning.
    /// </summary>
    private List<string> mObtainedItems;
    /// <summary>
    /// Book count, kept apart from the item list. Only loadPersistence and addBook change it;
    /// reloadContent leaves it alone.
    /// </summary>
    private int mObtainedBooks;

    //--------------------------------------------------------
    public List<string> Skus { get { return mEvolveItems != null ? mEvolveItems.Keys.ToList() : new List<string>(); } }

    //--------------------------------------------------------
    public int CountObtained { get { return mObtainedItems != null ? mObtainedItems.Count : 0; } }

    //--------------------------------------------------------
    private EvolveItemsManager()
    {
        reloadContent();
    }

    //--------------------------------------------------------
    private static EvolveItemsManager sInstance;
    public static EvolveItemsManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new EvolveItemsManager();
                SingletonManager.Instance.addSingleton(sInstance);
            }

            return sInstance;
        }
    }

	//--------------------------------------------------------
    private void __createItems() {
		// The catalogue is replaced rather than cleared, so a reload drops items whose definitions
		// vanished.
		mEvolveItems = new Dictionary<string, TEvolveItem>();

		Dictionary<string, DefinitionNode> lDefs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_EVOLVING_ITEMS);
		
		if(lDefs != null)
		{
			foreach(KeyValuePair<string, DefinitionNode> def in lDefs)
			{
				if(def.Value.Has("name")
				&& def.Value.Has("type")
				&& def.Value.Has("size"))
				{
					string lType = def.Value.Get("type");
					// The initial value is never used: every branch below either assigns a type or
					// skips the definition.
					TEvolveItem.eType lIType = TEvolveItem.eType.E_AIR;
					
					if(lType == "fire"){ lIType = TEvolveItem.eType.E_FIRE; }
					else if(lType == "water"){ lIType = TEvolveItem.eType.E_WATER; }
					else if(lType == "air"){ lIType = TEvolveItem.eType.E_AIR; }
					else if(lType == "earth"){ lIType = TEvolveItem.eType.E_EARTH; }
					else if(lType == "materia"){ lIType = TEvolveItem.eType.E_MATERIA; }
					else if(lType == "chimera"){ lIType = TEvolveItem.eType.E_CHIMERA; }
					else if(lType == "anima"){ lIType = TEvolveItem.eType.E_ANIMA; }
					else continue;
					
					string lSize = def.Value.Get("size");
					TEvolveItem.eSize lISize = TEvolveItem.eSize.E_BIG;
					
					if(lSize == "big"){ lISize = TEvolveItem.eSize.E_BIG; }
					else if(lSize == "small"){ lISize = TEvolveItem.eSize.E_SMALL; }
					else continue;
					
					// The sku is the definition key, and the raw type and size strings are stored
					// alongside the parsed enums.
					mEvolveItems.Add(def.Key, new TEvolveItem(def.Key, def.Value.Get("name"), lIType, lISize, lType, lSize));
				}
			}
		}
	}
	
	//--------------------------------------------------------
	private void __createPatterns() {
		mEvolveItemPatterns = new Dictionary<string, TEvolveItemPattern>();

		Dictionary<string, DefinitionNode> lDefs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_EVOLVING_ITEMS_PATTERNS);
		
		if(lDefs != null)
		{
			foreach(KeyValuePair<string, DefinitionNode> def in lDefs)
			{
				if(def.Value.Has("sc"))
				{
					// The pattern is registered before its slots are read, so a pattern whose
					// slots are all rejected still exists with Count 0.
					mEvolveItemPatterns.Add(def.Key, new TEvolveItemPattern(def.Value.GetAsInt("sc", 0)));
					// Only slots item0 through item4 are read, so a pattern holds at most five
					// entries. For example, item2Sku x with item2Amount 3 adds one entry (x, 3),
					// provided x is in the catalogue.
					for(int lIdx = 0; lIdx < 5; lIdx++)
					{
						if(def.Value.Has("item" + lIdx + "Sku")
						&& def.Value.Has("item" + lIdx + "Amount"))
						{
							string lSku = def.Value.Get("item" + lIdx + "Sku");
							int lAmount = def.Value.GetAsInt("item" + lIdx + "Amount", 0);
							// Slots with an amount of 0 or below, or with a sku missing from the
							// catalogue, are dropped without notice; this check is why items must
							// be created first.
							if(lAmount > 0 && existsItem(lSku))
							{
								mEvolveItemPatterns[def.Key].addItem(lSku, lAmount);
							}
						}
					}
				}
			}
		}
	}
	
	//--------------------------------------------------------
	private void __createObtainedItems() {
		mObtainedItems = new List<string>();

		Dictionary<string, DefinitionNode> lDefs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_EVOLVING_ITEMS_DEFAULT);
		
		if(lDefs != null)
		{
			foreach(KeyValuePair<string, DefinitionNode> def in lDefs)
			{
				if(def.Value.Has("referenceSku"))
				{
					// Each default definition adds one unit of its referenceSku, and that sku is
					// not checked against the catalogue.
					mObtainedItems.Add(def.Value.Get("referenceSku"));
				}
			}
		}
	}

    //--------------------------------------------------------
    public override void reloadContent()
    {
		// Order matters: __createPatterns calls existsItem, so the catalogue must be rebuilt
		// first. Reloading also resets the inventory to the defaults.
		__createItems();
		__createPatterns();
		__createObtainedItems();
    }

    /// <summary>
    /// Adds units on top of the current inventory from a JSON object that maps sku to count,
    /// without checking skus against the catalogue. Quote characters are stripped from each key's
    /// string form before it indexes the node. A count of 0 or below adds nothing, while a key s
    /// with value 2 appends s twice.
    /// </summary>
    public void addEvolveItems(JSONNode _obtainedItems)
    {
        if (_obtainedItems != null)
        {
            ArrayList lKeys = _obtainedItems.AsObject.GetKeys();
            for (int lIdx = 0; lIdx < lKeys.Count; lIdx++)
            {
                string lKey = lKeys[lIdx].ToString().Replace("\"", string.Empty);

                int lCount = _obtainedItems[lKey].AsInt;
                for (int l = 0; l < lCount; l++)
                {
                    mObtainedItems.Add(lKey);
                }
            }
        }
    }

    //--------------------------------------------------------
    public void loadPersistence(JSONNode _obtainedItems, JSONNode _obtainedBooks = null)
    {
		// Rebuilds the catalogue and patterns from definitions but does not load the default
		// items. When saved data is given, it defines the inventory. A null argument leaves the
		// current inventory or book count as it was.
		__createItems();
		__createPatterns();

        if (_obtainedItems != null)
        {
            // A new list, not an append: saved counts replace whatever the inventory held. Keys
            // are parsed the same way as in addEvolveItems.
            mObtainedItems = new List<string>();
            ArrayList lKeys = _obtainedItems.AsObject.GetKeys();
            for (int lIdx = 0; lIdx < lKeys.Count; lIdx++)
            {
                string lKey = lKeys[lIdx].ToString().Replace("\"", string.Empty);

                int lCount = _obtainedItems[lKey].AsInt;
                for (int l = 0; l < lCount; l++)
                {
                    mObtainedItems.Add(lKey);
                }
            }
        }

        if (_obtainedBooks != null)
        {
            mObtainedBooks = _obtainedBooks.AsInt;
        }
    }

    //--------------------------------------------------------
    public int ObtainedBook { get { return mObtainedBooks; } }

    //--------------------------------------------------------
    public bool existsItem(string _sku)
    {
        return (mEvolveItems != null && mEvolveItems.ContainsKey(_sku));
    }

    //--------------------------------------------------------
    public bool existsPattern(string _sku)
    {
        return (mEvolveItemPatterns != null && mEvolveItemPatterns.ContainsKey(_sku));
    }

    //--------------------------------------------------------
    public TEvolveItemPattern getPattern(string _sku)
    {
        if (mEvolveItemPatterns != null && mEvolveItemPatterns.ContainsKey(_sku))
        {
            return mEvolveItemPatterns[_sku];
        }

        return null;
    }

    //--------------------------------------------------------
    public TEvolveItem getItem(string _sku)
    {
        if (mEvolveItems != null && mEvolveItems.ContainsKey(_sku))
        {
            return mEvolveItems[_sku];
        }

        return null;
    }

    //--------------------------------------------------------
    public void addObtainedItem(string _sku)
    {
        // Unknown skus are ignored, so this path cannot add items missing from the catalogue. The
        // null check covers an inventory that was never built.
        if (existsItem(_sku))
        {
            if (mObtainedItems == null)
            {
                mObtainedItems = new List<string>();
            }

            mObtainedItems.Add(_sku);
        }
    }

    //--------------------------------------------------------
    public void addObtainedItem(string _sku, int _amount)
    {
        // Adds one unit per iteration through the checked overload; an amount of 0 or below adds
        // nothing.
        for(int lIdx = 0; lIdx < _amount; lIdx++)
        {
            addObtainedItem(_sku);
        }
    }

    //--------------------------------------------------------
    public void addBook(int _amount)
    {
        // No bounds are applied: a negative amount lowers the count and can take it below zero.
        mObtainedBooks = mObtainedBooks + _amount;
    }

    //--------------------------------------------------------
    public void removeObtainedItem(string _sku)
    {
        // Removes only the first matching unit, then stops. The sku must be in the catalogue, so
        // units recorded under other skus by defaults or addEvolveItems are not removed here.
        if (existsItem(_sku) && mObtainedItems != null)
        {
            for(int lIdx = 0; lIdx < mObtainedItems.Count; lIdx++)
            {
                if(mObtainedItems[lIdx] == _sku)
                {
                    mObtainedItems.RemoveAt(lIdx);
                    return;
                }
            }
        }
    }

    //--------------------------------------------------------
    public void removeObtainedItem(string _sku, int _amount)
    {
        // Removes up to _amount units. When fewer are owned, the extra calls find no match and
        // change nothing.
        for(int lIdx = 0; lIdx < _amount; lIdx++)
        {
            removeObtainedItem(_sku);
        }
    }

    //--------------------------------------------------------
    public int countObtainedItems()
    {
        // Same value as CountObtained: the total number of units across all skus.
        return mObtainedItems != null ? mObtainedItems.Count : 0;
    }

    //--------------------------------------------------------
    public int countObtainedItem(string _sku)
    {
        // Linear count of equal entries: for the list a, b, a and sku a it returns 2.
        int lCount = 0;
        if (mObtainedItems != null)
        {
            foreach (string lSku in mObtainedItems)
            {
                if (lSku == _sku)
                {
                    lCount++;
                }
            }
        }

        return lCount;
    }

    //--------------------------------------------------------
    public List<TEvolveItem> getBySize(TEvolveItem.eSize _size)
    {
        // Result order follows the dictionary's enumeration. The result is an empty list, never
        // null, when nothing matches.
        List<TEvolveItem> lItems = new List<TEvolveItem>();

        if (mEvolveItems != null)
        {
            foreach (KeyValuePair<string, TEvolveItem> item in mEvolveItems)
            {
                if (item.Value != null && item.Value.Size == _size)
                {
                    lItems.Add(item.Value);
                }
            }
        }

        return lItems;
    }

    //--------------------------------------------------------
    public string getSkuBySize(TEvolveItem.eSize _size)
    {
        // Returns the first item of that size met during enumeration, or an empty string when
        // there is none.
        if (mEvolveItems != null)
        {
            foreach (KeyValuePair<string, TEvolveItem> item in mEvolveItems)
            {
                if (item.Value != null && item.Value.Size == _size)
                {
                    return item.Value.Sku;
                }
            }
        }

        return string.Empty;
    }

    //--------------------------------------------------------
    public TEvolveItem.eSize getSizeBySku(string _sku)
    {
        // Scans the entries comparing keys instead of looking one up directly. An unknown sku
        // falls back to E_SMALL, so the result alone does not tell a missing item from a small
        // one.
        if (mEvolveItems != null)
        {
            foreach (KeyValuePair<string, TEvolveItem> item in mEvolveItems)
            {
                if (item.Value != null && item.Key == _sku)
                {
                    return item.Value.Size;
                }
            }
        }

        return TEvolveItem.eSize.E_SMALL;
    }

    //--------------------------------------------------------
    public TEvolveItem.eType getTypeBySku(string _sku)
    {
        // An unknown sku falls back to E_AIR, which looks the same as a real air item.
        if (mEvolveItems != null)
        {
            foreach (KeyValuePair<string, TEvolveItem> item in mEvolveItems)
            {
                if (item.Value != null && item.Key == _sku)
                {
                    return item.Value.Type;
                }
            }
        }

        return TEvolveItem.eType.E_AIR;
    }

    //--------------------------------------------------------
    public static string getTIDByTypeAndSize(TEvolveItem.eType _s_type, TEvolveItem.eSize _size)
    {
        string lResult = string.Empty;

        // Builds the text id in two parts: E_FIRE with E_SMALL gives TID_EVOLVE_ITEM_FIRE_SMALL.
        switch (_s_type)
        {
            case TEvolveItem.eType.E_EARTH: lResult += "TID_EVOLVE_ITEM_EARTH"; break;
            case TEvolveItem.eType.E_AIR: lResult += "TID_EVOLVE_ITEM_AIR"; break;
            case TEvolveItem.eType.E_WATER: lResult += "TID_EVOLVE_ITEM_WATER"; break;
            case TEvolveItem.eType.E_FIRE: lResult += "TID_EVOLVE_ITEM_FIRE"; break;
            case TEvolveItem.eType.E_MATERIA: lResult += "TID_EVOLVE_ITEM_MATERIA"; break;
            case TEvolveItem.eType.E_CHIMERA: lResult += "TID_EVOLVE_ITEM_CHIMERA"; break;
            case TEvolveItem.eType.E_ANIMA: lResult += "TID_EVOLVE_ITEM_ANIMA"; break;
        }

        switch (_size)
        {
            case TEvolveItem.eSize.E_BIG: lResult += "_BIG"; break;
            case TEvolveItem.eSize.E_SMALL: lResult += "_SMALL"; break;
        }

        return lResult;
    }

    //--------------------------------------------------------
    public static string getTIDBySize(TEvolveItem.eSize _size, bool _plural)
    {
        string lResult = string.Empty;

        // For example, E_BIG with _plural true gives TID_BIG_EVOLUTION_ITEM_PLURAL.
        switch (_size)
        {
            case TEvolveItem.eSize.E_BIG: lResult += "TID_BIG_EVOLUTION_ITEM_"; break;
            case TEvolveItem.eSize.E_SMALL: lResult += "TID_SMALL_EVOLUTION_ITEM_"; break;
        }

        if (_plural)
        {
            lResult += "PLURAL";
        }
        else
        {
            lResult += "SINGULAR";
        }

        return lResult;
    }

    //--------------------------------------------------------
    public static string getIconForSku(string _sku)
    {
        // Goes through Instance, so calling this static helper creates and loads the manager if it
        // does not exist yet.
        TEvolveItem lItem = Instance.getItem(_sku);
        if (lItem != null)
        {
            // The path joins the raw type string and a size suffix: type water with size big gives
            // UI/Assets/Evolution Items/water-large. Unknown skus give an empty string.
            string lIcon = "UI/Assets/Evolution Items/" + lItem.TypeStr + "-";
            switch (lItem.Size)
            {
                case TEvolveItem.eSize.E_BIG: lIcon += "large"; break;
                case TEvolveItem.eSize.E_SMALL: lIcon += "small"; break;
            }
            return lIcon;
        }

        return string.Empty;
    }

    //--------------------------------------------------------
    public static string getBookTID(bool _plural)
    {
        return (_plural ? "TID_BOOK_PLURAL" : "TID_BOOK_SINGULAR");
    }

    //--------------------------------------------------------
    public static string getIconForBook()
    {
        return "UI/Assets/Evolution Items/book";
    }
}
