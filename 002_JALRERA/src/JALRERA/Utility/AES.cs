using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace JALRERA.Utility
{
	/// <summary>
	/// Encryption of the local save file (SaveToLocal / LoadToLocal outside the editor).
	/// AES-256-CBC with PKCS7 padding; the key is the SHA-256 of the setting JALRERA_SAVE_KEY
	/// (a plain default when unset), and every text gets a fresh IV. The file holds
	/// Base64(IV + cipher text) on one line.
	/// </summary>
	public static class AES
	{
		private const string KeyVariable = "JALRERA_SAVE_KEY";
		private const string DefaultKey = "JALRERA local save";
		private const int IvSize = 16;

		private static byte[] Key()
		{
			var setting = Environment.GetEnvironmentVariable(KeyVariable);
			if (string.IsNullOrEmpty(setting))
				setting = DefaultKey;

			using (var sha256 = SHA256.Create())
			{
				return sha256.ComputeHash(Encoding.UTF8.GetBytes(setting));
			}
		}

		public static string Encrypt(string plainText)
		{
			using (var aes = Aes.Create())
			{
				aes.Key = Key();
				aes.GenerateIV();

				using (var stream = new MemoryStream())
				{
					stream.Write(aes.IV, 0, aes.IV.Length);
					using (var crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						var bytes = Encoding.UTF8.GetBytes(plainText);
						crypto.Write(bytes, 0, bytes.Length);
					}

					return Convert.ToBase64String(stream.ToArray());
				}
			}
		}

		/// <summary>
		/// Surrounding white space (the line break the loader adds) is ignored. Text that was not
		/// written by Encrypt with the same key throws (FormatException or CryptographicException).
		/// </summary>
		public static string Decrypt(string encryptedText)
		{
			var data = Convert.FromBase64String(encryptedText.Trim());
			if (data.Length <= IvSize)
				throw new CryptographicException("AES: the data is too short");

			using (var aes = Aes.Create())
			{
				aes.Key = Key();
				var iv = new byte[IvSize];
				Array.Copy(data, iv, IvSize);
				aes.IV = iv;

				using (var stream = new MemoryStream(data, IvSize, data.Length - IvSize))
				using (var crypto = new CryptoStream(stream, aes.CreateDecryptor(), CryptoStreamMode.Read))
				using (var reader = new StreamReader(crypto, Encoding.UTF8))
				{
					return reader.ReadToEnd();
				}
			}
		}
	}
}
