/*
 * Event data with no fields; only the raising of the event matters.
 */
using System;

namespace Alvatec.InfiniteRunway.Utils
{
    public class TransactionCompleteEventArgs : EventArgs
    {
    }
}
