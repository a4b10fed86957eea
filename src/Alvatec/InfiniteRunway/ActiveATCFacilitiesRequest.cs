/*
 * Defines a data-contract message with one serializable SessionID member, which callers can assign
 * but cannot read back through this type, since only a setter is declared.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class ActiveATCFacilitiesRequest
    {
        [DataMember]
        public Guid SessionID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActiveATCFacilitiesRequest()
        {
        }
    }
}
