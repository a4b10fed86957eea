/*
 * Game phases. Unknown is 0 and the default, followed by Loading, Playing, MainMenu and Unloading.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum GameState
    {
        Unknown,
        Loading,
        Playing,
        MainMenu,
        Unloading
    }
}
