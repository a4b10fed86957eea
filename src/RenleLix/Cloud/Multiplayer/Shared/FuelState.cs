/*
 * Fuel states from Unknown = 0 through Emergency = 3, not marked for serialization.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    public enum FuelState
    {
        Unknown,
        Normal,
        Minimum,
        Emergency,
    }
}
