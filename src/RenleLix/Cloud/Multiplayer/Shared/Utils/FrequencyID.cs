/*
 * Turns a name into a Guid built from the 16-byte MD5 hash of its bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RenleLix.Cloud.Multiplayer.Shared.Utils
{
    public class FrequencyID
    {
        public static Guid GetFrequencyID(String name)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Need to compute against default char set
                var hash = md5.ComputeHash(Encoding.Default.GetBytes(name));

                // Equal names give equal Guids only where Encoding.Default maps them to the same
                // bytes.
                return new Guid(hash);
            }
        }
        
    }
}
