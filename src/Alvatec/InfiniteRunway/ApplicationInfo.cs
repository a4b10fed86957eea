namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Where the application's assets are (the Content folder next to the program), and the
    /// publisher's name and support address, empty while none is configured.
    /// </summary>
    public static class ApplicationInfo
    {
        public enum AssetTypes
        {
            Texture
        }

        public static string AssetFile = "Content";
        public static string Publisher = "";
        public static string GameSupportEmail = "";
    }
}
