/*
 * When this object has a button, a click opens the shop through ManagerGameFlow, passing only the
 * object's name.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;

public class Shop : MonoBehaviour
{
    void Awake()
    {
        if (gameObject.GetComponent<UnityEngine.UI.Button>() != null)
        {
            gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__openShop);
        }
    }

    void __openShop()
    {
        ManagerGameFlow.getThis().openShop(gameObject.name);
    }
}
