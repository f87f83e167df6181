/*
 * Image modifier that sets its state to stencil in its constructor, and also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class UIImageModifierStencil : UIImageModifier
{
    public UIImageModifierStencil()
    {
        m_eImageState = EImageState.E_IMAGE_STENCIL;
    }
}
