namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// The world's regions: the region map (its red channel the region's number) and their codes.
    /// </summary>
    public static class ATCSelectorControl
    {
        public const string ContentRegionsFile = "Textures/Regions";

        public enum RegionTypes { OCEN, NAM, SAM, EUR, AF, ASIA, AU, ME }
    }
}
