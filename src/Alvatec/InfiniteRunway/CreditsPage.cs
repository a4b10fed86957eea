namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The page the about page's credits button opens: its layout, UI/Pages/CreditsPage.xml, and a
    /// back button.
    /// </summary>
    public class CreditsPage : PageBase
    {
        public CreditsPage()
        {
            LoadFromXaml("UI/Pages/CreditsPage.xml");
            resizeGrid.Get<Button>("backButton").ButtonClicked += (s, e) => WindowContainer.Instance.GoBack();
        }
    }
}
