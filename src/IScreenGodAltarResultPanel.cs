/*
 * Declares the contract for a god altar result panel: configure with two skus, translate, report
 * completion, and expose optional parameters.
 */
using UnityEngine;


public abstract class IScreenGodAltarResultPanel : MonoBehaviour
{
	public abstract void config(string _sku, string _newSku);

	public abstract bool Done { get; }
	public abstract void translate();
	public virtual string Parameters { get { return(string.Empty); } }
}
