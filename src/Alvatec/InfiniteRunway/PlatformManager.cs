namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The screen size the pages lay themselves out to; the game sets it from its window. The
    /// suggested UI size is the one layouts in screen pixels are drawn for, and a desktop screen
    /// has 96 dots per inch.
    /// </summary>
    public static class PlatformManager
    {
        public static int ScreenWidth = 1280;
        public static int ScreenHeight = 720;
        public static int SuggestedUIWidth = 1024;
        public static int SuggestedUIHeight = 768;
        public static float ScreenDpi = 96;
    }
}
