namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The built-in sound set an aircraft uses when it brings none of its own.
    /// </summary>
    public enum DefaultSoundSet
    {
        None
    }
}
