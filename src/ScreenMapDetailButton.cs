/*
 * Shows a level button in one of three looks by setting the CanvasGroup alpha of three named child
 * layers. setUp finds those layers, writes the one-based level number, starts the glow effect, and
 * chooses a click sound on the parent's ButtonSound. It also records the initial state that
 * ResetState restores.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenMapDetailButton : MonoBehaviour
{
    private GameObject      mGODisabled;
    private GameObject      mGONormal;
    private GameObject      mGOActive;

    private GameObject      mGOLevel;

    private GameObject      mGOGlow;
    
    public enum EButtonState 
    { 
        E_NORMAL = 0x00,
        E_ACTIVE = 0x01,
        E_DISABLED = 0x02
    }

    private EButtonState mInitState;
    
    public bool IsFullyLoaded
    {
        get
        {
            return true;
        }
    }

    public void
    setUp
    (
        int         level,
        bool        disabled
    )
    {
        // Must run before SetState, because the layer fields are only filled here; a missing layer
        // makes SetState throw.
        Transform[] children = GetComponentsInChildren < Transform >();
        foreach ( Transform child in children )
        {
            if ( child.name == "Disabled" )
            {
                mGODisabled = child.gameObject;
            }
            else
                if ( child.name == "ActiveObject" )
                {
                    mGOActive = child.gameObject;
                }
                else
                    if ( child.name == "Up" )
                    {
                        mGONormal = child.gameObject;
                    }
                    else
                        if ( child.name == "Level" )
                {
                    child.GetComponent < Text >().text = ( level + 1 ).ToString();
                }
                else
                    if ( child.name == "Glow" )
                    {
                child.GetComponent < UIFXAlpha >().execute( "" );
            }
        }

        // Picks the last sound whose path contains the key, or index 0 if none does. "/click" does
        // not match "/disabled_click", because there the slash precedes "disabled".
        string val = disabled ? "/disabled_click" : "/click";
        int index = 0;
        for ( int idx = 0; idx < ButtonSound.SOUNDS.Length; idx++ )
            if ( ButtonSound.SOUNDS[ idx ].Contains( val ) )
                index = idx;
        // The parent is the placeholder the button was attached to.
        if ( transform.parent.GetComponent < ButtonSound >() != null )
            transform.parent.GetComponent < ButtonSound >().mSFXId = index;

        mInitState = disabled ? EButtonState.E_DISABLED : EButtonState.E_NORMAL;

        SetState( mInitState );
    }

    public void
    SetState
    (
        EButtonState       state
    )
    {
        // Exactly one layer ends at alpha 1 and the other two at 0.
        mGODisabled.GetComponent < CanvasGroup >().alpha = ( state == EButtonState.E_DISABLED ? 1.0f : 0.0f );
        mGOActive.GetComponent < CanvasGroup >().alpha = ( state == EButtonState.E_ACTIVE ? 1.0f : 0.0f );
        mGONormal.GetComponent < CanvasGroup >().alpha = ( state == EButtonState.E_NORMAL ? 1.0f : 0.0f );
    }

    public void
    ResetState()
    {
        SetState( mInitState );
    }
}
