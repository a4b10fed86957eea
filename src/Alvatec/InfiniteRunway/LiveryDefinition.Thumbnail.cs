using System.IO;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A livery as the aircraft page shows it: its name, its picture (named by its ID) and its
    /// texture module file.
    /// </summary>
    public partial class LiveryDefinition
    {
        public string Label => Name;

        public string LongName => Name;

        public string Component => "texture";

        public string ThumbnailFilename => ID + ".png";

        /// <summary>
        /// The pictures of the liveries that come with the program are in its content.
        /// </summary>
        public static string GetFirstPartyThumbnailFileName(string file)
        {
            return Path.Combine(FileSystem.ContentRoot, "Liveries", file);
        }
    }
}
