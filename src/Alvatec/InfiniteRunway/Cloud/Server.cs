namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// A live server: its version and what it hosts.
    /// </summary>
    public class Server
    {
        public int Ver { get; set; }

        public string Description { get; set; }
    }
}
