using UnityEngine;
using UnityEngine.UI;

public class PopupCloseButton : IBackButton {



    #region IBackButton

    /// <summary>
    /// This button does nothing itself; the inherited back() closes its ancestor screens and
    /// popups.
    /// </summary>
    protected override void __configure(){/* Nothing To Do */}
    protected override void __setMode() { /* Nothing To Do */ }
    public override void translate() { /* Nothing To Do */ }

    #endregion


}
