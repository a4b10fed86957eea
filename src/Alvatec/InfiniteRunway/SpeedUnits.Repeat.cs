/*
 * Implicit values: Knots 0, MilesPerHour 1, KilometersPerHour 2; Knots is default.
 */
namespace Alvatec.InfiniteRunway
{
    public enum SpeedUnits
    {
        Knots,
        MilesPerHour,
        KilometersPerHour,
    }
}
