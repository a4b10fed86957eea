/*
 * Returns the 32-byte SHA-256 digest of the string's UTF-16 little-endian bytes, so the same text
 * hashed as UTF-8 gives a different result.
 */
using System.Text;
using System.Security.Cryptography;

namespace Alvatec.Utils
{
    public class CryptoHelper
    {
        public static byte[] GetHash(string password)
        {
            HashAlgorithm hashAlgortihm = new SHA256Managed();
            byte[] result = hashAlgortihm.ComputeHash(Encoding.Unicode.GetBytes(password));

            return result;
        }
    }
}
