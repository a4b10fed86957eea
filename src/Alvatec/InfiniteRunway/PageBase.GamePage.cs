namespace Alvatec.InfiniteRunway
{
    public partial class PageBase
    {
        /// <summary>
        /// The flight menu's Fly opens the game page; the ATC menu's, with the controller's page.
        /// </summary>
        partial void OpenGamePage(ApplicationPage page)
        {
            if (page == ApplicationPage.MultiplayerGamePage)
                WindowContainer.Instance.Navigate(new GamePage());
            else if (page == ApplicationPage.ATCGamePage)
                WindowContainer.Instance.Navigate(new GamePage { AirTrafficControllerPage = new AirTrafficControllerPage() });
        }
    }
}
