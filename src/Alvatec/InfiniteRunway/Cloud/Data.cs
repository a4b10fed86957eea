/*
 * Provides generic envelopes for cloud replies. LiveResponse pairs an error code with a typed
 * payload. PaginatedList wraps one page of typed data with page counters, and derives from them
 * whether neighbouring pages exist.
 */
using System;
using System.Runtime.Serialization;
using Alvatec.Framework;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class LiveResponse<T>
    {
        [DataMember(Name = "errorCode")]
        public ErrorCode ErrorCode { set; get; }
        [DataMember(Name = "data")]
        public T Data { set; get; }
    }

    [DataContract]
    public class PaginatedList<T>
    {
        [DataMember(Name = "pageIndex")]
        public int PageIndex { set; get; }
        [DataMember(Name = "totalPages")]
        public int TotalPages { set; get; }

        [DataMember(Name = "totalCount")]
        public int TotalCount { set; get; }
        public bool HasPreviousPage
        {
            get
            {
                // Pages count from one: page 1 has no previous page, page 2 does.
                return (PageIndex > 1);
            }
        }

        public bool HasNextPage
        {
            get
            {
                // With PageIndex 3 and TotalPages 3 this is false, and with TotalPages 0 it is
                // always false for any positive index.
                return (PageIndex < TotalPages);
            }
        }

        [DataMember(Name = "data")]
        public T Data { set; get; }
    }
}
