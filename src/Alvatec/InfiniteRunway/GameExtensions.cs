using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The running game as the live pages reach it through Game: its cloud service and its pages.
    /// </summary>
    public static class GameExtensions
    {
        extension(Game)
        {
            public static RenleLixCloudService CloudService => InfiniteRunwayGame.Instance.CloudService;

            public static WindowContainer Navigator => WindowContainer.Instance;

            public static void ShowLoginSubscriptionPage()
            {
                WindowContainer.Instance.Navigate(new LoginSubscriptionPage());
            }
        }
    }
}
