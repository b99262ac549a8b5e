using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// DES (CBC, PKCS7) with the 8-character key as key bytes; the cipher travels as Base64 text.
/// The same text and key always give the same cipher, so encoded strings can serve as PlayerPrefs keys.
/// </summary>
public static class Des {
	private static byte[] Keys = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

	// returns the Base64 cipher, or the text itself if it cannot be encrypted
	public static string EncryptDES(string encryptString, string encryptKey)
	{
		try
		{
			byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
			byte[] rgbIV = Keys;
			byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
			DES dCSP = DES.Create();
			MemoryStream mStream = new MemoryStream();
			CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
			cStream.Write(inputByteArray, 0, inputByteArray.Length);
			cStream.FlushFinalBlock();
			return Convert.ToBase64String(mStream.ToArray());
		}
		catch
		{
			return encryptString;
		}
	}

	// returns the plain text, or the input itself if it is not a cipher of this key
	public static string DecryptDES(string decryptString, string decryptKey)
	{
		try
		{
			byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));
			byte[] rgbIV = Keys;
			byte[] inputByteArray = Convert.FromBase64String(decryptString);
			DES DCSP = DES.Create();
			MemoryStream mStream = new MemoryStream();
			CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
			cStream.Write(inputByteArray, 0, inputByteArray.Length);
			cStream.FlushFinalBlock();
			return Encoding.UTF8.GetString(mStream.ToArray());
		}
		catch
		{
			return decryptString;
		}
	}
}
