/*
 * Event data for a store item purchase: the item's id, the server's response status and an
 * accompanying message.
 */
using System;
using Alvatec.InfiniteRunway.Cloud;

namespace Alvatec.InfiniteRunway
{
    public class GameItemPurchaseEventArgs : EventArgs
    {
        public Guid ItemID { get; }
        public ResponseMessage Status { get; }
        public string Message { get; }

        public GameItemPurchaseEventArgs(Guid itemID, ResponseMessage status, string message)
        {
            ItemID = itemID;
            Status = status;
            Message = message;
        }
    }
}
