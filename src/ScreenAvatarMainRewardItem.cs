using UnityEngine;
using UnityEngine.UI;

// ----------------------------------------------
// Types.
public class ScreenAvatarMainRewardItem : IScrollBoxItem
{
    // Clone.
    public override void clone(GameObject _go)
    {
    }

    // Translate
    public override void translate()
    {
    }
}
