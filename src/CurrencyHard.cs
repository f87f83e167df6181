/*
 * Shows the hard-currency balance with 1K-style abbreviation and opens the shop when the object's
 * button is clicked, but only while its screen is usable. A coroutine flashes the number orange
 * and back to white. Every frame Update refreshes the value and moves the object to the end of its
 * siblings, so it draws over them.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;
using UnityEngine.UI;

public class CurrencyHard : ICurrency
{
    private GameObject mGOText;

    /// <summary>
    /// Run as a coroutine. After _delay seconds the text is set to white, then cross-faded to
    /// orange over _time. After another _timeBetweenFades seconds it fades back to white over
    /// _time. mGOText must have been found in Awake.
    /// </summary>
    public IEnumerator highlightValue(float _time, float _delay, float _timeBetweenFades)
    {
        yield return new WaitForSeconds(_delay);

        mGOText.GetComponent<Text>().color = Color.white;
        Color tempColor = new Color(1.0f, 165/255.0f, 0.0f);
        mGOText.GetComponent<Text>().CrossFadeColor(tempColor, _time, true, false);
        yield return new WaitForSeconds(_timeBetweenFades);

        mGOText.GetComponent<Text>().CrossFadeColor(Color.white, _time, true, false);
    }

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
            gameObject.GetComponent<Button>().onClick.AddListener(openHCShop);
        }
    }
    
    void Update()
    {
        // Every frame we update the text of the hard currency
		// Grab value from PlayerProfile
        if (mGOText != null)
        {
            mGOText.GetComponent<NumericUpdater>().setValue(PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD));
        }

        // Move ourselves to the top in order to mask the background and all the other UI elements that may pass by
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// CanBeUsed blocks the click while the enclosing screen or popup is still loading; the
    /// object's name and 0 are passed to openShop.
    /// </summary>
    void openHCShop()
    {
        if (CanBeUsed)
        {
            ManagerGameFlow.getThis().openShop(gameObject.name, 0);
        }
    }
}
