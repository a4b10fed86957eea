namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Statistics of the calls to one API method (ApiCall.APIStatistics); nothing records any yet.
    /// </summary>
    public class APICallStats
    {
    }
}
