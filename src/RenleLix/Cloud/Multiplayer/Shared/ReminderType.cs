/*
 * Reminder triggers: Time = 0, Location = 1, TimeOrLocation = 2.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    public enum ReminderType
    {
        Time,
        Location,
        TimeOrLocation,
    }
}
