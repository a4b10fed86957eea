// Stands in for the Flurry analytics SDK: its session is valid while a player is signed in, and events go nowhere.
namespace Alvatec.InfiniteRunway
{
    public static class Flurry
    {
        /// <summary>
        /// The flight menu reads it as whether the player is signed in.
        /// </summary>
        public static bool IsSessionValid()
        {
            return InfiniteRunwayGame.Instance?.AuthManager.Status.LoggedIn == true;
        }

        public static void LogEvent(string name)
        {
        }
    }
}
