using UnityEngine;

/// <summary>
/// An object lifted onto the tutorial veil: the layer and parent it came from, so it can be put
/// back where it was.
/// </summary>
public class VeilData
{
	private GameObject			mGO;
	private UIManager.eUILayer	mLayer;
	private Transform			mParent;

	public GameObject GO { get { return mGO; } }
	public UIManager.eUILayer Layer { get { return mLayer; } }
	public Transform Parent { get { return mParent; } }

	public VeilData(GameObject _go, UIManager.eUILayer _layer, Transform _parent)
	{
		mGO = _go;
		mLayer = _layer;
		mParent = _parent;
	}
}
