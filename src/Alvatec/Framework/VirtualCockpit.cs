using Alvatec.InfiniteRunway;

namespace Alvatec.Framework
{
    /// <summary>
    /// The running application's cockpit, as the controls reach it.
    /// </summary>
    public static class Application
    {
        public static VirtualCockpit VirtualCockpit { get; } = new VirtualCockpit();
    }

    public class VirtualCockpit
    {
        public CockpitMessaging SystemMessasing { get; } = new CockpitMessaging();
    }

    /// <summary>
    /// The system messages the cockpit shows; an error showing is an important message.
    /// </summary>
    public class CockpitMessaging
    {
        public bool DisplayImportantMessages => SystemMessaging.GetFirstMessageByType(MessageType.Error) != null;

        public SystemMessaging.SystemMessage GetFirstMessageByType(MessageType type)
        {
            return SystemMessaging.GetFirstMessageByType(type);
        }
    }
}
