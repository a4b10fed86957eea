using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Runtime;
using Android.Systems;
using Android.Views;
using Android.Webkit;
using Android.Widget;



using System.IO.Compression;
using System.Net.Http;

using System.Net.NetworkInformation;

using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Holds no state and does no work yet; the constructor is empty, so creating one has no side
    /// effects.
    /// </summary>
    public class SceneryModelPackageDownloader
    {
        public SceneryModelPackageDownloader()
        {

        }
    }
}
