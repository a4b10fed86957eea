namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines a GL{ES} version</summary>
    public enum GLESVersion
    {
        /// <summary>Unknown version</summary>
        Unknown,
        /// <summary>v2.0</summary>
        v20,
        /// <summary>v3.0</summary>
        v30
    }
}
