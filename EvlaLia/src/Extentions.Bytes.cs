using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace EvlaLia
{
    /// <summary>
    /// Byte arrays: UTF-8 text, MD5 hashes, GZip and encryption with a key string. A null array
    /// passes through these as null.
    /// </summary>
    public static partial class Extentions
    {
        public static string ToUTF8String(this byte[] bytes)
        {
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        public static byte[] ToBytes(this string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// The MD5 hash as 32 lower-case hex digits.
        /// </summary>
        public static string Md5(this byte[] bytes)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(bytes).Select(x => x.ToString("x2")));
        }

        /// <summary>
        /// Md5 of the UTF-8 bytes.
        /// </summary>
        public static string Md5(this string text)
        {
            return text.ToBytes().Md5();
        }

        public static byte[] CompressGZip(this byte[] bytes)
        {
            if (bytes == null) return null;
            using (var memory = new MemoryStream())
            {
                using (var gzip = new GZipStream(memory, CompressionMode.Compress))
                    gzip.Write(bytes, 0, bytes.Length);
                return memory.ToArray();
            }
        }

        public static byte[] DecompressGZip(this byte[] bytes)
        {
            if (bytes == null) return null;
            using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            using (var memory = new MemoryStream())
            {
                gzip.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// AES with a 256-bit key made from the key string by SHA-256.
        /// </summary>
        private static Aes CreateAes(string key)
        {
            var aes = Aes.Create();
            using (var sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            return aes;
        }

        /// <summary>
        /// AES-CBC. A new random IV is written in front of the result, so the same input
        /// encrypts differently each time.
        /// </summary>
        public static byte[] Encrypt(this byte[] bytes, string key)
        {
            if (bytes == null) return null;
            using (var aes = CreateAes(key))
            {
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                    return aes.IV.Concat(encryptor.TransformFinalBlock(bytes, 0, bytes.Length)).ToArray();
            }
        }

        /// <summary>
        /// Reverses Encrypt with the same key. A wrong key or damaged data almost always
        /// throws CryptographicException (bad padding).
        /// </summary>
        public static byte[] Decrypt(this byte[] bytes, string key)
        {
            if (bytes == null) return null;
            using (var aes = CreateAes(key))
            {
                var ivLength = aes.BlockSize / 8;
                if (bytes.Length < ivLength)
                    throw new CryptographicException("Encrypted data is too short");
                aes.IV = bytes.Take(ivLength).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                    return decryptor.TransformFinalBlock(bytes, ivLength, bytes.Length - ivLength);
            }
        }

        /// <summary>
        /// Encrypts the UTF-8 text to Base64 text. Null stays null.
        /// </summary>
        public static string Encrypt(this string text, string key)
        {
            return text == null ? null : Convert.ToBase64String(text.ToBytes().Encrypt(key));
        }

        /// <summary>
        /// Reverses Encrypt(string). Null, "" or text that does not decrypt with this key give
        /// null.
        /// </summary>
        public static string Decrypt(this string text, string key)
        {
            if (!text.HasValue()) return null;
            try
            {
                return Convert.FromBase64String(text).Decrypt(key).ToUTF8String();
            }
            catch (FormatException)
            {
                return null;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }
    }
}
