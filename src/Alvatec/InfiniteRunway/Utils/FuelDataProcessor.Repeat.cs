/*
 * Declares a processor type whose constructor and static method have empty bodies.
 */
namespace Alvatec.InfiniteRunway.Utils
{
    public class FuelDataProcessor
    {
        public FuelDataProcessor()
        {
        }

        public static void ProcessFuelData()
        {
        }
    }
}
