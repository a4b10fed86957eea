/*
 * Stores each tile as a plain file under the root directory, at the path
 * rootPath/tileset/face/level/x/y, so lookups need no index. Read copies the whole file into the
 * caller's buffer, Write creates any missing directories and overwrites the file, and Touch stamps
 * the file's last-access time. Etag and expiry are not kept: Write ignores them, and Read always
 * reports an empty etag and the largest possible expiry.
 */
using System;
using System.IO;

namespace Alvatec.Framework
{
    public class FileSystemTileCache : PersistentTileCache
    {
        string rootPath;

        public FileSystemTileCache(string rootPath)
        {
            this.rootPath = rootPath;
            Directory.CreateDirectory(rootPath);
        }

        /// <summary>
        /// Returns false with count zero when no file exists at the tile path. Otherwise data must
        /// be at least as long as the file, because Buffer.BlockCopy throws rather than truncating.
        /// </summary>
        public override bool Read(string tileset, int face, int level, int x, int y, byte[] data, out int count, out string etag, out DateTimeOffset expires)
        {
            string directoryDirectory = Path.Combine(rootPath, tileset, face.ToString(), level.ToString(), x.ToString());
            string filePathAndName = Path.Combine(directoryDirectory, y.ToString());

            if (File.Exists(filePathAndName))
            {
                byte[] bytes = File.ReadAllBytes(filePathAndName);
                Buffer.BlockCopy(bytes, 0, data, 0, bytes.Length);
                count = bytes.Length;
                etag = string.Empty;
                expires = DateTimeOffset.MaxValue;

                return true;
            }
            else
            {
                count = 0;
                etag = string.Empty;
                expires = DateTimeOffset.MaxValue;

                return false;
            }
        }

        public override void Write(string tileset, int face, int level, int x, int y, byte[] data, string etag, DateTimeOffset expires)
        {
            string directoryDirectory = Path.Combine(rootPath, tileset, face.ToString(), level.ToString(), x.ToString());
            string filePathAndName = Path.Combine(directoryDirectory, y.ToString());

            Directory.CreateDirectory(directoryDirectory);
            File.WriteAllBytes(filePathAndName, data);
        }

        public override void Touch(string tileset, int face, int level, int x, int y)
        {
            // The path ends in y, so this stamps the tile file itself, and
            // File.SetLastAccessTimeUtc throws FileNotFoundException if that file does not exist.
            string directoryDirectory = Path.Combine(rootPath, tileset, face.ToString(), level.ToString(), x.ToString(), y.ToString());

            File.SetLastAccessTimeUtc(directoryDirectory, DateTime.UtcNow);
        }

        /// <summary>
        /// Empties the root directory but keeps the directory itself, so later writes still find
        /// it.
        /// </summary>
        public override void Clear()
        {
            // Delete all directories in the root path.
            foreach (string dir in Directory.GetDirectories(rootPath))
                Directory.Delete(dir, true);

            // Delete all files in the root path.
            foreach (string file in Directory.GetFiles(rootPath))
                File.Delete(file);
        }
    }
}
