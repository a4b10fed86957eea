namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The flight page's settings as the replay menu reads them, taken from where the built game keeps them.
    /// </summary>
    public static class MainFlightPage
    {
        public static FlightPageSettings CurrentSettings { get; } = new FlightPageSettings();

        public class FlightPageSettings
        {
            public bool LiveMode => CloudService.LiveMode;
            public string ReplayPath => LiveReplaySystem.ReplayStorageDirectory;
            public bool IncludeLocalReplays => true;
            public ReplayFileEntry LastSharedReplay { get; set; }

            public void SaveSettings()
            {
            }
        }
    }
}
