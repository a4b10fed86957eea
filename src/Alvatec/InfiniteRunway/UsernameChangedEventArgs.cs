/*
 * Event data with no fields; raising the event is the whole message.
 */
using System;

namespace Alvatec.InfiniteRunway
{
    public class UsernameChangedEventArgs : EventArgs
    {
    }
}
