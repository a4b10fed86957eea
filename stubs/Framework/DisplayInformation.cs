// Stands in for the platform screen metrics (Android/iOS DisplayInformation) on the desktop.
namespace Alvatec.Framework
{
    public class DisplayInformation
    {
        public static float CustomMultiplier { get; set; } = 1;
    }
}
