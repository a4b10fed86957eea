namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// UI-wide input state: whether new touches are taken, whether any input came this frame and
    /// how long the UI has been idle, and the queue that checks which controls are drawn.
    /// </summary>
    public class UserInterfaceManager
    {
        public static UserInterfaceManager Manager = new UserInterfaceManager();

        public bool AllowInput { get; set; } = true;
        public bool InputReceived { get; set; }
        public float InputIdleTime { get; set; }
        public RenderingQueue RenderingQueue { get; } = new RenderingQueue();
    }
}
