using System.IO;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class FileHandler
    {
        /// <summary>
        /// Makes the (empty) video file of a recording in the app data folder.
        /// </summary>
        public static void CreateMP4File(string name)
        {
            File.Create(Path.Combine(FileSystem.AppDataRoot, name + ".mp4")).Dispose();
        }
    }
}
