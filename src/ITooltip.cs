using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the tooltips TooltipManager spawns. A tooltip is hidden until start(); it then shows
/// while the finger stays down and hides when it is lifted, which makes it Finished.
/// </summary>
public abstract class ITooltip : MonoBehaviour
{
	private bool mShowing = false;

	public bool Finished
	{
		get { return !mShowing; }
	}

	public abstract void configure(params string[] _parameters);
	public abstract void translate();

	public virtual void setIcons(List<string> _icons)
	{
	}

	private void __show(bool _show)
	{
		CanvasGroup lCG = gameObject.GetComponent<CanvasGroup>();
		if (lCG == null)
			lCG = gameObject.AddComponent<CanvasGroup>();
		lCG.alpha = _show ? 1f : 0f;
		lCG.interactable = false;
		lCG.blocksRaycasts = false;
		mShowing = _show;
	}

	void Awake()
	{
		__show(false);
	}

	public void start()
	{
		__show(true);
	}

	void Update()
	{
		if (mShowing && !Input.GetMouseButton(0))
		{
			__show(false);
		}
	}
}
