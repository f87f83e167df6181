/*
 * A debug popup. configure finds the Close, Title and Actions children by name, hides the action
 * text and wires the Close button to the base close. setAction writes text into the Actions child
 * and queues an alpha effect on it. update advances that effect each frame through a
 * VisualFXManager that is created on first use. setTitle reads mGOTitle with no null check, so
 * configure must run before it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupDebug : IPopup
{
    #region Members

    /// <summary>
    /// Set in configure from a child named Close. It stays null if there is none, and
    /// hideCloseButton destroys it.
    /// </summary>
    GameObject mGOCloseButton;
    GameObject mGOTitle;
    GameObject mGOActions;

    /// <summary>
    /// Created by the first setAction that finds a Text child. Until then update does nothing.
    /// </summary>
    VisualFXManager mActionsFX;

    #endregion

    #region Properties

    public override string NavBar {
        get { return string.Empty; }
    }

    public override INavBar.eItem[] NavBarComponents {
        get { return null; }
    }

    public override System.Action BackCallback {
        get { return null; }
    }

    public override bool IsFullyLoaded {
        get { return true; }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction {
        get { return ManagerBack.eBackSecondaryAction.E_NONE; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Sets alpha 0 on the CanvasGroup of each descendant named Text under Actions, so every such
    /// object must carry a CanvasGroup.
    /// </summary>
    void __hideActionsText() {
        if (mGOActions != null) {
            // GetComponentsInChildren includes the Actions transform itself and, by default, skips
            // inactive children.
            Transform[] hTransforms = mGOActions.transform.GetComponentsInChildren<Transform>();
            for (int i = 0; i < hTransforms.Length; ++i) {
                if (hTransforms[i].name == "Text") {
                    hTransforms[i].gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
            }
        }
    }

    /// <summary>
    /// Destroys the button object outright instead of hiding it, so it cannot be shown again.
    /// </summary>
    public void hideCloseButton() {
        if (mGOCloseButton != null) {
            GameObject.Destroy(mGOCloseButton);
        }
    }

    #endregion
    #region IPopup Implementation

    public override void forceClose() {
    }

    /// <summary>
    /// _params is ignored. If several children share a searched name, the last one in traversal
    /// order is kept.
    /// </summary>
    public override void configure(string _params = "") {
        Transform[] hTransforms = gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < hTransforms.Length; ++i) {
            if (hTransforms[i].name == "Close") {
                mGOCloseButton = hTransforms[i].gameObject;
            } else if (hTransforms[i].name == "Title") {
                mGOTitle = hTransforms[i].gameObject;
            } else if (hTransforms[i].name == "Actions") {
                mGOActions = hTransforms[i].gameObject;
            }
        }

        // Runs before any setAction, so action text stays invisible until something sets it.
        __hideActionsText();

        if (mGOCloseButton != null && mGOCloseButton.GetComponent<Button>() != null) {
            // Each configure call adds another close listener to the same button.
            mGOCloseButton.GetComponent<Button>().onClick.AddListener(this.close);
        }
    }

    public override void update() {
        if (mActionsFX != null) {
            mActionsFX.update();
        }
    }

    /// <summary>
    /// Every Text under Actions gets the same text and its own fresh alpha effect.
    /// </summary>
    public override void setAction(string _text) {
        if (mGOActions != null) {
            Transform[] hTransforms = mGOActions.transform.GetComponentsInChildren<Transform>();
            for (int i = 0; i < hTransforms.Length; ++i) {
                if (hTransforms[i].name == "Text") {
                    hTransforms[i].gameObject.GetComponent<Text>().text = _text;

                    // Fused actions fx ---------------
                    if (mActionsFX == null) {
                        mActionsFX = new VisualFXManager();
                    }
                    mActionsFX.clear();
                    mActionsFX.addAlpha(hTransforms[i].gameObject, 1.0f, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, 1.0f, 0.0f, ICrono.eType.E_FIXED);
                    // --------------------------------
                }
            }
        }
    }

    /// <summary>
    /// Writes _title into every Text descendant of Title.
    /// </summary>
    public override void setTitle(string _title) {
        Transform[] hTransforms = mGOTitle.GetComponentsInChildren<Transform>();
        for (int i = 0; i < hTransforms.Length; ++i) {
            if (hTransforms[i].name == "Text") {
                hTransforms[i].gameObject.GetComponent<Text>().text = _title;
            }
        }
    }

    public override void translate() {
    }

    #endregion
}
