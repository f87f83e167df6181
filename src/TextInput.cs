/*
 * Hooks an InputField on the same object to a text-changed handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TextInput : MonoBehaviour
{
    //--------------------------------------------------------------------------------//

    private void __checkProfanity(ref string _word)
    {
    }
    //--------------------------------------------------------------------------------//
    private string __checkCharacters(string _str)
    {
        _str.Replace("a", string.Empty);

        return _str;
    }
    //--------------------------------------------------------------------------------//
    public void textChanged(string _str)
    {
    }
    //--------------------------------------------------------------------------------//
    private void Awake()
    {
        // Registers textChanged with the InputField's value-changed event, so it runs on every
        // edit.
        gameObject.GetComponent<InputField>().onValueChanged.AddListener(textChanged);
    }
}
