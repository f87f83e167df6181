/*
 * Turns a passphrase into a Rijndael cipher and converts strings to and from Base64 ciphertext.
 * The constructor uses the 16-byte MD5 digest of the UTF-8 passphrase as both key and IV, so
 * vaults built from the same passphrase read each other's output.
 */
using UnityEngine;

using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;

public class AESEncryptionVault
{
	private RijndaelManaged crypto;
	
	public AESEncryptionVault(string pass)
	{
		// A 16-byte digest gives a 128-bit key and matches the 16-byte block size the IV needs.
		byte[] ivbytes = MD5Hash(pass);
		
		crypto = new RijndaelManaged();
		crypto.Key = ivbytes;
		crypto.IV = ivbytes;
		crypto.Mode = CipherMode.CBC;
		crypto.Padding = PaddingMode.PKCS7;
	}
	
	private byte[] MD5Hash(string pass)
	{
		MD5 md5Key = new MD5CryptoServiceProvider();
		md5Key.ComputeHash(Encoding.UTF8.GetBytes(pass));
		byte[]hash = md5Key.Hash;
		return hash;
	}
	
	public string Encrypt(string str)
	{
		ICryptoTransform ct = crypto.CreateEncryptor();
		byte[] data = Encoding.UTF8.GetBytes(str);
		byte[] enc = ct.TransformFinalBlock(data, 0, data.Length);
		return Convert.ToBase64String(enc);
	}
	
	public string Decrypt(string str)
	{
		// Input must be Base64 produced by Encrypt under the same passphrase; other input can
		// throw from FromBase64String or from the padding check.
		ICryptoTransform ct = crypto.CreateDecryptor(crypto.Key, crypto.IV);
		byte[] data = Convert.FromBase64String(str);
		byte[] enc = ct.TransformFinalBlock(data,0,data.Length);
		return Encoding.UTF8.GetString(enc);
	}
}
