namespace Alvatec.InfiniteRunway
{
    public partial class Theme
    {
        /// <summary>
        /// Blinks a random row of the replay list once it is shown.
        /// </summary>
        public static bool HighLightSnakyIfAvailable;
    }
}
