using System;

namespace Alvatec.InfiniteRunway.Utils
{
    public class RestoreTransactionEventArgs : EventArgs
    {
    }
}
