using System;
using System.Text;

/// <summary>
/// The save string's format: the UTF-8 bytes XORed with the key, written as Base64, so the result
/// is plain ASCII that survives PlayerPrefs and e-mail.
/// </summary>
public static class kEncryption
{
	public static string Encrypt(string text, char key)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text), key));
	}
	
	/// <summary>
	/// Text that is not Base64 decrypts to an empty string, which loads as no save.
	/// </summary>
	public static string Decrypt(string text, char key)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		try
		{
			return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text), key));
		}
		catch (FormatException)
		{
			Globals.Log("Could not decrypt the save.");
			return string.Empty;
		}
	}
	
	private static byte[] Xor(byte[] data, char key)
	{
		for (int i = 0; i < data.Length; i++)
		{
			data[i] = (byte)(data[i] ^ (byte)key);
		}
		return data;
	}
}
