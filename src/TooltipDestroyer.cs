using UnityEngine;

/// <summary>
/// This class will destroy a tooltip when the main object gets destroyed.
/// 
/// How to use it: 
/// - Add this custom component to your object(s).
/// </summary>
public class TooltipDestroyer : MonoBehaviour
{
	/// <summary>
	/// Removing the tooltip along with its owner keeps the manager from holding a destroyed object.
	/// </summary>
	void OnDestroy()
	{
		TooltipManager.Instance.remove(gameObject);
	}
}
