/*
 * Platform identifiers from iOS = 0 to Unknown = 6, so the zero default is iOS.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    public enum PlatformIdentifier
    {
        iOS,
        Android,
        Windows,
        AdminDashboard,
        Stripe,
        WindowsPhone,
        Unknown
    }
}
