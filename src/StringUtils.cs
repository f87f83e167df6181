using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// String helpers: URL query parsing, byte conversion, CRC-32 and the \uXXXX escaping used to pass
/// names and messages through channels that only carry ASCII.
/// </summary>
public class StringUtils
{
	private static uint[] s_kCRC32Table = null;

	/// <summary>
	/// Reads the query of a URL ("...?uid=1&cmd=login") into key/value pairs, with the values
	/// unescaped. Without a '?' the whole string is read as the query. Pairs with no '=' are
	/// skipped and a repeated key keeps its last value.
	/// </summary>
	public static Dictionary<string, string> GetURLParams(string strURL)
	{
		Dictionary<string, string> kParams = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(strURL))
		{
			return kParams;
		}
		int iQuery = strURL.IndexOf('?');
		string strQuery = iQuery >= 0 ? strURL.Substring(iQuery + 1) : strURL;
		foreach (string strPair in strQuery.Split('&'))
		{
			int iEquals = strPair.IndexOf('=');
			if (iEquals > 0)
			{
				kParams[Uri.UnescapeDataString(strPair.Substring(0, iEquals))] = Uri.UnescapeDataString(strPair.Substring(iEquals + 1).Replace('+', ' '));
			}
		}
		return kParams;
	}

	/// <summary>
	/// UTF-8 bytes when bUTF8 is true, otherwise ASCII (other characters become '?').
	/// </summary>
	public static byte[] GetBytes(string strText, bool bUTF8)
	{
		return bUTF8 ? Encoding.UTF8.GetBytes(strText) : Encoding.ASCII.GetBytes(strText);
	}

	/// <summary>
	/// Standard CRC-32 (polynomial 0xEDB88320), as an unsigned value.
	/// </summary>
	public static long CRC32(byte[] kBytes)
	{
		if (s_kCRC32Table == null)
		{
			uint[] kTable = new uint[256];
			for (uint i = 0; i < 256; ++i)
			{
				uint c = i;
				for (int k = 0; k < 8; ++k)
				{
					c = ((c & 1) != 0) ? (0xEDB88320u ^ (c >> 1)) : (c >> 1);
				}
				kTable[i] = c;
			}
			s_kCRC32Table = kTable;
		}
		uint uCRC = 0xFFFFFFFFu;
		for (int i = 0; i < kBytes.Length; ++i)
		{
			uCRC = s_kCRC32Table[(uCRC ^ kBytes[i]) & 0xFF] ^ (uCRC >> 8);
		}
		return (long)(uCRC ^ 0xFFFFFFFFu);
	}

	/// <summary>
	/// Every character above 127 becomes \uXXXX; "café" gives "caf\u00e9".
	/// </summary>
	public static string EncodeNonAsciiCharacters(string strText)
	{
		if (strText == null)
		{
			return null;
		}
		StringBuilder kBuilder = new StringBuilder();
		foreach (char c in strText)
		{
			if (c > 127)
			{
				kBuilder.Append("\\u").Append(((int)c).ToString("x4"));
			}
			else
			{
				kBuilder.Append(c);
			}
		}
		return kBuilder.ToString();
	}

	/// <summary>
	/// Turns every \uXXXX back into its character; the rest is left as it is.
	/// </summary>
	public static string DecodeEncodedNonAsciiCharacters(string strText)
	{
		if (strText == null)
		{
			return null;
		}
		return Regex.Replace(strText, @"\\u(?<Value>[a-fA-F0-9]{4})", m => ((char)int.Parse(m.Groups["Value"].Value, NumberStyles.HexNumber)).ToString());
	}
}
