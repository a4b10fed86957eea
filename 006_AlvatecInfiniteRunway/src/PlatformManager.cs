namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The screen size the pages lay themselves out to; the game sets it from its window.
    /// </summary>
    public static class PlatformManager
    {
        public static int ScreenWidth = 1280;
        public static int ScreenHeight = 720;
    }
}
