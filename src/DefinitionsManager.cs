using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Holds every loaded definition table as category name → (sku → DefinitionNode). Lookups hand back
/// the stored objects themselves, so a caller that changes a node or a returned table changes the
/// shared data.
/// </summary>
public class DefinitionsManager
{
    /// <summary>
    /// NUMERIC is 0, so it is the value of a SortType that has not been set.
    /// </summary>
    public enum SortType
    {
        NUMERIC     = 0,
        ALPHABETIC  = 1,
        ALPHANUMERIC = 2
    }
    
    /// <summary>
    /// Created lazily by SharedInstance. The constructor is public, so other instances can exist,
    /// and they do not share tables with this one.
    /// </summary>
    private static DefinitionsManager   s_pInstance             = null;

    private bool                        m_bInitialised          = false;

    //DLCs
    private bool                        m_bAvoidDeltaContent    = false;

    
    //Map of game definition files to read on Load
    private Dictionary<string, string[]>                            m_kDefinitionFiles  = new Dictionary<string, string[]>();

    //This map will contain all the different game definitions, the key for this map is the name of the file
    private Dictionary<string, Dictionary<string, DefinitionNode>>  m_kDefinitonsMap    = new Dictionary<string, Dictionary<string, DefinitionNode>>();
    //List of sku names by category
    private Dictionary<string, List<string>>                        m_skusByCategory    = new Dictionary<string, List<string> >();

    public DefinitionsManager () 
    {
    }

    /*************************************************************************************************************************
     * Public
     *************************************************************************************************************************/
    
    public static DefinitionsManager SharedInstance
    {
        get
        {
            if (s_pInstance == null)
            {
                s_pInstance = new DefinitionsManager();
            }
            return s_pInstance;
        }
    }

    /// <summary>
    /// The file map is copied, so later changes to the caller's dictionary do not change what
    /// Reload reads; the string arrays inside it are still shared. bAvoidDeltaContent is fixed here
    /// and read by every later load.
    /// </summary>
    public void Initialise(ref Dictionary<string, string[]> kDefinitionFiles, bool bAvoidDeltaContent = false)
    {
        Debug.Log("LOAD DEFINITIONS");
        m_bAvoidDeltaContent = bAvoidDeltaContent;
        m_kDefinitionFiles = new Dictionary<string, string[]> (kDefinitionFiles);
        LoadDefinitionFiles();
        // Set only after the first load returns. If parsing throws, the flag stays false and
        // Reload does nothing.
        m_bInitialised = true;
    }

    /// <summary>
    /// Rebuilds every table from the file map given to Initialise. Before Initialise it does
    /// nothing.
    /// </summary>
    public void Reload()
    {
        if (m_bInitialised == true)
        {
            LoadDefinitionFiles();
        }
    }

    /// <summary>
    /// Merges one file into strCategory, creating the table if needed. With deltas off it returns
    /// false only when the asset is missing. With deltas on it returns false only for a CRC or
    /// password result.
    /// </summary>
    private bool LoadDefinitionsFile(string strCategory, string strFilename, bool bAvoidToAddDefinitions = false, bool bUseOriginalFile = false) 
    {

        if (m_bAvoidDeltaContent == true)
        {
            // Resources.Load takes a path relative to a Resources folder, without the extension.
            TextAsset kFile = (TextAsset)Resources.Load(strFilename, typeof(TextAsset));

            if (kFile == null)
            {
                Debug.LogError("Could not load text asset " + strFilename);
                return false;
            }

            string strFileContent = kFile.text;
            Dictionary <string, DefinitionNode> kCategory;

            if (m_kDefinitonsMap.ContainsKey(strCategory))
            {
                kCategory = m_kDefinitonsMap[strCategory];
            }
            else
            {
                kCategory = new Dictionary<string, DefinitionNode>();
                m_kDefinitonsMap.Add(strCategory, kCategory);
            }
            AddDefinitionsToDictionary(strFileContent, strCategory, ref kCategory);
        }
        else 
        {
            bool result = true;
            bool resultPass = true;
            ContentDeltaManager.eDeltaContentResult eResult = ContentDeltaManager.eDeltaContentResult.E_DELTA_CONTENT_UNKNOWN;
            string strOriginalFileContent = string.Empty;
            // The unpatched text is returned alongside the patched one, so this call can fall back
            // to it.
            string strFileContent = ContentDeltaManager.SharedInstance.ProcessContentDeltasForFile(strFilename, out strOriginalFileContent, out eResult, bAvoidToAddDefinitions, bUseOriginalFile);

            if (eResult == ContentDeltaManager.eDeltaContentResult.E_DELTA_CONTENT_CRC_ISSUE)
                result = false;

            // In case of security problems, we return true so we don't try to download again the content.
            // We'll keep trying getting the password when authenticating.
            if (eResult == ContentDeltaManager.eDeltaContentResult.E_DELTA_CONTENT_PASSWORD_ISSUE)
                resultPass = false;

            // We only add the definitions if we are not avoiding to do so
            if (bAvoidToAddDefinitions == false)
            {
                // in case we have processed the file successfully or there are no deltas, we have to add the definitions. Don't include the reusing original file path.
                // eDeltaContentResult.E_DELTA_CONTENT_NOT_READY - We do this to allow the game to keep working if something goes wrong with the downloads
                // We should enter here when
                //   - everything has been processed when the file has deltas
                //   - if it has delta   s but something goes wrong when processing (not enough space, not correct crc, etc)
                //   - when the file has no deltas to process (ER_NOT_READY equivalent to return contents of original file)
                //   - if something goes wrong, we fallback to original file
                if (eResult == ContentDeltaManager.eDeltaContentResult.E_DELTA_CONTENT_OK || eResult == ContentDeltaManager.eDeltaContentResult.E_DELTA_CONTENT_NOT_READY ||
                    eResult == ContentDeltaManager.eDeltaContentResult.E_DELTA_CONTENT_PASSWORD_ISSUE ||
                    (eResult == ContentDeltaManager.eDeltaContentResult.E_DELTA_CONTENT_CRC_ISSUE && bUseOriginalFile == true)
                )
                {
                    Dictionary<string, DefinitionNode> kCategory;

                    if (m_kDefinitonsMap.ContainsKey(strCategory))
                    {
                        kCategory = m_kDefinitonsMap[strCategory];
                    }
                    else
                    {
                        kCategory = new Dictionary<string, DefinitionNode>();
                        m_kDefinitonsMap.Add(strCategory, kCategory);
                    }

                    // LoadDefinitionFiles sets this when any file failed. Every file is then
                    // parsed from its original text, so patched and unpatched files are never
                    // mixed.
                    if (bUseOriginalFile == true)
                    {
                        AddDefinitionsToDictionary(strOriginalFileContent, strCategory, ref kCategory);
                    }
                    else
                    {
                        AddDefinitionsToDictionary(strFileContent, strCategory, ref kCategory);
                    }
                }
            }
            // A CRC result and a password result both count as failure.
            return result && resultPass;
        }
        return true;
    }

    /// <summary>
    /// With deltas on, this makes two passes. The first only applies deltas to files that have them
    /// and does not parse anything. The second parses every file, from the patched text or, after
    /// any failure, from the originals. The tables are cleared first, so nothing from a previous
    /// load survives.
    /// </summary>
    private void LoadDefinitionFiles()
    {
        m_kDefinitonsMap.Clear();
        m_skusByCategory.Clear();

        if (m_bAvoidDeltaContent == true) 
        {
            foreach(KeyValuePair<string, string[]> pair in m_kDefinitionFiles)
            {
                string[] kFiles = pair.Value;

                for(int i = 0; i < kFiles.Length; ++i)
                {
                    LoadDefinitionsFile(pair.Key, kFiles[i]);

                }
            }
        }
        else 
        {
            bool hasReplacedContent = false;

            foreach(KeyValuePair<string, string[]> pair in m_kDefinitionFiles)
            {
                string[] kFiles = pair.Value;

                for(int i = 0; i < kFiles.Length; ++i)
                {
                    // We only have to take one look at a delta of the very same filename in order to process all of them, and not to add the definitions for any other delta
                    // file process. This allow us to access the file and process it without doing all the parsing (as it's not the final state of the file
                    if (ContentDeltaManager.SharedInstance.IsFileWithDeltas(kFiles[i]).Count > 0)
                    {
                        // Passing true, false applies the deltas without parsing. A false result
                        // means a CRC or password problem.
                        if (!LoadDefinitionsFile(pair.Key, kFiles[i], true, false))
                        {
                            hasReplacedContent = true;
                            // Stops checking the remaining files of this category; other
                            // categories are still checked.
                            break;
                        }      
                    }
                }
            }

            // Seek for password issues
            if (ContentDeltaManager.SharedInstance.IsTherePasswordIssue())
                hasReplacedContent = true;

            // If we have found an issue reloading the files (integrity, size, CRC issue), we have to reprocess *all* the resources
            // with the original file and not process the files with individual missing deltas
            foreach(KeyValuePair<string, string[]> pair in m_kDefinitionFiles)
            {
                string[] kFiles = pair.Value;

                for(int i = 0; i < kFiles.Length; ++i)
                {
                    // At the end we always add the the definitions with the result of processing deltas (or if there is an issue and we want
                    // we want to keep with original
                    LoadDefinitionsFile(pair.Key, kFiles[i], false, hasReplacedContent);

                }
            }


            // The server revision is accepted only when every file was built from deltas without a
            // failure.
            if (hasReplacedContent == false && ContentDeltaManager.SharedInstance.AreContentDeltasDownloadedAndReady())
            {
                ContentDeltaManager.SharedInstance.ContentIsReadyForServerRevision();            
            }
        }
    }

    //Add the definitions to the definition dictionary. Returns false if there is a repeat sku definition in the file
    public bool AddDefinitionsToDictionary(string strFileContent, string strCategory, ref Dictionary<string, DefinitionNode> kCategory)
    {
        XmlDocument kFile = new XmlDocument();
        // A null resolver stops the parser from fetching external DTDs or entities that the file
        // names.
        kFile.XmlResolver = null;

        kFile.LoadXml(strFileContent);

        // Reads Definition elements that are direct children of a Definitions element, at any
        // depth in the document.
        XmlNodeList kDefinitionList = kFile.SelectNodes("//Definitions/Definition");
        List<string> kDefinitionsAdded = new List<string>();
        foreach(XmlNode kDefinition in kDefinitionList)
        {
            // Fill definition node
            DefinitionNode kDefinitionNode = new DefinitionNode();
            kDefinitionNode.LoadFromXml(kDefinition);
            // search searches the category of the definition by the sku value
            string strSku = kDefinitionNode.Get("sku");
            // Skus are dictionary keys compared ordinally, so case matters.
            if (!kCategory.ContainsKey(strSku))
            {
                kCategory.Add(strSku, kDefinitionNode);
                kDefinitionsAdded.Add(kDefinitionNode.sku);
            }
            else
            {
                Debug.LogWarning("This category already contains an sku : " + strSku + " in category " + strCategory);
                // On a duplicate, every sku this call added is removed, so a file is merged whole
                // or not at all. Entries from earlier files stay, and m_skusByCategory keeps its
                // previous list. Example: a file adds a and b, then repeats a, so a and b are
                // removed and false is returned.
                for (int i = 0; i < kDefinitionsAdded.Count; ++i)
                {
                    kCategory.Remove(kDefinitionsAdded[i]);
                }
                return false;
            }
        }
        if (m_skusByCategory.ContainsKey(strCategory))
            m_skusByCategory[strCategory].AddRange(kDefinitionsAdded);
        else
            m_skusByCategory[strCategory] = kDefinitionsAdded;
        return true;
    }

    
    //Get the definition node from the dictionary with the specified sku
    public DefinitionNode GetDefinition(string strSKU)
    {
        //We have to look into every category to get the sku
        foreach(KeyValuePair<string, Dictionary<string, DefinitionNode>> category in m_kDefinitonsMap)
        {
            // Returns the first match in enumeration order, which Dictionary does not define. A
            // sku present in two categories may come from either.
            Dictionary<string, DefinitionNode> kCategory = category.Value;
            if (kCategory.ContainsKey(strSKU))
            {
                return kCategory[strSKU];
            }
        }
        return null;
    }

    //Get the definition node from the dictionary with the specified sku
    public DefinitionNode GetDefinition(string strCategory, string strSKU)
    {
        if (m_kDefinitonsMap.ContainsKey(strCategory))
        {
            Dictionary<string, DefinitionNode> kCategory = m_kDefinitonsMap[strCategory];
            if (kCategory.ContainsKey(strSKU))
            {
                return kCategory[strSKU];
            }
        }
        return null;
    }

    //Get all the definitions form a category which have the prefix
    public List<DefinitionNode> GetDefinitionsWithPrefix(string strCategory, string strPrefix)
    {
        List<DefinitionNode> defList = new List<DefinitionNode>();

        if (m_kDefinitonsMap.ContainsKey(strCategory))
        {
            Dictionary<string, DefinitionNode> kCategory = m_kDefinitonsMap[strCategory];

            foreach(KeyValuePair<string, DefinitionNode> kPair in kCategory)
            {
                // StartsWith(string) compares using the current culture. An empty prefix matches
                // every sku.
                if (kPair.Key.StartsWith(strPrefix))
                {
                    defList.Add(kPair.Value);
                }
            }
        }

        return defList;
    }

    //Get the category of a sku
    public string GetCategoryForSku(string strSKU)
    {
        //We have to look into every category to get the sku
        foreach(KeyValuePair<string, Dictionary<string, DefinitionNode>> category in m_kDefinitonsMap)
        {
            Dictionary<string, DefinitionNode> kCategory = category.Value;
            if (kCategory.ContainsKey(strSKU))
            {
                return category.Key;
            }
        }
        // Returns an empty string, not null, when no category holds the sku.
        return string.Empty;
    }

    private string GetSkuPrefx(string strSKU)
    {
        int iLastIndex = strSKU.LastIndexOf('_');
        if (iLastIndex != -1)
        {
            return strSKU.Substring(0, iLastIndex);
        }
        return strSKU;
    }

    //Return the definition category for the specified category
    public Dictionary<string, DefinitionNode> GetDefinitions(string strCategory)
    {
        // Returns the live table, not a copy, and null for an unknown category.
        if (m_kDefinitonsMap.ContainsKey(strCategory))
        {
            return m_kDefinitonsMap[strCategory];
        }
        return null;
    }

    //Return the definition category for the specified category
    public void GetDefinitions(string strCategory, ref List<DefinitionNode> kOutList)
    {
        // For an unknown category, kOutList is left as it was, not cleared.
        if (m_kDefinitonsMap.ContainsKey(strCategory))
        {
            kOutList.Clear();
            Dictionary<string, DefinitionNode> defMap = m_kDefinitonsMap[strCategory];
            foreach(KeyValuePair<string, DefinitionNode> kPair in defMap)
            {
                kOutList.Add(kPair.Value);
            }
        }
    }
    public List<DefinitionNode> GetDefinitionsWithType(string strCategory, string strType)
    {
        // Returns an empty list for an unknown category, while GetDefinitionsByVariable returns
        // null.
        List<DefinitionNode> definitionsList = new List<DefinitionNode>();

        if (m_kDefinitonsMap.ContainsKey(strCategory))
        {
            Dictionary<string, DefinitionNode> kCategory = m_kDefinitonsMap[strCategory];

            foreach(DefinitionNode kDefinition in kCategory.Values)
            {
                if (kDefinition.Get("type").Equals(strType))
                {
                    definitionsList.Add(kDefinition);
                }
            }
        }

        return definitionsList;
    }
    /// <summary>
    /// Returns only the first match in enumeration order. Use GetDefinitionsByVariable when several
    /// definitions can share the value.
    /// </summary>
    public DefinitionNode GetDefinitionByVariable(string strCategory, string strVariable, string strValue)
    {   
        if (m_kDefinitonsMap.ContainsKey(strCategory))
        {
            Dictionary<string, DefinitionNode> kCategory = m_kDefinitonsMap[strCategory];

            foreach(DefinitionNode kDefinition in kCategory.Values)
            {
                if (kDefinition.Get(strVariable).Equals(strValue))
                {
                    return kDefinition;
                }
            }
        }
        return null;
    }
    public List<DefinitionNode>GetDefinitionsByVariable(string _category, string _variable, string _value) 
    {
	    if(m_kDefinitonsMap.ContainsKey(_category))
	    {
		    List<DefinitionNode>strResult = new List<DefinitionNode>();
		    Dictionary<string, DefinitionNode> kCategory = m_kDefinitonsMap[_category];
            foreach(DefinitionNode kDefinition in kCategory.Values)
            {
                if (kDefinition.Get(_variable).Equals(_value))
                {
                    strResult.Add(kDefinition);
                }
            }
            return strResult;
	    }
	    // Returns null, not an empty list, for an unknown category.
	    return null;
    }
    public List<string> GetSkuList(string _category)
    {
        // Returns the stored list itself, so changing it changes the manager's copy. An unknown
        // category gets a fresh empty list.
        if (m_skusByCategory.ContainsKey(_category))
            return m_skusByCategory[_category];
        else
            return new List<string>();
    }

    /// <summary>
    /// Sorts in place. List.Sort is unstable, so definitions with equal values can end up in any
    /// order.
    /// </summary>
    public void SortByProperty(ref List<DefinitionNode> _defs, string _propertyID, SortType _sortType) 
    {
	    switch( _sortType )
	    {
		    case SortType.NUMERIC:
			    _defs.Sort(delegate(DefinitionNode x, DefinitionNode y) 
			    {
                    // A missing value counts as double.MaxValue, so definitions without the
                    // property sort last.
                    double valueX = x.GetAsDouble(_propertyID, double.MaxValue);
                    double valueY = y.GetAsDouble(_propertyID, double.MaxValue);
				    return valueX.CompareTo(valueY);
			    });
			    break;

		    case SortType.ALPHABETIC:
			    _defs.Sort(delegate(DefinitionNode x, DefinitionNode y) 
			    {
                    // A missing value counts as empty and sorts first. string.Compare here is
                    // culture-sensitive.
                    string valueX = x.GetAsString(_propertyID, string.Empty);
                    string valueY = y.GetAsString(_propertyID, string.Empty);
				    return string.Compare(valueX, valueY); 
			    });
			    break;
		    case SortType.ALPHANUMERIC:
			    // One comparer is built per call and reused for every comparison.
			    AlphanumComparatorFast comparer = new AlphanumComparatorFast();
			    _defs.Sort(delegate(DefinitionNode x, DefinitionNode y) 
			    {
                    string valueX = x.GetAsString(_propertyID, string.Empty);
                    string valueY = y.GetAsString(_propertyID, string.Empty);
					return comparer.Compare(valueX, valueY);
			    });
			    break;
	    }
    }
}
