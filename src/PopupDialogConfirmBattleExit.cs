/*
 * Asks whether to leave a battle. configure reads a sku and a target game state from a
 * comma-separated parameter and wires the Yes and No buttons. Yes changes to the target state with
 * that sku, and No, which is also the back action, returns to the playing state. Both then close
 * the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupDialogConfirmBattleExit : IPopup
{
	private GameObject mGOBody = null;

    private string mSku;
    /// <summary>
    /// Target state for Yes; it stays as the playing state when the parameter names an unrecognised
    /// state.
    /// </summary>
    private ManagerGameFlow.eGameState mToGameState = ManagerGameFlow.eGameState.E_PLAYING;
    //------------------------------------------------------------------------//
    public override string NavBar
	{
		get { return string.Empty; }
	}
	
	//------------------------------------------------------------------------//
	public override INavBar.eItem[] NavBarComponents
	{
		get { return null; }
	}
	
	//------------------------------------------------------------------------//
	public override System.Action BackCallback
	{
		// Back behaves like No and resumes play.
		get { return __no; }
	}
	
	//------------------------------------------------------------------------//
	public override bool IsFullyLoaded
	{
		get { return true; }
	}

	//------------------------------------------------------------------------//
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}
	
	
	//------------------------------------------------------------------------//
	// CALLBACKS  															  //
	//------------------------------------------------------------------------//
	private void __yes()
	{
        // Passes the stored sku as the only state argument; there is no completion callback, so
        // close follows the request right away.
        ManagerGameFlow.getThis().changeState(mToGameState, null, mSku, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

        close();
	}
	
	//------------------------------------------------------------------------//
	private void __no()
	{
        // Requests the playing state with no arguments, so the battle carries on.
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_PLAYING, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

        close();
	}
	
	//------------------------------------------------------------------------//
	// MANDATORY METHODS														//
	//------------------------------------------------------------------------//
	public override void configure( string _params="" )
	{
        // An empty parameter leaves everything unset, and the buttons are not wired.
        if (_params != string.Empty)
        {
            // Expects "sku,STATE". For example, "r1,E_MAP_DETAIL" gives the sku "r1" and the
            // map-detail target. Any other number of parts skips the setup, including the button
            // wiring.
            string[] split = _params.Split(',');
            if (split.Length == 2)
            {
                mSku = split[0];
                // The second part is compared with the enum names as strings, so it must match
                // exactly, including case.
                if (split[1] == ManagerGameFlow.eGameState.E_MAP_DETAIL.ToString())
                {
                    mToGameState = ManagerGameFlow.eGameState.E_MAP_DETAIL;
                }
                else if (split[1] == ManagerGameFlow.eGameState.E_SD_MAP_DETAIL.ToString())
                {
                    mToGameState = ManagerGameFlow.eGameState.E_SD_MAP_DETAIL;
                }
                else if (split[1] == ManagerGameFlow.eGameState.E_CITY_BUILDING.ToString())
                {
                    mToGameState = ManagerGameFlow.eGameState.E_CITY_BUILDING;
                }
                else if (split[1] == ManagerGameFlow.eGameState.E_ARENA.ToString())
                {
                    mToGameState = ManagerGameFlow.eGameState.E_ARENA;
                }

                // Buttons are only found and wired when the parameter parsed into two parts.
                Transform[] aTransform = gameObject.GetComponentsInChildren<Transform>();
                foreach (Transform child in aTransform)
                {
                    if (child.name == "ButtonYes")
                    {
                        // Removing before adding keeps a single listener when configure runs again
                        // on the same instance.
                        child.GetComponent<Button>().onClick.RemoveListener(__yes);
                        child.GetComponent<Button>().onClick.AddListener(__yes);
                    }
                    else if (child.name == "ButtonNo")
                    {
                        child.GetComponent<Button>().onClick.RemoveListener(__no);
                        child.GetComponent<Button>().onClick.AddListener(__no);
                    }
                    else if (child.name == "Body")
                    {
                        mGOBody = child.gameObject;
                    }
                }
            }
        }
    }
	
	//------------------------------------------------------------------------//
	public override void update(){}
	//------------------------------------------------------------------------//
	public override void forceClose(){}
	
	//------------------------------------------------------------------------//
	public override void translate()
	{
	}

}
