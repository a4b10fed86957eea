namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The page the about page's crash report button opens: its layout,
    /// UI/Pages/CrashReportPage.xml, and a back button.
    /// </summary>
    public class CrashReportPage : PageBase
    {
        public CrashReportPage()
        {
            LoadFromXaml("UI/Pages/CrashReportPage.xml");
            resizeGrid.Get<Button>("backButton").ButtonClicked += (s, e) => WindowContainer.Instance.GoBack();
        }
    }
}
