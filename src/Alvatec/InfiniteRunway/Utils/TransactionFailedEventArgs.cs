/*
 * Event data that fixes a product Guid and a message at construction; neither can change
 * afterwards.
 */
using System;

namespace Alvatec.InfiniteRunway.Utils
{
    public class TransactionFailedEventArgs : EventArgs
    {
        public TransactionFailedEventArgs(Guid productID, string message)
        {
            ProductID = productID;
            Message = message;
        }

        public Guid ProductID { get; }
        public string Message { get; }
    }
}
