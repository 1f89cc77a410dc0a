using System;
using System.Security.Cryptography;
using System.Text;

public static class Encryption
{
	public static string Encrypt(string text, string key)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		using (Aes aes = CreateAes(key))
		using (ICryptoTransform encryptor = aes.CreateEncryptor())
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
		}
	}

	public static string Decrypt(string text, string key)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		try
		{
			using (Aes aes = CreateAes(key))
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				byte[] bytes = Convert.FromBase64String(text);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
			}
		}
		catch (Exception)
		{
			return string.Empty;
		}
	}

	static Aes CreateAes(string key)
	{
		Aes aes = Aes.Create();
		byte[] keyBytes = Encoding.UTF8.GetBytes(key);
		using (SHA256 sha = SHA256.Create())
		{
			aes.Key = sha.ComputeHash(keyBytes);
		}
		using (MD5 md5 = MD5.Create())
		{
			aes.IV = md5.ComputeHash(keyBytes);
		}
		return aes;
	}
}
