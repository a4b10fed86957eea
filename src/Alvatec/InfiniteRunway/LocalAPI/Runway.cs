namespace Alvatec.InfiniteRunway.LocalAPI
{
    /// <summary>
    /// An add-on runway: the airport's ICAO code and the runway's designator. An interface, as a
    /// class may not have a member named like itself.
    /// </summary>
    public interface Runway
    {
        string Airport { get; }

        string Runway { get; }
    }
}
