/*
 * A button that returns the player to the city. It closes whichever of a fixed set of screens the
 * player is in, then switches the game flow to E_CITY_BUILDING. Each block checks IAmIn and
 * exists, fetches the screen's object through enqueue, gets its screen component and calls close
 * before changing state. The blocks are separate ifs, so more than one can run and changeState can
 * be called several times in one click.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;

public class Home : MonoBehaviour
{
    void Awake()
    {
        // Requires a Button on this same GameObject; unlike the currency displays, there is no
        // null check before adding the listener.
        gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__goHome);
    }

    void __goHome()
    {
        // Nothing happens unless the player is in the screen and the screen exists. A null object
        // or a missing component skips both the close and the state change for that block.
        if (ScreenManager.Instance.IAmIn("CharacterRunes") && ScreenManager.Instance.exists("CharacterRunes"))
        {
            GameObject go = ScreenManager.Instance.enqueue("CharacterRunes");

            if (go != null)
            {
                ScreenCharacterRunes screen = go.GetComponent<ScreenCharacterRunes>();

                if (screen != null)
                {
                    screen.close();
                    ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING);
                }
            }
        }

        // The collection screen is handled only when the management screen also exists. Both must
        // resolve to their components, then both are closed before a single state change.
        if (ScreenManager.Instance.IAmIn("CharacterCollection") && ScreenManager.Instance.exists("CharacterCollection") &&
            ScreenManager.Instance.exists("CharacterManagement"))
        {
            GameObject go = ScreenManager.Instance.enqueue("CharacterCollection");
			GameObject goManagement = ScreenManager.Instance.enqueue("CharacterManagement");

            if (go != null && goManagement != null)
            {
                ScreenCharacterCollection screen = go.GetComponent<ScreenCharacterCollection>();
				ScreenCharacterManagement screenManagement = goManagement.GetComponent<ScreenCharacterManagement>();

                if (screen != null && screenManagement != null)
                {
                    screen.close();
					screenManagement.close();
                    ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING);
                }
            }
        }

		if (ScreenManager.Instance.IAmIn("CharacterCompare") && ScreenManager.Instance.exists("CharacterCompare"))
		{
			GameObject go = ScreenManager.Instance.enqueue("CharacterCompare");
			
			if (go != null)
			{
				ScreenCharacterCompare screen = go.GetComponent<ScreenCharacterCompare>();
				
				if (screen != null)
				{
					screen.close();
					ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING);
				}
			}
		}
		
        // The three map screens, MapSD, MapDetail and MapSDDetail, follow the same pattern, each
        // closed through its own screen class.
        if (ScreenManager.Instance.IAmIn("MapSD") && ScreenManager.Instance.exists("MapSD"))
        {
            GameObject go = ScreenManager.Instance.enqueue("MapSD");

            if (go != null)
            {
                ScreenMapSD screen = go.GetComponent<ScreenMapSD>();

                if (screen != null)
                {
                    screen.close();
                    ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING);
                }
            }
        }

		if (ScreenManager.Instance.IAmIn("MapDetail") && ScreenManager.Instance.exists("MapDetail"))
		{
			GameObject go = ScreenManager.Instance.enqueue("MapDetail");
			
			if (go != null)
			{
				ScreenMapDetail screen = go.GetComponent<ScreenMapDetail>();
				
				if (screen != null)
				{
					screen.close();
					ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING);
				}
			}
		}

		if (ScreenManager.Instance.IAmIn("MapSDDetail") && ScreenManager.Instance.exists("MapSDDetail"))
		{
			GameObject go = ScreenManager.Instance.enqueue("MapSDDetail");
			
			if (go != null)
			{
				ScreenMapSDDetail screen = go.GetComponent<ScreenMapSDDetail>();
				
				if (screen != null)
				{
					screen.close();
					ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING);
				}
			}
		}

        if (ScreenManager.Instance.IAmIn("CharacterSelection") && ScreenManager.Instance.exists("CharacterSelection"))
        {
            GameObject go = ScreenManager.Instance.enqueue("CharacterSelection");

            if (go != null)
            {
                ScreenCharacterSelection screen = go.GetComponent<ScreenCharacterSelection>();

                if (screen != null)
                {
                    screen.close();
                    ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING);
                }
            }
        }

		// Altar
		if (ScreenManager.Instance.IAmIn("GodAltar") && ScreenManager.Instance.exists("GodAltar"))
		{
			GameObject go = ScreenManager.Instance.enqueue("GodAltar");
			
			if (go != null)
			{
				ScreenGodAltar screen = go.GetComponent<ScreenGodAltar>();

				if (screen != null)
				{
					screen.close();
					ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING);
				}
			}
		}
    }
}
