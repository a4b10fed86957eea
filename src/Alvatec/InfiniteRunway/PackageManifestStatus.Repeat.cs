namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines the availability of downloadable packages</summary>
    public enum PackageManifestStatus
    {
        /// <summary>The list of downloadable packages is currently unavailable, or unable to be determined</summary>
        Unavailable,
        /// <summary>The client has an outdated package list</summary>
        UpdatePending,
        /// <summary>The package list is available</summary>
        Available,
    }
}
