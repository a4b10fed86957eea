using System;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The pages a page opens by name.
    /// </summary>
    public enum ApplicationPage
    {
        MainPage,
        WorldMapPage,
        AircraftPage,
        MultiplayerServerPage,
        LoginIntroPage,
        ATCGamePage,
        MultiplayerGamePage
    }

    /// <summary>
    /// A page as the menus write it: its layout loaded by file, its controls found by name, the
    /// running game, and the pages it goes to.
    /// </summary>
    public partial class PageBase
    {
        protected InfiniteRunwayGame runway => InfiniteRunwayGame.Instance;

        protected void Load(string file)
        {
            LoadFromXaml(file);
        }

        protected T FindElement<T>(string name) where T : UIControl
        {
            return resizeGrid.Get<T>(name);
        }

        /// <summary>
        /// The main page is the main menu under the pages opened from it; the others open on top.
        /// The game page opens from PageBase.GamePage.cs.
        /// </summary>
        protected void GoToPage(ApplicationPage page)
        {
            switch (page)
            {
                case ApplicationPage.MainPage:
                    WindowContainer.Instance.GoBack(typeof(IntroPage));
                    break;
                case ApplicationPage.WorldMapPage:
                    WindowContainer.Instance.Navigate(new WorldMapPage());
                    break;
                case ApplicationPage.AircraftPage:
                    WindowContainer.Instance.Navigate(new AircraftPage());
                    break;
                case ApplicationPage.MultiplayerServerPage:
                    WindowContainer.Instance.Navigate(new MultiplayerServerPage());
                    break;
                case ApplicationPage.LoginIntroPage:
                    WindowContainer.Instance.Navigate(new LoginIntroPage());
                    break;
                default:
                    OpenGamePage(page);
                    break;
            }
        }

        partial void OpenGamePage(ApplicationPage page);

        /// <summary>
        /// Runs the action at once with whether the network is up.
        /// </summary>
        protected void ExecuteWhenConnectedToInternet(Action<bool> action)
        {
            action(Network.IsConnected);
        }
    }

    /// <summary>
    /// Texts by key from the app's resources, with the values put in.
    /// </summary>
    public static class Lang
    {
        public static string GetWithFormat(string key, params object[] values)
        {
            return string.Format(PageBase.Localizer.Instance.GetString(key), values);
        }
    }

    public static class Network
    {
        public static bool IsConnected => System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
    }

    /// <summary>
    /// The map's NOTAMs: those the NOTAM manager has downloaded, none before.
    /// </summary>
    public class Map
    {
        public static Map Instance { get; } = new Map();

        public Cloud.Notam[] Notams => (InfiniteRunwayGame.Instance?.Services.GetService(typeof(ATC.NotamsManager)) as ATC.NotamsManager)?.Notams;
    }
}
