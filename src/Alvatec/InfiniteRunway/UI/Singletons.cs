namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// The app's shared services as the boards reach them: the game's cloud client.
    /// </summary>
    public class Singletons
    {
        public static Singletons Instance { get; } = new Singletons();

        public RenleLixCloudService Client => InfiniteRunwayGame.Instance.CloudService;
    }
}
