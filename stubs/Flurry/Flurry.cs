// Stands in for the Flurry analytics SDK: its session is always open and events go nowhere.
namespace Alvatec.InfiniteRunway
{
    public static class Flurry
    {
        public static bool IsSessionValid()
        {
            return true;
        }

        public static void LogEvent(string name)
        {
        }
    }
}
