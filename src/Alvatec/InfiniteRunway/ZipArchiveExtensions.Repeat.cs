/*
 * Adds an overwrite option to ZIP extraction. Without overwrite, it defers to the standard
 * ExtractToDirectory. With overwrite, each entry is resolved to a full path and rejected with an
 * IOException if that path falls outside the destination. Otherwise the entry is extracted over
 * any existing file, with parent folders created as needed.
 */
using System;
using System.IO.Compression;
using System.IO;

namespace Alvatec.InfiniteRunway
{
	public static class ZipArchiveExtensions
	{
		public static void ExtractToDirectory (this ZipArchive archive, string destinationDirectoryName, bool overwrite)
		{
		    if (!overwrite)
		    {
			    archive.ExtractToDirectory(destinationDirectoryName);
			    return;
		    }

		    DirectoryInfo di = Directory.CreateDirectory(destinationDirectoryName);
		    // The trailing separator makes the prefix test exact, so a sibling folder such as
		    // "out2" cannot pass for "out".
		    string destinationDirectoryFullPath = di.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
		    foreach (ZipArchiveEntry file in archive.Entries)
		    {
			    string completeFileName = Path.GetFullPath(Path.Combine(destinationDirectoryFullPath, file.FullName));

			    if (!completeFileName.StartsWith(destinationDirectoryFullPath, StringComparison.OrdinalIgnoreCase))
				    throw new IOException("Trying to extract file outside of destination directory. See this link for more info: https://snyk.io/research/zip-slip-vulnerability");
				
                // Entries with an empty name are directory entries, so only their folder is
                // created.
                if (file.Name == "")
                {// Assuming Empty for Directory
                    Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                file.ExtractToFile(completeFileName, overwrite);
            }
        }
	}
}
