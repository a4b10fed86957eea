/*
 * Defines a data-contract request carrying a session identifier and a PositionsOnly flag, both
 * exposed as serializable members through setter-only properties, with positionsOnly kept as a
 * private field.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class FlightsRequest
    {
        private bool positionsOnly;

        [DataMember]
        public Guid SessionID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        /// <summary>
        /// DataMember without a Name uses the property name as the serialized key, so renaming
        /// PositionsOnly changes the contract.
        /// </summary>
        [DataMember]
        public bool PositionsOnly
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FlightsRequest()
        {
        }
    }
}
