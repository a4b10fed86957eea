using System;

namespace Alvatec.InfiniteRunway.Utils
{
    public class TransactionFailedEventArgs : EventArgs
    {
    }
}
