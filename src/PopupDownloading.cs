/*
 * A placeholder popup with no nav bar, no back callback and no secondary back action. It reports
 * itself fully loaded at once, and its configure, update, forceClose and translate do nothing, so
 * showing it only displays its prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupDownloading : IPopup
{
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

    public override void configure(string _params = "") {
    }

    public override void update() {
    }

    public override void forceClose() {
    }

    public override void translate() {
    }
}
