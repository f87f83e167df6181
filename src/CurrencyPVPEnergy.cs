/*
 * Shows PVP energy as "value / max" with a countdown and a tap-to-toggle tooltip, using the same
 * structure as the energy display. Awake finds the "Text", "MiniTooltipEnergy" and "Time"
 * descendants by name. Update refreshes the texts every frame and runs a two-state machine that
 * plays the appear or disappear trigger when the text object is pressed.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;
using UnityEngine.UI;

public class CurrencyPVPEnergy : ICurrency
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
            // The suffix comes from PlayerProfile's MaxPVPEnergy and is set only once here.
            mGOText.GetComponent<NumericUpdater>().Post = " / " + PlayerProfile.Instance.MaxPVPEnergy;
            mGOText.GetComponent<NumericUpdater>().setNumberFormat(UIUtils.eNumberFormatType.E_NORMAL_LETTER_MULTIPLIER, false);
        }
    }

    void Update()
    {
        // Every frame we update the text of the PVP energy
		// Grab value from PlayerProfile
        if (mGOText != null)
        {
            mGOText.GetComponent<NumericUpdater>().setValue(PlayerProfile.Instance.getCurrency(Currency.eType.E_PVP_ENERGY));
        }
        if (mGOTime != null)
        {
            // The countdown reads SecondsLeft from the same EnergyBuilding RateCurrency that the
            // regular energy display reads.
            mGOTime.GetComponent<Text>().text = TimeUtils.GetHMS((long)PlayerProfile.Instance.EnergyBuilding.GetComponent<RateCurrency>().SecondsLeft);
        }

		switch(mState)
		{
			case eState.E_IDLE:
				// The open condition compares the regular E_ENERGY balance with AvatarManager's
				// MaxRefillEnergy, not the PVP values shown in the text; closing from E_SHOWING is
				// unconditional.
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
