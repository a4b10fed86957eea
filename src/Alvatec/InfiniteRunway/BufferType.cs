namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Buffer format type.
    /// </summary>
    internal enum BufferType : byte
    {
        /// <summary>
        /// Buffer using a driver optimized format.
        /// </summary>
        DriverBuffer,

        /// <summary>
        /// Buffer using a user friendly format.
        /// </summary>
        UserBuffer,
    }
}
