/*
 * Option slots with explicit indices 0 to 3; three of them share names with enums in this
 * namespace.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    public enum TakeoffOptionIndex
    {
        Runway=0,
        TakeoffType=1,
        DepartureDirection=2,
        SequenceInfo=3,
    }
}
