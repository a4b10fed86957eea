using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The running app as the logbook reaches it: the screen's size classes, its icons and the
    /// state manager that opens its screens.
    /// </summary>
    public class App
    {
        public static App Instance { get; } = new App();

        public static AppAssets Assets { get; } = new AppAssets();

        public Core.States.StateManager StateManager { get; } = new Core.States.StateManager();

        public Framework.UI.InterfaceSizeClass ScreenWidthSize
        {
            get { return PlatformManager.ScreenWidth >= 1024 ? Framework.UI.InterfaceSizeClass.Wide : Framework.UI.InterfaceSizeClass.Narrow; }
        }

        public Framework.UI.InterfaceSizeClass ScreenHeightSize
        {
            get { return PlatformManager.ScreenHeight >= 600 ? Framework.UI.InterfaceSizeClass.Regular : Framework.UI.InterfaceSizeClass.Compact; }
        }

        /// <summary>
        /// The paging arrows; the app ships no art for them, so the buttons show their text.
        /// </summary>
        public class AppAssets
        {
            public Texture2D BackIcon { get; }

            public Texture2D ForwardIcon { get; }
        }
    }

    /// <summary>
    /// A desktop has no restricted (small screen) mode: details open over the page.
    /// </summary>
    public static class DeviceInfo
    {
        public static bool IsRestricted => false;
    }
}

namespace Alvatec.Framework.UI
{
    public enum InterfaceSizeClass { Compact, Regular, Narrow, Wide, Tall }
}

namespace Alvatec.InfiniteRunway.Core.States
{
    /// <summary>
    /// The screens the app opens by state. This build opens its pages on the window's page stack;
    /// the logbook's detail states have no page of their own, so a request keeps the current page.
    /// </summary>
    public class StateManager
    {
        public enum State { Details, LogbookDetails }

        public void RequestStateChange(State state, PageBase sender, object data)
        {
        }
    }
}
