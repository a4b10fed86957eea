namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Where an image's texture came from: the program's own files or the network.
    /// </summary>
    public enum ResourceType
    {
        Local,
        Net
    }
}
