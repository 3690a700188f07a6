using System;
using System.Security.Cryptography;
using System.Text;

namespace EvlaLia.Misc
{
	/// <summary>
	/// RSA with keys given as Base64 CryptoAPI key blobs (the public one, or the private one that
	/// includes it). Text is UTF-8 and padded with PKCS#1 v1.5.
	/// </summary>
	public static class Crypto
	{
		public static byte[] EncryptWithPublicKey(string publicKey, string text)
		{
			using (var rsa = new RSACryptoServiceProvider())
			{
				rsa.ImportCspBlob(Convert.FromBase64String(publicKey));
				return rsa.Encrypt(Encoding.UTF8.GetBytes(text), false);
			}
		}

		/// <summary>
		/// Throws CryptographicException when the data was not encrypted with the matching public
		/// key.
		/// </summary>
		public static string DecryptWithPrivateKey(string privateKey, byte[] data)
		{
			using (var rsa = new RSACryptoServiceProvider())
			{
				rsa.ImportCspBlob(Convert.FromBase64String(privateKey));
				return Encoding.UTF8.GetString(rsa.Decrypt(data, false));
			}
		}
	}
}
