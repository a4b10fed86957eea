/*
 * Three reminder kinds with implicit values 0, 1 and 2, in order.
 */
using System.ComponentModel.DataAnnotations;


namespace Alvatec.InfiniteRunway.ATC
{
    public enum ReminderType
    {
        Time,
        Location,
        TimeOrLocation
    }
}
