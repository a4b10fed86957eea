/*
 * Encrypts and decrypts bytes and whole streams with AES under a key derived from a password
 * string, and computes a SHA-256 hash of a string. EncryptStream and DecryptStream only move whole
 * stream contents in and out of byte arrays, and leave all the cryptography to Encrypt and
 * Decrypt. Data decrypts only with the same string used to encrypt it, because both methods derive
 * the key and the IV the same way.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Alvatec.Framework
{
    public class CryptoHelper
    {
        /// <summary>
        /// Hashes the UTF-16 little-endian bytes of the string, so the result is always 32 bytes
        /// and the same text always gives the same hash.
        /// </summary>
        public static byte[] GetHash(string password)
        {
            SHA256 algorithm = new SHA256Managed();
            return algorithm.ComputeHash(UnicodeEncoding.Unicode.GetBytes(password));
        }
        public static void EncryptStream(Stream stream, MemoryStream str, string key)
        {
            // The memory stream is rewound so that its whole content is encrypted, wherever its
            // position was. The ciphertext is written at the target stream's current position.
            str.Flush();
            str.Seek(0, SeekOrigin.Begin);
            var buffer = new byte[str.Length];
            str.Read(buffer, 0, (int)str.Length);
            var encrypted = Encrypt(buffer, key);
            stream.Write(encrypted, 0, encrypted.Length);
        }
        /// <summary>
        /// The buffer is sized to the full Length but filled from the current position, so the
        /// stream must be seekable and should sit at its start.
        /// </summary>
        public static MemoryStream DecryptStream(Stream stream, string key)
        {
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            var encrypted = Decrypt(buffer, key);
            var result = new MemoryStream();
            result.Write(encrypted, 0, encrypted.Length);
            // The stream is rewound so the caller reads the plaintext from the beginning.
            result.Seek(0, SeekOrigin.Begin);
            return result;
        }
        public static byte[] Encrypt(byte[] input, string key)
        {
            // generate the key from the shared secret and the salt
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(key, new byte[] { 0x00, 0x00, 0x00, 0x00 });

            // Create a memory stream
            MemoryStream ms = new MemoryStream();

            // Create a new AES cipher based on the key
            Aes alg = new AesManaged();
            // Key and IV come from one derived byte sequence, key first, so Decrypt must take them
            // in this same order. With the AES default of a 256-bit key and a 128-bit block, that
            // is 32 bytes and then 16.
            alg.Key = pdb.GetBytes(alg.KeySize / 8);
            alg.IV = pdb.GetBytes(alg.BlockSize / 8);
            alg.Padding = PaddingMode.PKCS7;

            // Create the CryptoStream
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);

            // Encrypt the plaintext
            cs.Write(input, 0, input.Length);
            // This writes the last PKCS7-padded block, so the output is the input rounded up to
            // the next multiple of 16. For example, 20 bytes become 32, and 16 become 32.
            cs.FlushFinalBlock();

            // Close the stream
            cs.Close();

            // Return the cipher text as a byte array
            return ms.ToArray();
        }
        /// <summary>
        /// Mirrors Encrypt, but here Close flushes the final block and strips the padding. A wrong
        /// password or damaged input usually fails the padding check with a CryptographicException.
        /// </summary>
        public static byte[] Decrypt(byte[] input, string key)
        {
            // generate the key from the shared secret and the salt
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(key, new byte[] { 0x00, 0x00, 0x00, 0x00 });

            // Create a memory stream
            MemoryStream ms = new MemoryStream();

            // Create a new AES cipher based on the key
            Aes alg = new AesManaged();
            alg.Key = pdb.GetBytes(alg.KeySize / 8);
            alg.IV = pdb.GetBytes(alg.BlockSize / 8);
            alg.Padding = PaddingMode.PKCS7;

            // Create the CryptoStream
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);

            // Decrypt the cipher text
            cs.Write(input, 0, input.Length);

            // Close the stream
            cs.Close();

            // Return the plain text as a byte array
            return ms.ToArray();
        }
    }
}
