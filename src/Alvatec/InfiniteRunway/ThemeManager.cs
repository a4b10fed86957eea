namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The theme the controls draw with and the sounds they make.
    /// </summary>
    public class ThemeManager
    {
        public static ThemeManager Shared = new ThemeManager();

        public Theme Theme { get; } = new Theme();

        public UISound Sound { get; } = new UISound();
    }
}
