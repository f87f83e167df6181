/*
 * Rewrites the text of the UI Text component on the same GameObject to match the style picked in
 * the inspector. Awake caches the component and applies the style once. Update then reapplies it
 * only when the displayed text differs from the last text this script wrote, so the script's own
 * writes don't retrigger it but any outside change does. The public update method runs the same
 * check whenever other code asks.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextModifier : MonoBehaviour {
    #region Enumerative

    private enum eStyle {

        E_NONE,
        UPPERCASE,
        LOWERCASE,
        FIRST_UPPERCASE,
        CAMEL_CASE,
        FIRST_UPPERCASE_AND_KEEP_UPPER_CASES
    }
    #endregion

    #region Serialized Atributes
    [SerializeField]
    private eStyle Modifier;

    #endregion
    #region Non serialized Atributes
    private Text mText;
    private string mLastText = string.Empty;
    #endregion

    void Awake() {
        mText = GetComponent<Text>();
        Update();
    }
    #region Private methods
    /// <summary>
    /// Capitalizes each piece between separators (first character upper, rest lower) and writes it
    /// back over a copy of the original characters, so the separators stay where they were. j is
    /// where the current piece starts. An empty piece, from two separators in a row, only moves j
    /// past one separator. Example: "hello  WORLD" split on space gives "hello", "", "WORLD"; j
    /// goes 0, 6, 7, giving "Hello  World".
    /// </summary>
    private void __updateText(params char[] _splitter) {
        string[] pieces = mText.text.Split(_splitter);

        int j = 0;
        char[] chars = mText.text.ToCharArray();
        foreach (string piece in pieces) {
            if (piece.Length == 0) {
                j += 1;
                continue;
            }

            string newString = string.Empty;

            string firstLetter = piece.Substring(0, 1);
            firstLetter = firstLetter.ToUpper();
            string rest = piece.Substring(1);
            rest = rest.ToLower();

            newString = firstLetter + rest;
            
            //a partir do a, atualiza os caracteres.
            for (int i = 0; i < newString.Length; i++) {
                chars[j + i] = newString[i];
            }
            j += piece.Length + 1;
        }
        mText.text = new string(chars);
    }

    private void __updateText() {
        switch (Modifier) {
            case eStyle.E_NONE:
                break;

            case eStyle.UPPERCASE:
                mText.text = mText.text.ToUpper();
                break;
            case eStyle.LOWERCASE:
                mText.text = mText.text.ToLower();
                break;
            case eStyle.FIRST_UPPERCASE: {
                    if (mText.text.Length == 0)
                        break;

                    string firstLetter = mText.text.Substring(0, 1);
                    firstLetter = firstLetter.ToUpper();
                    string rest = mText.text.Substring(1);
                    rest = rest.ToLower();

                    mText.text = firstLetter + rest;
                    break;
                }
            case eStyle.CAMEL_CASE:
                __updateText('\n', ' ');
                break;
            case eStyle.FIRST_UPPERCASE_AND_KEEP_UPPER_CASES: {
                    if (mText.text.Length == 0)
                        break;
                    //FIRST ONLY
                    string firstLetter = mText.text.Substring(0, 1);
                    firstLetter = firstLetter.ToUpper();
                    string rest = mText.text.Substring(1);
                    mText.text = firstLetter + rest;
                    break;
                }
        }
        // Storing the written text is what stops Update from reapplying the style every frame;
        // E_NONE records it too.
        mLastText = mText.text;
    }

    #endregion
    public void update() {
        Update();
    }

    void Update() {
        // mText is null when the object has no Text component, and then nothing is done.
        if (mText != null && mLastText != mText.text) {
            __updateText();
        }
    }

}
