/*
 * Declares a MonoBehaviour component with an empty constructor and no other members.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInteractableElement : MonoBehaviour {

    public UIInteractableElement()
    {

    }
}
