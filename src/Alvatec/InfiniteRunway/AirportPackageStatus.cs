namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Defines the 4 different statuses for Airport packages, the Unknown status and Removed
    /// </summary>
    public enum AirportPackageStatus
    {
        /// <summary>
        /// Unknown is zero, so a default value reads as Unknown.
        /// </summary>
        Unknown,
        FullCoverage,
        ThreeDimensionalCoverage,
        TwoDimensionalCoverage,
        LegacyWed,
        Removed,
        /// <summary>
        /// An uploaded version: the first of an airport, and a later one that was published.
        /// </summary>
        Original,
        Published
    }
}
