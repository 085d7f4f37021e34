using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Brilenex.Framework
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class StringExtensions
    {
        private static readonly char[] InvalidFileNameChars = BuildInvalidFileNameChars();

        /// <summary>
        /// Same as <see cref="string.IsNullOrWhiteSpace"/>.
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Same as <see cref="string.IsNullOrEmpty"/>.
        /// </summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// True when the text is not null, empty or white space.
        /// </summary>
        public static bool IsSignificant(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// True when the regular expression <paramref name="pattern"/> matches somewhere in the text, ignoring case;
        /// false for a null text.
        /// </summary>
        public static bool IsMatchingIgnoreCase(this string value, string pattern)
        {
            return value != null && Regex.IsMatch(value, pattern, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Ordinal comparison ignoring case; two nulls are equal.
        /// </summary>
        public static bool IsEqualsIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Decodes HTML entities.
        /// </summary>
        public static string HtmlDecode(this string value)
        {
            return WebUtility.HtmlDecode(value);
        }

        /// <summary>
        /// Decodes URL escapes ("%20", "+").
        /// </summary>
        public static string UrlDecode(this string value)
        {
            return WebUtility.UrlDecode(value);
        }

        /// <summary>
        /// Removes the characters Windows does not allow in file names; null gives an empty string.
        /// </summary>
        public static string CleanFileName(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            var builder = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                if (System.Array.IndexOf(InvalidFileNameChars, c) < 0)
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// The MD5 digest of the UTF-8 bytes of the text as lower-case hex.
        /// </summary>
        public static string GetMD5Hash(this string value)
        {
            return CryptoHelper.ToHex(CryptoHelper.GetMD5Hash(value));
        }

        private static char[] BuildInvalidFileNameChars()
        {
            var chars = new StringBuilder("\"<>|:*?\\/");
            for (var c = 0; c < 32; c++)
            {
                chars.Append((char)c);
            }

            return chars.ToString().ToCharArray();
        }
    }
}
