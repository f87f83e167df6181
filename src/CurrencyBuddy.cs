/*
 * Shows the player's buddy-point balance: Awake finds a descendant named "Text" and adds a
 * NumericUpdater to it, then Update pushes the current PlayerProfile value into it every frame.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;
using UnityEngine.UI;

public class CurrencyBuddy : ICurrency
{
    private GameObject mGOText;

    void Awake()
    {
        Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
        
        for (int i = 0; i < childs.Length; ++i)
        {
            // If several descendants are named "Text", the last one in traversal order is kept,
            // because each later match overwrites the earlier one.
            if (childs[i].name == "Text")
            {
                mGOText = childs[i].gameObject;
            }
        }
        
        if (mGOText != null)
        {
            mGOText.AddComponent<NumericUpdater>();
        }
    }
    
    void Update()
    {
        // Every frame we update the text of the buddy points
		// Grab value from PlayerProfile
        if (mGOText != null)
        {
            mGOText.GetComponent<NumericUpdater>().setValue(PlayerProfile.Instance.getCurrency(Currency.eType.E_BUDDY_POINTS));
        }
    }
}
