/*
 * Shows the soft-currency balance with 1K-style abbreviation. The object's button opens the shop,
 * but only while the enclosing screen is usable. A coroutine flashes the number cyan and back to
 * white.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;
using UnityEngine.UI;

public class CurrencySoft : ICurrency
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
            mGOText.GetComponent<NumericUpdater>().setNumberFormat(UIUtils.eNumberFormatType.E_1K_LETTER_MULTIPLIER, false);
        }

        if (gameObject.GetComponent<Button>() != null)
        {
            gameObject.GetComponent<Button>().onClick.AddListener(openSCShop);
        }
    }
    
    void Update()
    {
        // Every frame we update the text of the soft currency
		// Grab value from PlayerProfile
        if (mGOText != null)
        {
            mGOText.GetComponent<NumericUpdater>().setValue(PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
        }
    }

    void openSCShop()
    {
        if (CanBeUsed)
        {
            // The shop is opened by this object's name with 0 as the second argument.
            ManagerGameFlow.getThis().openShop(gameObject.name, 0);
        }
    }

    /// <summary>
    /// Run as a coroutine. After _delay seconds the text is set to white and cross-faded to cyan
    /// over _time. After _timeBetweenFades more seconds it fades back to white over _time. mGOText
    /// must already be set by Awake.
    /// </summary>
    public IEnumerator highlightValue(float _time, float _delay, float _timeBetweenFades)
    {
        yield return new WaitForSeconds(_delay);

        mGOText.GetComponent<Text>().color = Color.white;
        mGOText.GetComponent<Text>().CrossFadeColor(Color.cyan, _time, true, false);
        yield return new WaitForSeconds(_timeBetweenFades);
        
        mGOText.GetComponent<Text>().CrossFadeColor(Color.white, _time, true, false);
    }
}
