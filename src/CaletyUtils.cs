using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Small conversions shared by the managers: native handles to and from bytes, and scene paths.
/// </summary>
public class CaletyUtils
{
	/// <summary>
	/// Reads the first iLength bytes (at most 8) in the machine's byte order, the order the native
	/// side copies its handles in.
	/// </summary>
	public static long ConvertBytesToLong(byte[] kBytes, int iLength)
	{
		byte[] kLong = new byte[8];
		Array.Copy(kBytes, kLong, Math.Min(Math.Min(iLength, 8), kBytes.Length));
		return BitConverter.ToInt64(kLong, 0);
	}

	public static byte[] ConvertLongToBytes(long iValue)
	{
		return BitConverter.GetBytes(iValue);
	}

	/// <summary>
	/// "/Root/Child/GO" for a GameObject named GO under Child under the scene root Root.
	/// </summary>
	public static string GetGameObjectPath(GameObject pGO)
	{
		StringBuilder kPath = new StringBuilder();
		for (Transform t = pGO.transform; t != null; t = t.parent)
		{
			kPath.Insert(0, "/" + t.name);
		}
		return kPath.ToString();
	}
}
