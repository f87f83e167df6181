/*
 * Shows the energy balance as "value / max", a refill countdown, and a small tooltip that opens
 * and closes when the number is tapped. Awake finds the "Text", "MiniTooltipEnergy" and "Time"
 * descendants by name. Update refreshes both texts every frame. It then runs a two-state machine
 * that plays the appear or disappear trigger on the tooltip whenever a press lands on the text
 * object.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;
using UnityEngine.UI;

public class CurrencyEnergy : ICurrency
{
    enum eState
    {
        E_IDLE,
        E_SHOWING
    }

    private GameObject mGOText;
	private GameObject mGOMiniTooltipEnergy;
    private GameObject mGOTime;
    private eState mState;

    void Awake()
    {
        Transform[] childs = gameObject.GetComponentsInChildren<Transform>();

        for (int i = 0; i < childs.Length; ++i)
        {
            if (childs[i].name == "Text")
            {
                mGOText = childs[i].gameObject;
            }
			else if (childs[i].name == "MiniTooltipEnergy")
			{
				mGOMiniTooltipEnergy = childs[i].gameObject;
			}
            else if (childs[i].name == "Time")
            {
                mGOTime = childs[i].gameObject;
            }
        }

        if (mGOText != null)
        {
            mGOText.AddComponent<NumericUpdater>();
            // The " / max" suffix is built from MaxRefillEnergy only here in Awake and is not
            // refreshed in Update.
            mGOText.GetComponent<NumericUpdater>().Post = " / " + AvatarManager.Instance.MaxRefillEnergy;
            mGOText.GetComponent<NumericUpdater>().setNumberFormat(UIUtils.eNumberFormatType.E_NORMAL_LETTER_MULTIPLIER, false);
        }
    }

    void Update()
    {
        // Every frame we update the text of the energy
		// Grab value from PlayerProfile
        if (mGOText != null)
        {
            mGOText.GetComponent<NumericUpdater>().setValue(PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY));
        }
        if (mGOTime != null)
        {
            // The cast drops the fraction of SecondsLeft, so the countdown shows whole seconds
            // before TimeUtils formats it.
            mGOTime.GetComponent<Text>().text = TimeUtils.GetHMS((long)PlayerProfile.Instance.EnergyBuilding.GetComponent<RateCurrency>().SecondsLeft);
        }

		switch(mState)
		{
			case eState.E_IDLE:
				// The tooltip can open only while energy is at or below the refill maximum.
				// Closing it from E_SHOWING has no such condition, so an open tooltip can still be
				// dismissed after energy rises.
				if (PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY) <= AvatarManager.Instance.MaxRefillEnergy)
				{
					if (UIUtils.hasPressed())
					{
						GameObject go = UIUtils.getTouchedUIGO();
						
						if (go == mGOText)
						{
							mState = eState.E_SHOWING;
							UIUtils.uiTrigger("EnergyAppear", mGOMiniTooltipEnergy);
						}
					}
				}
				break;
				
			case eState.E_SHOWING:
				
				if (UIUtils.hasPressed())
				{
					GameObject go = UIUtils.getTouchedUIGO();
					
					if (go == mGOText)
					{
						mState = eState.E_IDLE;
						UIUtils.uiTrigger("EnergyDisappear", mGOMiniTooltipEnergy);
					}
				}
				break;
		}
    }
}
