namespace Alvatec.InfiniteRunway
{
    /// <summary>Provides current status info about a downloadable package (aircraft, livery, sound)</summary>
    public enum PackageStatus
    {
        /// <summary>Package is available to be downloaded</summary>
        Downloadable,
        /// <summary>The package is currently being downloaded</summary>
        Downloading,
        /// <summary>The package has been downloaded</summary>
        Downloaded,
        /// <summary>The package needs to be downloaded (an older copy might exist)</summary>
        DownloadPending,
        /// <summary>The package download is complete and is currently being decompressed</summary>
        Installing,
        /// <summary>Installation failed</summary>
        Failed,
    }
}
