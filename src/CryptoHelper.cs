using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES for the purchase server. A key is 32 bytes: a 16-byte IV followed by a 16-byte AES-128 key,
/// in CBC mode with PKCS7 padding. A pre-shared key string gives those bytes through SHA-256.
/// </summary>
public static class CryptoHelper
{
	public static byte[] GetRandomBytes(int count)
	{
		return RandomNumberGenerator.GetBytes(count);
	}

	public static byte[] EncryptUTF8(string plainText, string key)
	{
		return Encrypt(Encoding.UTF8.GetBytes(plainText), key);
	}

	public static byte[] Encrypt(byte[] data, string key)
	{
		return Encrypt(data, SHA256.HashData(Encoding.UTF8.GetBytes(key)));
	}

	public static string DecryptUTF8(byte[] cipher, byte[] key)
	{
		using (Aes aes = CreateAes(key))
		{
			return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, aes.IV));
		}
	}

	private static byte[] Encrypt(byte[] data, byte[] key)
	{
		using (Aes aes = CreateAes(key))
		{
			return aes.EncryptCbc(data, aes.IV);
		}
	}

	private static Aes CreateAes(byte[] key)
	{
		Aes aes = Aes.Create();
		byte[] iv = new byte[16];
		byte[] k = new byte[16];
		Array.Copy(key, 0, iv, 0, 16);
		Array.Copy(key, 16, k, 0, 16);
		aes.Key = k;
		aes.IV = iv;
		return aes;
	}
}
