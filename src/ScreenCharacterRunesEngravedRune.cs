/*
 * Shows one engraved rune and its actions. configure stores three callbacks, wires the power-up,
 * ungrave and close buttons, and hides the panel. setRuneSku shows it only for a sku that
 * RuneManager knows. The buttons then report mRuneSku to their callbacks. Visibility lives
 * entirely in the CanvasGroup, which isRuneSelected reads back through alpha.
 */
using UnityEngine;
using UnityEngine.UI;
public class ScreenCharacterRunesEngravedRune : MonoBehaviour {

    private RuneManager.TRune mRune;
    private System.Action<string> mCallbackWhenUngrave = null;
    private System.Action mCallbackWhenClose = null;
    private string mRuneSku = string.Empty;
    private System.Action<string> mCallbackWhenPowerup = null;

    /// <summary>
    /// Hiding also stops input and raycasts, so the invisible panel does not block what lies behind
    /// it.
    /// </summary>
    public bool Visible{
        set{
            CanvasGroup _cg = gameObject.GetComponent<CanvasGroup>();
            _cg.alpha = (value?1f:0);
            _cg.interactable = value;
            _cg.blocksRaycasts = value;
        }
    }

    #region USER_INPUT
    private void __hide(){
        Visible = false;
        if (mCallbackWhenClose != null) {
            mCallbackWhenClose.Invoke();   
        }
    }
    private void __ungrave() {
        if (mCallbackWhenUngrave != null) {
            mCallbackWhenUngrave.Invoke(mRuneSku);    
        }
    }

    /// <summary>
    /// After this, refresh does nothing, because setRuneSku ignores null. Ungrave and power-up
    /// would pass null to their callbacks.
    /// </summary>
    public void ungraved() {
        mRuneSku = null;
    }

    private void _powerup() {
        if (mCallbackWhenPowerup != null) {
            mCallbackWhenPowerup.Invoke(mRuneSku);    
        }
    }

    #endregion
    public void configure(System.Action<string> _callbackWhenUngrave, System.Action _callbackWhenClose, System.Action<string> _callbackWhenPowerup){
        mCallbackWhenUngrave = _callbackWhenUngrave;
        mCallbackWhenClose = _callbackWhenClose;
        mCallbackWhenPowerup = _callbackWhenPowerup;
        Transform[] _children = this.gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i<_children.Length; i++) {
            if (_children[i].name == "ButtonPowerupRight") {
                _children[i].GetComponent<Button>().onClick.AddListener(_powerup);
            }else if (_children[i].name == "ButtonUngrave") {
                _children[i].GetComponent<Button>().onClick.AddListener(__ungrave);
            }else if (_children[i].name == "ButtonClose") {
                _children[i].GetComponent<Button>().onClick.AddListener(__hide);
            }
        }
        Visible = false;
    }

    public void setRuneSku(string _runeSku){
        // An empty, null or unknown sku leaves the sku, the rune and the visibility unchanged.
        if (_runeSku != string.Empty && _runeSku != null) {
            RuneManager.TRune _rune = RuneManager.Instance.getRune(_runeSku);
            if (_rune != null) {
                mRuneSku = _runeSku;
                mRune = _rune;
                Visible = true;
                // The rune panel component on the same object receives the same sku and fills in
                // the rune's details.
                gameObject.GetComponent<ScreenCharacterRunesRunePanel>().setRuneSku(_runeSku);
            }
        }
        
    }

    public bool isRuneSelected() {
        return (gameObject.GetComponent<CanvasGroup>().alpha > 0.0f);
    }

    public void refresh() {
        setRuneSku(mRuneSku);
    }
}
