/*
 * Four violation levels whose numeric values run opposite to their names: Level3 is 0 and Level0
 * is 3.
 */
namespace Alvatec.InfiniteRunway.Cloud
{
    public enum ViolationLevel
    {
        Level3,
        Level2,
        Level1,
        Level0,
    }
}
