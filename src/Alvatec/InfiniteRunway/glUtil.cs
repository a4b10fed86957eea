namespace Alvatec.InfiniteRunway
{
    public static class glUtil
    {
        /// <summary>
        /// The key diagnostics are sent with; the desktop build has none.
        /// </summary>
        public static readonly string api_key = string.Empty;
    }
}
