using UnityEngine;

/// <summary>
/// Power-up part of the rune power-up popup; the level-up animation is its UI FX triggers.
/// </summary>
public class PopupRunePowerupPowerupComponent : MonoBehaviour
{
	/// <summary>
	/// True while any UI FX trigger below this object is still playing.
	/// </summary>
	public bool isLevelingUp()
	{
		IUIFXTrigger[] triggers = gameObject.GetComponentsInChildren<IUIFXTrigger>();
		foreach (IUIFXTrigger t in triggers)
		{
			if (t.Updating)
				return true;
		}
		return false;
	}
}
