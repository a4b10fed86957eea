using System;
using System.Security.Cryptography;
using System.Text;

namespace Alvatec.Framework
{
    public static class StringExtensionMethods
    {
        /// <summary>
        /// The SHA-1 hash of the text's UTF-8 bytes, as 40 lower-case hex digits.
        /// </summary>
        public static string ToSHA1(this string text)
        {
            return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
