namespace Alvatec.InfiniteRunway
{
    public static partial class JetwaySceneryModel
    {
        /// <summary>
        /// The state kept for one jetway between updates.
        /// </summary>
        class JetwayInfo
        {
        }
    }
}
