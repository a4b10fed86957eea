/*
 * Holds one process-wide AirportDirectory, created once and never replaced, since the property has
 * no setter.
 */
namespace Alvatec.InfiniteRunway
{
    public static class Global
    {
        public static AirportDirectory AirportManager { get; } = new AirportDirectory();
    }
}
