using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Alvatec.Framework
{
    /// <summary>
    /// Static-only helper; the private constructor means it is never instantiated.
    /// </summary>
    public class HashHelper
    {
        private HashHelper()
        {

        }

        /// <summary>
        /// Return sha512 Hash for a string
        /// </summary>
        /// <returns>The sha512 Hash.</returns>
        /// <param name="inputString">Input string.</param>
        public static byte[] GetSHA512Hash(string inputString)
        {
            // A new hasher is created on each call, so concurrent callers never share one
            // instance.
            var sha512 = SHA512.Create();
            // The text is hashed as UTF-8, so the same string gives the same digest on every
            // platform; a null input throws before hashing.
            return sha512.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }

        /// <summary>
        /// Return sha512 Hash for a string
        /// </summary>
        /// <returns>The sha512 hash string.</returns>
        /// <param name="inputString">Input string.</param>
        public static string GetSHA512HashString(string inputString)
        {
            // Builds a 128-character string from the 64-byte SHA-512 digest.
            StringBuilder sb = new StringBuilder();
            foreach (byte b in GetSHA512Hash(inputString))
            {
                // "X2" gives two uppercase hex digits per byte, padding 0x0A to "0A".
                sb.Append(b.ToString("X2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Return sha256 Hash for a string
        /// </summary>
        /// <returns>The sha256 Hash.</returns>
        /// <param name="inputString">Input string.</param>
        public static byte[] GetSHA256Hash(string inputString)
        {
            // A fresh hasher per call, as in the SHA-512 helper.
            var sha256 = SHA256.Create();
            return sha256.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }

        /// <summary>
        /// Return sha256 Hash for a string
        /// </summary>
        /// <returns>The sha256 hash string.</returns>
        /// <param name="inputString">Input string.</param>
        public static string GetSHA256HashString(string inputString)
        {
            // Builds a 64-character string from the 32-byte SHA-256 digest.
            StringBuilder sb = new StringBuilder();
            foreach (byte b in GetSHA256Hash(inputString))
            {
                // Uppercase hex, matching the other SHA helpers.
                sb.Append(b.ToString("X2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Return sha1 Hash for a string
        /// </summary>
        /// <returns>The sha1 Hash.</returns>
        /// <param name="inputString">Input string.</param>
        public static byte[] GetSHA1Hash(string inputString)
        {
            // A fresh hasher per call, as in the other helpers.
            var sha1 = SHA1.Create();
            return sha1.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }

        /// <summary>
        /// Return sha1 Hash for a string
        /// </summary>
        /// <returns>The sha1 hash string.</returns>
        /// <param name="inputString">Input string.</param>
        public static string GetSHA1HashString(string inputString)
        {
            // Builds a 40-character string from the 20-byte SHA-1 digest.
            StringBuilder sb = new StringBuilder();
            foreach (byte b in GetSHA1Hash(inputString))
            {
                sb.Append(b.ToString("X2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Return the hash of input string.
        /// </summary>
        /// <param name="input">what we are trying to hash</param>
        public static string GetMD5HashString(string input)
        {
            // Unlike the SHA helpers, this returns lowercase hex, so callers comparing across
            // helpers must match case.
            StringBuilder sb = new StringBuilder();
            MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider(); //准备计算MD5码
            byte[] bytes = md5Provider.ComputeHash(new UTF8Encoding().GetBytes(input)); //计算input字符串的Hash值(哈希值)
            for (int i = 0; i < bytes.Length; i++)
            {
                // "x2" gives lowercase hex, so 0xAB becomes "ab"; the 16-byte digest yields 32
                // characters.
                sb.Append(bytes[i].ToString("x2"));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Return the hash of input stream.
        /// </summary>
        /// <param name="input">what we are trying to hash</param>
        public static string GetMD5HashString(Stream input)
        {
            StringBuilder sb = new StringBuilder();
            MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider(); //准备计算MD5码
            // Reads from the stream's current position to its end and leaves it there; rewind
            // first to hash the whole stream.
            var bytes = md5Provider.ComputeHash(input); //计算input流的Hash值(哈希值)
            for (int i = 0; i < bytes.Length; i++)
            {
                sb.Append(bytes[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
