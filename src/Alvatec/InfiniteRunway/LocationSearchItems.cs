namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A start location as the location search lists it.
    /// </summary>
    public struct LocationSearchItems
    {
        public string airport;
        public string runway;
        public bool departure;
        public float latitude;
        public float longitude;
        public string facility;
        public bool moving;
    }
}
