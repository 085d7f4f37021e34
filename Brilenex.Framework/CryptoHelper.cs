using System;
using System.Security.Cryptography;
using System.Text;

namespace Brilenex.Framework
{
    /// <summary>
    /// Hashing and light obfuscation of strings.
    /// </summary>
    public static class CryptoHelper
    {
        private const string DefaultSalt = "Brilenex.Framework.Salt";

        /// <summary>
        /// The 16-byte MD5 digest of the UTF-8 bytes of <paramref name="input"/>.
        /// </summary>
        public static byte[] GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
            }
        }

        /// <summary>
        /// The SHA-1 digest of the UTF-8 bytes of <paramref name="input"/> as lower-case hex.
        /// </summary>
        public static string GetSha1Hash(string input)
        {
            using (var sha1 = SHA1.Create())
            {
                return ToHex(sha1.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty)));
            }
        }

        /// <summary>
        /// XORs the low four bits of each character with the salt (a default salt when null), so each character
        /// stays in its block of sixteen (digits stay among '0'..'?'). Applying it twice with the same salt gives
        /// the original text back.
        /// </summary>
        public static string XorWithSalt(this string value, string salt = null)
        {
            if (value == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(salt))
            {
                salt = DefaultSalt;
            }

            var chars = new char[value.Length];
            for (var i = 0; i < value.Length; i++)
            {
                chars[i] = (char)(value[i] ^ (salt[i % salt.Length] & 0x0F));
            }

            return new string(chars);
        }

        /// <summary>
        /// Encrypts <paramref name="content"/> with Triple DES (ECB, PKCS7) under a key made from the MD5 digest of
        /// <paramref name="key"/>, and returns the cipher text as Base64.
        /// </summary>
        public static string EncryptSearchPartnersTripleDes(string content, string key)
        {
            using (var tripleDes = TripleDES.Create())
            {
                tripleDes.Key = GetMD5Hash(key);
                tripleDes.Mode = CipherMode.ECB;
                tripleDes.Padding = PaddingMode.PKCS7;

                using (var encryptor = tripleDes.CreateEncryptor())
                {
                    var bytes = Encoding.UTF8.GetBytes(content ?? string.Empty);
                    return System.Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
                }
            }
        }

        internal static string ToHex(byte[] bytes)
        {
            var builder = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                builder.Append(b.ToString("x2"));
            }

            return builder.ToString();
        }
    }
}
