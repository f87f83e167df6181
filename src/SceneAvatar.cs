using UnityEngine;

public partial class Scene	// Retains all avatar methods
{

	#region AVATAR_METHODS
	/// <summary>
	/// An empty body, so a swap has no scene-side effect.
	/// </summary>
	public void swapAllies(string _newSku, string _oldSku)
	{
	}
	#endregion
}
