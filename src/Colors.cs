using UnityEngine;

/// <summary>
/// Colour helpers.
/// </summary>
public static class Colors
{
	/// <summary>
	/// Same string as UIUtils.colortoHexStr: "rrggbb", no '#'.
	/// </summary>
	public static string ToHexString(Color _color)
	{
		return UIUtils.colortoHexStr(_color);
	}
}
