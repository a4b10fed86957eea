namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The layers the HUD's maps switch, on the map's settings. The map draws no airways, so that
    /// switch is only kept; the range multiplier is the share of the map's range the inset shows.
    /// </summary>
    public sealed partial class MapControl
    {
        public bool ShowNavaids
        {
            get { return Settings.ShowNavaids; }
            set { Settings.ShowNavaids = value; }
        }

        public bool ShowFixes
        {
            get { return Settings.ShowFixes; }
            set { Settings.ShowFixes = value; }
        }

        public bool ShowAirways { get; set; }

        public float RangeMultiplier { get; set; } = 1;
    }
}
