///<summary>
///This generated class retrieves the telemetry IDs.
///</summary>
using UnityEngine;
using System.Collections.Generic;

public class GetStatisticsValues : MonoBehaviour
{
    #region Statistics fields

    
    #endregion

    /// <summary>
    /// The collection starts empty, so any lookup by key finds nothing until entries are added.
    /// </summary>
    protected static IDictionary<string, int> collection = new Dictionary<string, int>()
    {
        
    };

    
}
