/*
 * Builds a 3D avatar view on this object from the avatar settings held by AvatarManager, then
 * refreshes it every frame. configure must run first; until then IsFullyLoaded is false and Update
 * does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

// ----------------------------------------------
// Center panel.
public class ScreenAvatarMainCenterPanel : MonoBehaviour
{
    // Members.
    private Canvas3DAvatar mCanvas3D = null;

    // Getters/Setters.
    public bool IsFullyLoaded
    {
        get { return (mCanvas3D != null && mCanvas3D.Loaded); }
    }

    // Configure.
    public void configure()
    {
        // The view is added only once, so a second configure call finds mCanvas3D set and skips
        // this step.
        if (mCanvas3D == null)
        {
            // Canvas.
            mCanvas3D = gameObject.AddComponent<Canvas3DAvatar>();
            mCanvas3D.configureScene(AvatarManager.Instance.Genre, AvatarManager.Instance.Head, AvatarManager.Instance.Overhead, AvatarManager.Instance.SkinColor, AvatarManager.Instance.HairColor, AvatarManager.Instance.EyesColor, AvatarManager.Instance.SecondaryColor, 1);
        }
    }

    // Update.
    void Update()
    {
        if (mCanvas3D != null && mCanvas3D.Base != null && mCanvas3D.Initialized)
        {
            mCanvas3D.configure();
        }
    }

    // Translate.
    public void translate()
    {
    }
}
