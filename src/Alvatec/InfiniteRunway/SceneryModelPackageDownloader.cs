


/*
 * Declares a class whose only member is an empty parameterless constructor.
 */
using System.IO.Compression;
using System.Net.Http;

using System.Net.NetworkInformation;

using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public class SceneryModelPackageDownloader
    {
        public SceneryModelPackageDownloader()
        {

        }
    }
}
