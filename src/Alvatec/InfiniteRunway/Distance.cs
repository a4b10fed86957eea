/*
 * Holds the number of metres in a statute mile, for distance conversions.
 */
namespace Alvatec.InfiniteRunway
{
    public static class Distance
    {
        public const double MeterPerStatuteMile = 1609.344;
    }
}
