namespace Alvatec.InfiniteRunway
{
    public partial class PageBase
    {
        /// <summary>
        /// The flight menu's Fly opens the game page.
        /// </summary>
        partial void OpenGamePage(ApplicationPage page)
        {
            if (page == ApplicationPage.MultiplayerGamePage)
                WindowContainer.Instance.Navigate(new GamePage());
        }
    }
}
