/*
 * Extends ZipArchive with an extract that can overwrite existing files. Without overwrite it hands
 * off to the framework's ExtractToDirectory, which fails on existing files. With overwrite it
 * walks every entry and resolves its full path under the destination, refusing any path that
 * leaves it. It then recreates directory entries and extracts file entries over any existing file.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Alvatec.InfiniteRunway
{
    public static class ZipArchiveExtensions
	{
        public static void ExtractToDirectory(this ZipArchive archive, string destinationDirectoryName, bool overwrite)
        {
            if (!overwrite)
            {
                archive.ExtractToDirectory(destinationDirectoryName);
                return;
            }

            DirectoryInfo di = Directory.CreateDirectory(destinationDirectoryName);
            string destinationDirectoryFullPath = di.FullName;
            // The trailing separator makes the prefix check below exact, so a sibling such as out2
            // cannot pass as being inside out.
            if (!destinationDirectoryFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                destinationDirectoryFullPath += Path.DirectorySeparatorChar;
            }

            foreach (ZipArchiveEntry file in archive.Entries)
            {
                string completeFileName = Path.GetFullPath(Path.Combine(destinationDirectoryFullPath, file.FullName));

                // Example: destination /data/out/ and entry ../x resolve to /data/x, which lacks
                // the prefix, so the method throws before writing that entry. Entries extracted
                // earlier stay on disk.
                if (!completeFileName.StartsWith(destinationDirectoryFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("Trying to extract file outside of destination directory. See this link for more info: https://snyk.io/research/zip-slip-vulnerability");
                }

                // Again, you can't tell just by looking at ZipArchiveEntry, 
                // but if the full name ends with a "/", then it's a directory. 
                if (file.FullName.EndsWith(@"/"))
                {
                    // For an entry ending in /, the full path keeps its trailing separator, so
                    // this names the directory itself. It is deleted with its contents and then
                    // created again empty.
                    string path = Path.GetDirectoryName(completeFileName);

                    if (Directory.Exists(path)) { Directory.Delete(path, true); }

                    Directory.CreateDirectory(completeFileName);

                    continue;
                }

                string fileDirectory = Path.GetDirectoryName(completeFileName);
                if (!string.IsNullOrEmpty(fileDirectory)) { Directory.CreateDirectory(fileDirectory); }

                file.ExtractToFile(completeFileName, true);
            }
        }
    }
}
