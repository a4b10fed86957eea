namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// What limits the visibility, as the weather page pictures it.
    /// </summary>
    public enum VisibilityTypes
    {
        Unlimited_Visibility,
        Mist,
        Shallow_Fog,
        Fog,
        Thunderstorm,
        Snow,
        Heavy_Snow,
        Heavy_Snow_Blowing_Snow,
        Heavy_Snow_Blizzard,
        Heavy_Rain
    }
}
