/*
 * TCAS states with implicit values: None = 0, Warning = 1, Alert = 2.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum TCASState
    {
        None,
        Warning,
        Alert,
    }
}
