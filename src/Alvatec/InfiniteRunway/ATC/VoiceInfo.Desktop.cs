namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// A voice the ATC can speak in, by name (the platform copies hold the device's voice too).
    /// </summary>
    public class VoiceInfo
    {
        public string Name { get; set; }
    }
}
