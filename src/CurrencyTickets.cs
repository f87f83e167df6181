/*
 * Shows the ticket balance through a NumericUpdater with its default number format. When the
 * object has a button, it opens the shop while the enclosing screen is usable.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;
using UnityEngine.UI;

public class CurrencyTickets : ICurrency
{
    private GameObject mGOText;

    void Awake()
    {
        Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
        
        for (int i = 0; i < childs.Length; ++i)
        {
            if (childs[i].name == "Text")
            {
                mGOText = childs[i].gameObject;
            }
        }
        
        if (mGOText != null)
        {
            mGOText.AddComponent<NumericUpdater>();
        }

        if (gameObject.GetComponent<Button>() != null)
        {
            gameObject.GetComponent<Button>().onClick.AddListener(openSCShop);
        }
    }
    
    void Update()
    {
        // Every frame we update the text of the tickets
		// Grab value from PlayerProfile
        if (mGOText != null)
        {
            mGOText.GetComponent<NumericUpdater>().setValue(PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS));
        }
    }

    void openSCShop()
    {
        if (CanBeUsed)
        {
            // Passes 2 as the second argument to openShop, where the soft and hard currency
            // displays pass 0.
            ManagerGameFlow.getThis().openShop(gameObject.name, 2);
        }
    }
}
