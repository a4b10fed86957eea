/*
 * Event data pairing an uploaded flight's id with the server's response status.
 */
using System;
using Alvatec.InfiniteRunway.Cloud;

namespace Alvatec.InfiniteRunway
{
    public class FlightUploadedEventArgs : EventArgs
    {
        public Guid FlightID { get; }
        public ResponseMessage Status { get; }

        public FlightUploadedEventArgs(Guid flightID, ResponseMessage status)
        {
            FlightID = flightID;
            Status = status;
        }
    }
}
