namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Build configuration flags; IsReForJ turns the background blur behind pages off.
    /// </summary>
    public static class Configuration
    {
        public static bool IsReForJ;

        /// <summary>
        /// The flight opens with the log (the splash page) first.
        /// </summary>
        public static bool ShowLogOnStartup;
    }
}
